/*
 * Tile pattern background whose gradation colours can be set. The background object is created
 * from the scene's prefab the first time a colour is set.
 */
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Home.UI.Background
{
  public class TilePattern : MonoBehaviour
  {
    [SerializeField]
    private Transform backgroundParent;
    private TilePatternBackground background;

    public void SetColor(Color32 bright, Color32 dark)
    {
      // Built on the first call only, with the gradation effect set once. Later calls just
      // recolour it.
      if (this.background == null)
      {
        this.background = CommonUIInstantiater.UIBackgroundUsingPrefab(PlaneUIAssets.GetInstance(gameObject.scene).tilePatternBackgroundPrefab, this.backgroundParent);
        this.background.SetEffectType(BackgroundEffectType.Gradation);
      }
      this.background.SetColor(bright, dark);
    }
  }
}
