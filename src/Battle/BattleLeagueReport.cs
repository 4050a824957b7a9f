/*
 * Shows the player's league plate after a multiplayer battle. Preload instantiates the plate under
 * a scene transform and initialises it with the rate change. Begin then raises sorting layers,
 * reveals the canvas, lets the plate play a rank effect and waits for a tap before running
 * OnGoingNext. Results that are not multiplayer skip the report.
 */
using System.Collections.Generic;
using UnityEngine;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.UI;
using UICanvas = Belretec.Common.UI.UICanvas;
using Belretec.User;

namespace Belretec.Battle
{
  public class BattleLeagueReport : ReportBehaviour
  {
    static readonly string RankUpAnimName   = "RankUp";
    static readonly string RankDownAnimName = "RankDown";

    // Scene 上のリーグ情報を表示する場所
    [SerializeField] Transform leagueTransform;

    // リーグプレートを操作する関数のアニメーションを起動させる
    [SerializeField] AnimatorHelper animator;

    [SerializeField] List<UICanvas.InheritedSortingLayerShift> sortingLayerShiftList;

    protected LeaguePlate plate; // インスタンス ( Prefab から Instatiate された物 )

    /// <summary>
    /// Returns true; IsPreloadFinished is set only after the plate's InitAsync completes, so
    /// waiting on preload means waiting for the plate.
    /// </summary>
    public override bool IsNeedWaitPreload { get { return true; } }

    public override void Preload(IReportHandler handler, BattleResultController battleResultController)
    {
      base.Preload(handler, battleResultController);

      // 表示前の非表示にしておく
      canvasGroup.alpha = 0;

      if (BattleResultRepository.Instance.ResultModel.isMultiPlayerBattle)
      {
        var addedRate = BattleResultRepository.Instance.ResultModel.addedRate;
        // The creation block is executed at once, but the plate field is assigned only inside its
        // callback, so plate stays null until the prefab has loaded.
        CreateLeaguePlate(plate =>
        {
          this.plate = plate;
          this.plate.InitAsync(addedRate)
                .Execute(() => IsPreloadFinished = true);
        }).Execute();
      }
      else
      {
        // A battle that is not multiplayer has no league change to show, so the report is flagged
        // as empty and IsPreloadFinished is not set in this branch.
        IsNoReport = true;
      }
    }

    public override void Begin()
    {
      ReorderCanvas();
      var addedRate = BattleResultRepository.Instance.ResultModel.addedRate;
      ShowAnim(addedRate).Execute();
    }

    /// <summary>
    /// The plate must already exist when this runs, because plate.ReorderCanvas is called before
    /// each configured sorting-layer shift is applied.
    /// </summary>
    protected void ReorderCanvas()
    {
      plate.ReorderCanvas();
      foreach (var layerShift in sortingLayerShiftList)
      {
        layerShift.Shift();
      }
    }

    /// <summary>
    /// The canvas is revealed first and the plate's effect runs with the step callback, so the
    /// sequence waits for it. The tap wait is started without passing a callback, which makes this
    /// last step end as soon as the wait begins.
    /// </summary>
    protected AnimationBlockLibrary.AnimationBlock ShowAnim(int addedRate = 0)
    {
      var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
      anim.Add(() =>
      {
        canvasGroup.alpha = 1;
      });
      anim.Add(callback =>
      {
        // Both trigger animations are built and handed to the plate; which one plays is decided
        // inside DoEffect.
        plate.DoEffect(RankUpEffect(), RankDownEffect())
          .Execute(callback);
      });
      anim.Add(()=>
      {
        TapToGoingNext().Execute();
      });
      return anim;
    }

    protected AnimationBlockLibrary.AnimationBlock CreateLeaguePlate(System.Action<LeaguePlate> callback)
    {
      // Each loaded instance is parented with worldPositionStays false, so it takes its layout
      // from leagueTransform before the callback receives it.
      return this.CoroutineAnimation(LeaguePlate.CreateCR(origin=>
      {
        var plate = Instantiate(origin);
        plate.transform.SetParent(leagueTransform, false);
        plate.ShowTitle(true);
        callback.SafeCall(plate);
      }));
    }

    AnimationBlockLibrary.AnimationBlock RankUpEffect()
    {
      return animator.PlayAnimationWithTrigger(RankUpAnimName);
    }

    AnimationBlockLibrary.AnimationBlock RankDownEffect()
    {
      return animator.PlayAnimationWithTrigger(RankDownAnimName);
    }

    /// <summary>
    /// The tap wait runs as a coroutine animation, and OnGoingNext runs only after it completes.
    /// </summary>
    AnimationBlockLibrary.AnimationBlock TapToGoingNext()
    {
      var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
      anim.Add(this.CoroutineAnimation(WaitForTapOk()));
      anim.Add(new AnimationBlockLibrary.SingleAnimation(OnGoingNext));
      return anim;
    }

  }
}
