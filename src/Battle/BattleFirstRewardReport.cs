/*
 * Fills the reward report with treasure nodes for the first-time reward in the battle result, or
 * flags the report as having nothing to show when that reward is absent or empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Common.Utils;
using Belretec.Constants;
using Belretec.Network.API;
using Belretec.Network.API.Models;

namespace Belretec.Battle
{
  public class BattleFirstRewardReport : BattleRewardReportBase
  {
    public override IEnumerator InitTreasureBox()
    {
      var result = BattleResultRepository.Instance.ResultModel;
      // The reward counts only when the result exists and its optional firstReward holds a
      // non-empty value; an absent reward maps to false.
      if (null != result && result.firstReward.Map((r) => !r.IsEmpty()).GetOrElse(false))
      {
        yield return CoroutineRunner.Instance.SafeStartCoroutine(this.LoadTreasureCR(prefab =>
        {
          BattleResultRepository.Instance.ResultModel.firstReward.Foreach((reward) =>
          {
            reward.treasureInfos.ForEach(info => CreateTreasure(prefab).Init(info));
          });
        }));
      }
      else
      {
        IsNoReport = true;
      }
    }
  }
}
