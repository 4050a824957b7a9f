/*
 * Drives the background wallpaper in two steps. Prepare hands the parameter's background file path
 * to the wallpaper, IsPrepared reports the wallpaper's own readiness, and CheckShow switches it.
 * The other hooks do nothing.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Home.UI.Background;
using UnityEngine;

namespace Belretec.Home {
  public class PlaneParentWallpaper : IPlaneParentUIParts {
    private Wallpaper wallpaper;

    public PlaneParentWallpaper () {
    }

    public void Init (PlaneParentUIExternalObjects objects) {
      wallpaper = objects.Wallpaper;
    }

    public bool IsInited {
      get { return wallpaper != null; }
    }

    public void Prepare (PlaneUIParameter parameter) {
      if (parameter != null) {
        wallpaper.Prepare(parameter.BackgroundFilePath);
      }
    }

    public void DisableRaycastEvent () {
    }

    public void CheckHide (PlaneUIParameter parameter) {
    }

    public void CheckShow (PlaneUIParameter parameter) {
      // Switch runs on every CheckShow, whatever the parameter, so it works from the state left by
      // the last Prepare, including when a null parameter skipped preparing.
      wallpaper.Switch();
    }

    public void EnableRaycastEvent (PlaneUIParameter parameter) {
    }

    public bool IsPrepared {
      get { return wallpaper.IsPrepared; }
    }

    public void DestroyParts () {
    }
  }
}
