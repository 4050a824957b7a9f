/*
 * Battle effect campaign kinds: RewardChange is 1 and ExpMagnification is 2.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum BattleEffectCampaignType
	{
		RewardChange = 1,
		ExpMagnification
	}
}
