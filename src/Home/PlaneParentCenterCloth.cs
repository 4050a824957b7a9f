/*
 * Plane part for the center cloth. Init takes the cloth from the external objects and gives it the
 * scene's center cloth sprite when the prefab set none. The cloth is hidden unless the parameter
 * shows it.
 */
using Belretec.Common;
using Belretec.Home.UI.Background;

namespace Belretec.Home
{
  public class PlaneParentCenterCloth : PlaneParentUISimpleParts<CenterCloth>
  {
    public override void Init(PlaneParentUIExternalObjects objects)
    {
      base.Init(objects);
      this.t = objects.CenterCloth;
      if (this.t.ClothImage.sprite == null)
      {
        // Assigned only when the image has no sprite, so a sprite set in the prefab wins.
        this.t.ClothImage.sprite = PlaneUIAssets.GetInstance(objects.Scene).backgroundClothCenterSprite;
      }
    }

    protected override bool IsHidden(PlaneUIParameter parameter)
    {
      return !parameter.ShowsCenterCloth;
    }
  }
}
