/*
 * Adds the single-player stage id, from which boss status and the opponent's leader card are
 * looked up in stage storage.
 */
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;

namespace Belretec.Battle
{
	public class BattleValuesSingle : BattleValues
	{
		public bool IsBossStage
		{
			get
			{
				// A stage id of 0 skips the storage lookup: the stage is not a boss, and the
				// leader card falls back to the opponent's red captain.
				if (this.stageId == 0L)
				{
					return false;
				}
				return StageStorage.Instance.GetDataById(this.stageId).Value.StageGroupOpt.Value.isBoss;
            }
		}

		public long OpponentLeaderCardId
		{
			get
			{
				if (this.stageId == 0L)
				{
					return this.singletons.players.OpponentPlayer.camp.GetCaptain(UnitColor.Red).CardData.id;
				}
				return StageStorage.Instance.GetDataById(this.stageId).Value.thumbnailCardId;
			}
		}

		public long stageId;
	}
}
