/*
 * Plane part for the left pillar. Init takes the pillar and the back-button owner from the
 * external objects. Prepare builds the full-screen pillar and the back button under the pillar
 * once, then picks the button material on each call. The pillar is hidden unless the parameter
 * shows it.
 */
using Belretec.Common;
using UnityEngine;
using Belretec.Home.UI.Background;
using Belretec.Card.UI.BackButton;

namespace Belretec.Home
{
  public class PlaneParentLeftPillar : PlaneParentUISimpleParts<LeftPillar>
  {
    /// <summary>
    /// Created during Prepare, not Init, and kept for later calls.
    /// </summary>
    public RectTransform LeftPillar { get; private set; }
    public BackButton BackButton { get; private set; }
    private IBackButtonOwner backButtonOwner;

    public override void Init(PlaneParentUIExternalObjects objects)
    {
      base.Init(objects);
      this.t = objects.LeftPillar;
      this.backButtonOwner = objects.BackButtonOwner;
    }

    protected override bool IsHidden(PlaneUIParameter parameter)
    {
      return !parameter.ShowsLeftPillar;
    }

    public override void Prepare(PlaneUIParameter parameter)
    {
      // The null checks make repeated Prepare calls reuse the pillar and button instead of
      // creating them again.
      if (this.LeftPillar == null)
      {
        this.LeftPillar = CommonUIInstantiater.LeftFullScreenPillarUsingPrefab(PlaneUIAssets.GetInstance(base.scene).fullScreenPillarPrefab, t.transform);
      }

      if (BackButton == null)
      {
        BackButton = CommonUIInstantiater.BackButtonUsingPrefab(PlaneUIAssets.GetInstance(base.scene).backButtonPrefab, t.transform, backButtonOwner);
      }

      // The material is chosen on every Prepare so that a change in the gray-scale flag applies to
      // the existing button. A null material puts the graphic back on its default material.
      if (BackButton != null)
      {
        if (parameter.IsGrayScaleBackButton)
        {
          BackButton.targetGraphic.material = this.t.GrayScaleMaterial;
        }
        else
        {
          BackButton.targetGraphic.material = null;
        }
      }
    }
  }
}
