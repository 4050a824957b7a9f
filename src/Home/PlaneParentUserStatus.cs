/*
 * Controls the user status canvas through the parameter's ShowsUserStatusUI flag, hiding or
 * showing it and doing nothing when the parameter is null. DestroyParts removes every child object
 * of the canvas but keeps the canvas itself.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.UserStatus;
using UnityEngine;

namespace Belretec.Home {
  public class PlaneParentUserStatus : IPlaneParentUIParts {
    private UserStatusUI ui;

    public PlaneParentUserStatus () {
    }

    public void Init (PlaneParentUIExternalObjects objects) {
      ui = objects.UserStatusUI;
    }

    public bool IsInited {
      get { return ui != null; }
    }

    public void DisableRaycastEvent () {
    }

    public void CheckHide (PlaneUIParameter parameter) {
      if (parameter != null && !parameter.ShowsUserStatusUI) {
        ui.Hide();
      }
    }

    public void Prepare (PlaneUIParameter parameter) {
    }

    public bool IsPrepared {
      get { return true; }
    }

    public void CheckShow (PlaneUIParameter parameter) {
      if (parameter != null && parameter.ShowsUserStatusUI) {
        ui.Show();
      }
    }

    public void EnableRaycastEvent (PlaneUIParameter parameter) {
    }

    public void DestroyParts () {
      if (ui != null) {
        // Unity delays Object.Destroy until the end of the frame, so destroying children while
        // iterating the transform does not skip any of them.
        foreach (Transform t in ui.transform) {
          Object.Destroy(t.gameObject);
        }
      }
    }
  }
}
