/*
 * Background canvas of the plane UI. It is opened from a prefab on the scene's canvas stack and
 * exposes the background parts set in its inspector: block cover, modal panel, wallpaper, tile
 * pattern, the three cloths and the subtitle. The plane parts reach each piece through these
 * getters.
 */
using UnityEngine;

using Belretec.Common.UI.UICanvas;
using Belretec.Common;


namespace Belretec.Home.UI.Background
{
  public class PlaneBackgroundUI : UICanvasBehaviour
  {
    [SerializeField]
    private BlockCover blockCover;
    [SerializeField]
    private ModalPanel modalPanel;
    [SerializeField]
    private Wallpaper wallpaper;
    [SerializeField]
    private TilePattern tilePattern;
    [SerializeField]
    private CenterCloth centerCloth;
    [SerializeField]
    private TopCloth topCloth;
    [SerializeField]
    private BottomCloth bottomCloth;
    [SerializeField]
    private SubTitle subTitle;

    /// <summary>
    /// Marks this canvas as built from a prefab.
    /// </summary>
    public override bool IsPrefab { get { return true; } }

    /// <summary>
    /// Opens a new instance from the prefab's GameObject on the canvas stack of the given scene and
    /// returns it. The parts are read from the returned instance, not from the prefab.
    /// </summary>
    public static PlaneBackgroundUI OpenUsingPrefab(PlaneBackgroundUI prefab, UnityEngine.SceneManagement.Scene scene)
    {
      return CanvasStack.GetInstance(scene).OpenCanvasPrefab<PlaneBackgroundUI>(prefab.gameObject);
    }

    public BlockCover BlockCover
    {
      get { return this.blockCover; }
    }

    public ModalPanel ModalPanel
    {
      get { return this.modalPanel; }
    }

    public Wallpaper Wallpaper
    {
      get { return this.wallpaper; }
    }

    public TilePattern TilePattern
    {
      get { return this.tilePattern; }
    }

    public CenterCloth CenterCloth
    {
      get { return this.centerCloth; }
    }

    public TopCloth TopCloth
    {
      get { return this.topCloth; }
    }

    public BottomCloth BottomCloth
    {
      get { return this.bottomCloth; }
    }

    public SubTitle SubTitle
    {
      get { return this.subTitle; }
    }
  }
}
