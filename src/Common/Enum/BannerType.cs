/*
 * Banner kinds, each numbered explicitly from Notice at 0 to External at 4.
 */
using System;
using UnityEngine;

namespace Belretec.Common.Enum
{
	public enum BannerType
	{
		Notice = 0,
		BattleEvent = 1,
		GachaEvent = 2,
		BattleSpecialRewardEvent = 3,
		External = 4
	}
}
