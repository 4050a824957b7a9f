/*
 * Drives the full-screen block cover through the plane-part steps, taking the cover and the
 * back-button owner from the external objects at Init. Hiding the plane turns the cover on.
 * Showing turns it off only when the parameter says the cover is disabled. The raycast steps clear
 * or set the cover's click action, so a tap can press the back button.
 */
using Belretec.Common;
using Belretec.Card.UI.BackButton;
using Belretec.Home.UI.Background;

namespace Belretec.Home
{
  public class PlaneParentBlockCover : IPlaneParentUIParts
  {
    private BlockCover blockCover;
    private IBackButtonOwner backButtonOwner;

    public void Init(PlaneParentUIExternalObjects objects)
    {
      this.blockCover = objects.BlockCover;
      this.backButtonOwner = objects.BackButtonOwner;
    }

    public bool IsInited
    {
      get
      {
        // Init counts as done once a cover was supplied. A missing cover leaves the part
        // uninitialised.
        return this.blockCover != null;
      }
    }

    public void DisableRaycastEvent()
    {
      this.blockCover.SetPointerClickAction(null);
    }

    public void CheckHide(PlaneUIParameter parameter)
    {
      // A null parameter is treated as cover enabled, so the cover blocks input by default.
      if (parameter == null || (parameter != null && parameter.IsBlockCoverEnabled))
      {
        this.blockCover.SetEnabled(true);
      }
    }

    public void Prepare(PlaneUIParameter parameter)
    {

    }

    public bool IsPrepared { get { return true; } }

    public void CheckShow(PlaneUIParameter parameter)
    {
      if (parameter != null && !parameter.IsBlockCoverEnabled)
      {
        this.blockCover.SetEnabled(false);
      }
    }

    public void EnableRaycastEvent(PlaneUIParameter parameter)
    {
      // Taps act as the back button only when the parameter allows it and an owner exists.
      // Otherwise the click action is left as it was.
      if (parameter != null && parameter.CanBackWhenTapBlockCover && this.backButtonOwner != null)
      {
        this.blockCover.SetPointerClickAction(this.backButtonOwner.ClickBackButton);
      }
    }

    public void DestroyParts()
    {

    }
  }
}
