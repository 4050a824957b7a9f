/*
 * Manages the subtitle area. CheckShow records the requested subtitle string and, when it is
 * non-empty, either updates the existing builder or instantiates one from the scene's subtitle
 * prefab the first time, then shows the area. CheckHide hides the area when the new string is
 * empty or differs from the one recorded by the last CheckShow. Init must run first, and a change
 * of text hides the area before it is shown again.
 */
using Belretec.Card.UI.Title;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine.SceneManagement;

namespace Belretec.Home {
  public class PlaneParentSubTitle : IPlaneParentUIParts {
    private Scene scene;
    private SubTitle subTitle;
    private string subTitleString;

    public PlaneParentSubTitle () {
    }

    public void Init (PlaneParentUIExternalObjects objects) {
      scene = objects.Scene;
      subTitle = objects.SubTitle;
    }

    public bool IsInited {
      get { return subTitle != null; }
    }

    public void DisableRaycastEvent () {
    }

    public void CheckHide (PlaneUIParameter parameter) {
      if (ShouldHide(parameter)) {
        subTitle.Hide();
      }
    }

    private bool ShouldHide (PlaneUIParameter parameter) {
      if (!ShouldShow(parameter)) {
        return true;
      }
      // Example: after CheckShow with "A", a parameter with "A" keeps the subtitle visible, while
      // "B" hides it.
      return subTitleString != parameter.SubTitleString;
    }

    public SubTitleBuilder SubTitleBuilder { get; private set; }

    public void Prepare (PlaneUIParameter parameter) {
    }

    public bool IsPrepared {
      get { return true; }
    }

    public void CheckShow (PlaneUIParameter parameter) {
      // Recorded even when empty, so the next ShouldHide compares against the latest request and
      // not an older shown text.
      subTitleString = parameter.SubTitleString;
      if (!ShouldShow(parameter)) {
        return;
      }
      if (SubTitleBuilder != null) {
        SubTitleBuilder.SetSubTitle(parameter.SubTitleString);
      }
      else {
        SubTitleBuilder = CommonUIInstantiater.SubTitleUsingPrefab(
          SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).subTitlePrefab,
          subTitle.transform,
          parameter.SubTitleString
        );
      }
      subTitle.Show();
    }

    private bool ShouldShow (PlaneUIParameter parameter) {
      if (parameter.SubTitleString.IsNullOrEmpty()) {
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
