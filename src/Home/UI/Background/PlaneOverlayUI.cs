/*
 * Overlay canvas of the plane UI. It is opened from a prefab on the scene's canvas stack and
 * exposes the loading mark, title bar and pillars. System back presses are passed on to the plane
 * root of its scene.
 */
using UnityEngine;

using Belretec.Common.UI.UICanvas;
using Belretec.Common;


namespace Belretec.Home.UI.Background
{
  public class PlaneOverlayUI : UICanvasBehaviour
  {
    [SerializeField]
    private LoadingMark loadingMark;
    [SerializeField]
    private TitleBar titleBar;
    [SerializeField]
    private LeftPillar leftPillar;
    [SerializeField]
    private RightPillar rightPillar;

    /// <summary>
    /// Marks this canvas as built from a prefab.
    /// </summary>
    public override bool IsPrefab { get { return true; } }

    public override bool OnSystemBack()
    {
      // Passes the back press to the plane root's switcher only when the scene has a plane root.
      if (PlaneParentUIRoot.GetInstance(this.gameObject.scene) != null)
      {
        PlaneParentUIRoot.GetInstance(this.gameObject.scene).Switcher.OnSystemBack();
      }
      // Returns false whether or not the press was passed on.
      return false;
    }

    /// <summary>
    /// Opens a new instance from the prefab's GameObject on the given scene's canvas stack.
    /// </summary>
    public static PlaneOverlayUI OpenUsingPrefab(PlaneOverlayUI prefab, UnityEngine.SceneManagement.Scene scene)
    {
      return CanvasStack.GetInstance(scene).OpenCanvasPrefab<PlaneOverlayUI>(prefab.gameObject);
    }

    public LoadingMark LoadingMark
    {
      get { return this.loadingMark; }
    }

    public TitleBar TitleBar
    {
      get { return this.titleBar; }
    }

    public LeftPillar LeftPillar
    {
      get { return this.leftPillar; }
    }

    public RightPillar RightPillar
    {
      get { return this.rightPillar; }
    }
  }
}
