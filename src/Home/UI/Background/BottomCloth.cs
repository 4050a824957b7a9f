/*
 * Bottom cloth part that exposes its Image so the controller can give it a fallback sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Home.UI.Background
{
  public class BottomCloth : SimpleParts
  {
    [SerializeField]
    private Image clothImage;
    public Image ClothImage
    {
      get { return clothImage; }
    }
  }
}
