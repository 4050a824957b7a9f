/*
 * Supplies the normal battle reward. Preload creates one treasure node for each treasure info in
 * the result's reward. Before the treasures are shown, any lost battle also displays how many
 * opponent captains died, capped at two.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AnimationBlockLibrary;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Utils;
using Belretec.Common.UI;
using Belretec.Network.API.Models;

namespace Belretec.Battle
{
  public class BattleRewardReport : BattleRewardReportBase
  {
    [SerializeField] GameObject killedCountObject;
    [SerializeField] Text       killedCountText;

    public override IEnumerator InitTreasureBox()
    {
      // A missing result does not set IsNoReport, so the report still runs with an empty queue and
      // shows the empty-treasure label.
      if(null != BattleResultRepository.Instance.ResultModel)
      {
        yield return CoroutineRunner.Instance.SafeStartCoroutine(this.LoadTreasureCR(prefab =>
        {
          var model = BattleResultRepository.Instance.ResultModel.reward;
          model.treasureInfos.ForEach(info => CreateTreasure(prefab).Init(info));
        }));
      }
    }

    protected override void BeforeShowTreasure()
    {
      base.BeforeShowTreasure();
      // キル数を表示
      if(BattleResultController.BattleResultType == BattleResultType.Lose  ||
         BattleResultController.BattleResultType == BattleResultType.LoseByDisconnect  ||
         BattleResultController.BattleResultType == BattleResultType.LoseByResign  ||
         BattleResultController.BattleResultType == BattleResultType.LoseByTurnCount)
      {
        killedCountObject.SetActive(true);
        // The label's current text is used as the format string. With three dead captains,
        // Mathf.Min(3, 2) shows 2.
        killedCountText.text = string.Format(killedCountText.text, Mathf.Min(Singletons.players.OpponentPlayer.camp.CaptainsDeadCount, 2));
      }
      else
      {
        killedCountObject.SetActive(false);
      }
    }
  }
}
