/*
 * Canvas behaviour for the plane parent UI prefab. OpenUsingPrefab opens it through the scene's
 * canvas stack. Root returns the serialized root, falls back to a GetComponent lookup on the same
 * object, and caches the result.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home {
  public class PlaneParentUI : UICanvasBehaviour {
    [SerializeField] private PlaneParentUIRoot root;

    public override bool IsPrefab {
      get { return true; }
    }

    public PlaneParentUIRoot Root {
      get {
        if (root == null) {
          root = GetComponent<PlaneParentUIRoot>();
        }
        return root;
      }
    }

    public static PlaneParentUI OpenUsingPrefab (PlaneParentUI prefab, Scene scene) {
      return SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasPrefab<PlaneParentUI>(prefab.gameObject);
    }
  }
}
