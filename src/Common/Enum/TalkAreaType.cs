/*
 * Talk area kinds: Default 0, Friend 1 and Enemy 2.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum TalkAreaType
	{
		Default,
		Friend,
		Enemy
	}
}
