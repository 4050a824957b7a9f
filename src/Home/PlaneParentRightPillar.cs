/*
 * Wraps the right pillar part, which is shown or hidden by the parameter's ShowsRightPillar flag
 * through the shared simple-parts logic. On Prepare it builds the full-screen pillar and the home
 * button once, from the scene's prefab assets, under the pillar's transform. It then sets the
 * button's material on every call.
 */
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

namespace Belretec.Home {
  public class PlaneParentRightPillar : PlaneParentUISimpleParts<RightPillar> {
    private IHomeButtonOwner homeButtonOwner;

    public PlaneParentRightPillar () {
    }

    /// <summary>
    /// Base Init must run first because it stores the scene that Prepare uses to look up the
    /// PlaneUIAssets instance.
    /// </summary>
    public override void Init (PlaneParentUIExternalObjects objects) {
      base.Init(objects);
      t = objects.RightPillar;
      homeButtonOwner = objects.HomeButtonOwner;
    }

    protected override bool IsHidden (PlaneUIParameter parameter) {
      return !parameter.ShowsRightPillar;
    }

    public RectTransform RightPillar { get; private set; }

    public HomeButton HomeButton { get; private set; }

    public override void Prepare (PlaneUIParameter parameter) {
      // 右縦長枠
      if (RightPillar == null) {
        RightPillar = CommonUIInstantiater.RightFullScreenPillarUsingPrefab(
          SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).fullScreenPillarPrefab,
          t.transform
        );
      }

      // ホームに戻るボタン
      if (HomeButton == null) {
        HomeButton = CommonUIInstantiater.HomeButtonUsingPrefab(
          SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).homeButtonPrefab,
          t.transform,
          homeButtonOwner
        );
      }
      // The material is set again on every Prepare, so a later parameter without the gray-scale
      // flag sets it back to null, which makes the UI graphic use its default material.
      if (HomeButton != null) {
        if (parameter.IsGrayScaleHomeButton) {
          HomeButton.targetGraphic.material = t.GrayScaleMaterial;
        }
        else {
          HomeButton.targetGraphic.material = null;
        }
      }
    }
  }
}
