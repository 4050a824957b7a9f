/*
 * Plane part for the bottom cloth. Init takes the cloth from the external objects and gives it the
 * scene's side cloth sprite when the prefab set none. The cloth is hidden when the parameter does
 * not ask for it.
 */
using Belretec.Common;
using Belretec.Home.UI.Background;

namespace Belretec.Home
{
  public class PlaneParentBottomCloth : PlaneParentUISimpleParts<BottomCloth>
  {
    public override void Init(PlaneParentUIExternalObjects objects)
    {
      this.t = objects.BottomCloth;
      // The fallback sprite is used only when the prefab left the image without a sprite, so a
      // sprite set in the prefab is kept.
      if (this.t.ClothImage.sprite == null)
      {
        this.t.ClothImage.sprite = PlaneUIAssets.GetInstance(objects.Scene).backgroundClothSideSprite;
      }
    }

    protected override bool IsHidden(PlaneUIParameter parameter)
    {
      return !parameter.ShowsBottomCloth;
    }
  }
}
