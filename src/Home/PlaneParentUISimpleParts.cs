/*
 * Shared base for parts backed by a single SimpleParts object t. Subclasses call the base Init,
 * which stores the scene, then assign t and define IsHidden. CheckHide hides t when IsHidden is
 * true and CheckShow shows it when it is false. DestroyParts only hides t, the raycast hooks do
 * nothing, and IsPrepared is always true.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine.SceneManagement;

namespace Belretec.Home {
  public abstract class PlaneParentUISimpleParts<T> : IPlaneParentUIParts where T : SimpleParts {
    protected T t;
    protected Scene scene;

    protected abstract bool IsHidden (PlaneUIParameter parameter);

    protected PlaneParentUISimpleParts () {
    }

    public virtual void Init (PlaneParentUIExternalObjects objects) {
      scene = objects.Scene;
    }

    /// <summary>
    /// False until a subclass Init assigns t; the base Init alone leaves it null.
    /// </summary>
    public bool IsInited {
      get { return t != null; }
    }

    public void DisableRaycastEvent () {
    }

    public void CheckHide (PlaneUIParameter parameter) {
      if (IsHidden(parameter)) {
        t.Hide();
      }
    }

    public virtual void Prepare (PlaneUIParameter parameter) {
    }

    public bool IsPrepared {
      get { return true; }
    }

    public void CheckShow (PlaneUIParameter parameter) {
      if (!IsHidden(parameter)) {
        t.Show();
      }
    }

    public void EnableRaycastEvent (PlaneUIParameter parameter) {
    }

    public void DestroyParts () {
      t.Hide();
    }
  }
}
