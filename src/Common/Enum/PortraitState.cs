/*
 * Portrait states: None 0, NoneButTalking 1, then steps of ten from 10 to 40.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum PortraitState
	{
		None,
		NoneButTalking,
		StudentTalking = 10,
		HeroTaking = 20,
		BothTalking = 30,
		HeroOnly = 40
	}
}
