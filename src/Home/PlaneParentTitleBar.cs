/*
 * Manages the title bar, which shows either an image or a text title, with the image path taking
 * precedence when both are set. CheckShow builds the title bar from the scene prefab once,
 * initializes it by path or by string, and remembers which one it used while clearing the other to
 * an empty string. CheckHide hides the bar when neither is set, or when the value of the active
 * kind differs from the remembered one.
 */
using Belretec.Card.UI.Title;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine.SceneManagement;

namespace Belretec.Home {
  public class PlaneParentTitleBar : IPlaneParentUIParts {
    private Scene scene;
    private TitleBar titleBar;
    private string titleImagePath;
    private string titleString;

    public PlaneParentTitleBar () {
    }

    public void Init (PlaneParentUIExternalObjects objects) {
      scene = objects.Scene;
      titleBar = objects.TitleBar;
    }

    public bool IsInited {
      get { return titleBar != null; }
    }

    public void DisableRaycastEvent () {
    }

    public void CheckHide (PlaneUIParameter parameter) {
      if (ShouldHide(parameter)) {
        titleBar.Hide();
      }
    }

    private bool ShouldHide (PlaneUIParameter parameter) {
      if (!ShouldShow(parameter)) {
        return true;
      }
      if (!parameter.TitleImagePath.IsNullOrEmpty()) {
        // Example: after showing image path P, a parameter with path Q hides the bar, while one
        // with path P and any title string keeps it, since the string is not compared.
        return titleImagePath != parameter.TitleImagePath;
      }
      else {
        return titleString != parameter.TitleString;
      }
    }

    public TitleBarBuilder TitleBarBuilder { get; private set; }

    public void Prepare (PlaneUIParameter parameter) {
    }

    public bool IsPrepared {
      get { return true; }
    }

    public void CheckShow (PlaneUIParameter parameter) {
      if (!ShouldShow(parameter)) {
        return;
      }
      if (TitleBarBuilder == null) {
        TitleBarBuilder = CommonUIInstantiater.TitleBarUsingPrefab(
          SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).titleBarPrefab,
          titleBar.transform
        );
      }
      if (!parameter.TitleImagePath.IsNullOrEmpty()) {
        TitleBarBuilder.InitByImagePath(parameter.TitleImagePath);
        titleImagePath = parameter.TitleImagePath;
        // Clearing the unused field keeps a switch between kinds detectable: showing string "X",
        // then an image, then string "X" again still hides first, because the stored string is
        // empty.
        titleString = string.Empty;
      }
      else {
        TitleBarBuilder.InitByString(parameter.TitleString);
        titleImagePath = string.Empty;
        titleString = parameter.TitleString;
      }
      titleBar.Show();
    }

    private bool ShouldShow (PlaneUIParameter parameter) {
      if (parameter.TitleImagePath.IsNullOrEmpty() && parameter.TitleString.IsNullOrEmpty()) {
        return false;
      }
      return true;
    }

    public void EnableRaycastEvent (PlaneUIParameter parameter) {
    }

    public void DestroyParts () {
    }
  }
}
