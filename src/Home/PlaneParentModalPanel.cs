/*
 * Plane part for the modal panel. Init takes the panel from the external objects, and the panel is
 * hidden unless the parameter shows it.
 */
using Belretec.Common;
using Belretec.Home.UI.Background;

namespace Belretec.Home
{
  public class PlaneParentModalPanel : PlaneParentUISimpleParts<ModalPanel>
  {
    public override void Init(PlaneParentUIExternalObjects objects)
    {
      base.Init(objects);
      this.t = objects.ModalPanel;
    }

    protected override bool IsHidden(PlaneUIParameter parameter)
    {
      return !parameter.ShowsModalPanel;
    }
  }
}
