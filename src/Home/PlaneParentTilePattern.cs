/*
 * Adapts the background tile pattern to the plane UI parts contract. Its only effect is in
 * CheckShow, which passes the parameter's bright and dark background colors to the tile pattern
 * and skips a null parameter. Hiding, preparation and raycast hooks do nothing, and IsPrepared is
 * always true.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Home.UI.Background;
using UnityEngine;

namespace Belretec.Home {
  public class PlaneParentTilePattern : IPlaneParentUIParts {
    private TilePattern tilePattern;

    public PlaneParentTilePattern () {
    }

    public void Init (PlaneParentUIExternalObjects objects) {
      tilePattern = objects.TilePattern;
    }

    public bool IsInited {
      get { return tilePattern != null; }
    }

    public void DisableRaycastEvent () {
    }

    public void CheckHide (PlaneUIParameter parameter) {
    }

    public void Prepare (PlaneUIParameter parameter) {
    }

    public bool IsPrepared {
      get { return true; }
    }

    public void CheckShow (PlaneUIParameter parameter) {
      if (parameter != null) {
        tilePattern.SetColor(parameter.BrightBackgroundColor, parameter.DarkBackgroundColor);
      }
    }

    public void EnableRaycastEvent (PlaneUIParameter parameter) {
    }

    public void DestroyParts () {
    }
  }
}
