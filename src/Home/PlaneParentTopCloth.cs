/*
 * Binds the top cloth to the shared show/hide logic, so it is visible only when the parameter's
 * ShowsTopCloth flag is set. Init fills the cloth image with the side cloth sprite from the
 * scene's assets only when no sprite is assigned.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Home.UI.Background;

namespace Belretec.Home {
  public class PlaneParentTopCloth : PlaneParentUISimpleParts<TopCloth> {
    public PlaneParentTopCloth () {
    }

    public override void Init (PlaneParentUIExternalObjects objects) {
      base.Init(objects);
      t = objects.TopCloth;
      if (t.ClothImage.sprite == null) {
        t.ClothImage.sprite = SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).backgroundClothSideSprite;
      }
    }

    protected override bool IsHidden (PlaneUIParameter parameter) {
      return !parameter.ShowsTopCloth;
    }
  }
}
