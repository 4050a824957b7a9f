/*
 * Per-scene entry point that drives the plane parent UI through its switcher, using deciders that
 * name a screen and its argument. Opening a screen remembers its decider; pushing first saves the
 * current decider on a history stack. Popping reopens the most recently saved decider or, when the
 * history is empty, goes to a given default through a scene transition. Static helpers open the
 * background, parent, user status and overlay canvases together, initialize the switcher with them
 * and open the first screen, or push the plane scene when it is not current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.UserStatus;
using Belretec.Home.UI.Background;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home {
  public class PlaneParentUIRoot : SingletonMonoBehaviour<PlaneParentUIRoot> {
    [SerializeField] private PlaneParentUISwitcher switcher;
    private Stack<PlaneUIDecider> uiDeciderStack = new Stack<PlaneUIDecider>();
    /// <summary>
    /// Holds the decider of the screen most recently requested. It starts as the home decider, so a
    /// push before any open saves home to the history.
    /// </summary>
    private PlaneUIDecider uiDeciderCache = DefaultUIDeciderCache;

    private static readonly PlaneUIDecider DefaultUIDeciderCache = PlaneUIDecider.HomeDecider();

    public PlaneParentUISwitcher Switcher {
      get { return switcher; }
    }

    /// <summary>
    /// Returns Some only when the switcher's current argument is a non-null instance of T,
    /// otherwise None.
    /// </summary>
    public Option<T> GetUIArgument<T>() where T : class {
      var t = switcher.CurrentUIArgument as T;
      if (t != null) {
        return Option<T>.Some(t);
      }
      return Option<T>.None();
    }

    private IEnumerator OpenCurrentUI (PlaneUIDecider uiDecider) {
      return switcher.OpenUI(uiDecider);
    }

    public IEnumerator OpenUIEnumerator (PlaneUIName uiName, object uiArg = null) {
      return OpenUIEnumerator(PlaneUIDecider.Decider(uiName, uiArg));
    }

    public IEnumerator OpenUIEnumerator (PlaneUIDecider uiDecider) {
      // Set when the enumerator is created, not when it runs, so a push made right after this call
      // already saves this decider.
      uiDeciderCache = uiDecider;
      return OpenCurrentUI(uiDecider);
    }

    public void OpenUI (PlaneUIName uiName, object uiArg = null) {
      StartCoroutine(OpenUIEnumerator(PlaneUIDecider.Decider(uiName, uiArg)));
    }

    public void OpenUI (PlaneUIDecider uiDecider) {
      StartCoroutine(OpenUIEnumerator(uiDecider));
    }

    public IEnumerator PushUIEnumerator (PlaneUIName uiName, object uiArg = null) {
      return PushUIEnumerator(PlaneUIDecider.Decider(uiName, uiArg));
    }

    public IEnumerator PushUIEnumerator (PlaneUIDecider uiDecider) {
      // Saves the cached decider before replacing it. Example: open Home, push A, push B leaves
      // the stack as [A, Home] with B cached; two pops then reopen A and then Home.
      uiDeciderStack.Push(uiDeciderCache);
      return OpenUIEnumerator(uiDecider);
    }

    public void PushUI (PlaneUIName uiName, object uiArg = null) {
      StartCoroutine(PushUIEnumerator(uiName, uiArg));
    }

    public void PushUI (PlaneUIDecider uiDecider) {
      StartCoroutine(PushUIEnumerator(uiDecider));
    }

    public IEnumerator PopUIEnumerator (PlaneUIName uiName, object uiArg = null) {
      return PopUIEnumerator(PlaneUIDecider.Decider(uiName, uiArg));
    }

    public IEnumerator PopUIEnumerator (PlaneUIDecider defaultUIDecider) {
      if (uiDeciderStack.Count > 0) {
        // The popped decider goes through OpenUIEnumerator, so it becomes the cache again and is
        // not pushed back.
        return OpenUIEnumerator(uiDeciderStack.Pop());
      }
      return PopUIDefault(defaultUIDecider);
    }

    public void PopUI (PlaneUIName uiName, object uiArg = null) {
      StartCoroutine(PopUIEnumerator(uiName, uiArg));
    }

    public void PopUI (PlaneUIDecider defaultUIDecider) {
      StartCoroutine(PopUIEnumerator(defaultUIDecider));
    }

    private IEnumerator PopUIDefault (PlaneUIDecider defaultUIDecider) {
      // The transition starts when the coroutine first runs, before its single yield.
      TransitionAndOpenUI(defaultUIDecider, gameObject.scene);
      yield return null;
    }

    // 履歴をクリアしたい時のために作った。
    public void ClearUIStack () {
      uiDeciderStack.Clear();
    }

    public IEnumerator DestroyPlaneParentUI () {
      return switcher.DestroyUI();
    }

    public static void TransitionAndOpenUI (PlaneUIName uiName, Scene scene, object uiArg = null) {
      TransitionAndOpenUI(PlaneUIDecider.Decider(uiName, uiArg), scene);
    }

    public static void TransitionAndOpenUI (PlaneUIDecider uiDecider, Scene scene) {
      // Pushes the plane scene with a loading screen and the decider as its argument when the
      // current scene is not the plane scene or this scene has no root instance; otherwise it
      // opens the screen on the existing root without a transition.
      if (OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CurrentScene.scenePath != ScenePath.Plane ||
          SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(scene) == null) {
        OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(
          ScenePath.Plane,
          NowLoadingFadeScreen.OpenNowLoadingScreen(true),
          new HomeSceneArgument(uiDecider)
        );
      }
      else {
        SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(scene).OpenUI(uiDecider);
      }
    }

    public static void TransitionAndOpenHomeUI (Scene scene) {
      TransitionAndOpenUI(PlaneUIDecider.HomeDecider(), scene);
    }

    public static void OpenPlaneParentUI (PlaneUIDecider uiDecider, Scene scene, Action<PlaneRootUIGroup> additionalAction = null) {
      var backgroundUI = PlaneBackgroundUI.OpenUsingPrefab(
        SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).backgroundUIPrefab,
        scene
      );  // 背景UIを表示
      var planeParentUI = PlaneParentUI.OpenUsingPrefab(
        SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).planeParentUIPrefab,
        scene
      );
      var userStatusUI = UserStatusUI.OpenUsingPrefab(
        SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).userStatusUIPrefab,
        scene: scene
      );
      var overlayUI = PlaneOverlayUI.OpenUsingPrefab(
        SingletonMonoBehaviour<PlaneUIAssets>.GetInstance(scene).overlayUIPrefab,
        scene
      );
      var uis = new PlaneRootUIGroup(
        backgroundUI,
        planeParentUI,
        userStatusUI,
        overlayUI
      );
      // Runs before the switcher is initialized and the first screen opens, so the caller's
      // changes to the canvases apply before anything is shown.
      additionalAction.SafeCall(uis);  // ここで継続のUIの設定をできるようにしないとちらつきが出てしまう
      var externalObjects = new PlaneParentUIExternalObjects(uis, scene);
      planeParentUI.Root.Switcher.Init(externalObjects);
      planeParentUI.Root.OpenUI(uiDecider);
    }

    public static void OpenPlaneParentUIExceptForHomeScene (PlaneUIDecider uiDecider, Scene scene, Action<PlaneRootUIGroup> additionalAction = null) {
      // Destroys the tile pattern, the wallpaper and the top, center and bottom cloths of the
      // background canvas before the caller's action runs, and leaves the rest of that canvas in
      // place.
      OpenPlaneParentUI(
        uiDecider,
        scene,
        uis => {
          // Destroy对象
          Destroy(uis.BackgroundUI.TilePattern);
          Destroy(uis.BackgroundUI.Wallpaper);
          Destroy(uis.BackgroundUI.CenterCloth);
          Destroy(uis.BackgroundUI.BottomCloth);
          Destroy(uis.BackgroundUI.TopCloth);
          additionalAction.SafeCall(uis);  // ここで継続のUIの設定をできるようにしないとちらつきが出てしまう
        }
      );
    }

    public static void OpenPlaneParentUIExceptForHomeScene (PlaneUIDecider uiDecider, Scene scene, Action callback) {
      // Replaces the decider's back button action, so pressing back runs the callback and then
      // starts destroying this scene's plane parent UI on the shared coroutine runner.
      uiDecider.SetOverwrittenBackButtonAction(
        () => {
          callback.SafeCall();
          CoroutineRunner.Instance.SafeStartCoroutine(
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(scene).DestroyPlaneParentUI()
          );
        }
      );
      OpenPlaneParentUIExceptForHomeScene(uiDecider, scene);
    }
  }
}
