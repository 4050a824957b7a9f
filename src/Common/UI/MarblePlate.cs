/*
 * Tints the frame images of a marble plate with one of three preset colors and exposes the
 * RectTransform that hosts its corner decorations. The color setters return this for chaining, and
 * CornerDecoration reuses these colors for its own tint.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;
  using UnityEngine.UI;

  public class MarblePlate : MonoBehaviour
  {
    /// <summary>
    /// Channels are divided by 256, so gray is 160/256 per channel, and alpha defaults to 1.
    /// </summary>
    public static readonly Color GrayColor = new Color(160f / 256, 160f / 256, 160f / 256);

    public static readonly Color HalfGrayColor = new Color(192f / 256, 192f / 256, 192f / 256);

    public static readonly Color WhiteColor = new Color(1, 1, 1, 1);

    /// <summary>
    /// 枠画像
    /// </summary>
    [SerializeField]
    private Image[] frameImages;

    /// <summary>
    /// 四隅デコレーション貼り付け用オブジェクト
    /// </summary>
    [SerializeField]
    private RectTransform cornerDecorationRectTransform;

    /// <summary>
    /// 四隅デコレーション貼り付け用オブジェクトを取得する
    /// </summary>
    public RectTransform CornerDecorationParent
    {
      get { return this.cornerDecorationRectTransform; }
    }

    public MarblePlate SetGrayColor()
    {
      return this.SetColor(GrayColor);
    }

    public MarblePlate SetHalfGrayColor()
    {
      return this.SetColor(HalfGrayColor);
    }

    public MarblePlate SetWhiteColor()
    {
      return this.SetColor(WhiteColor);
    }

    private MarblePlate SetColor(Color color)
    {
      foreach (var image in this.frameImages)
      {
        // The color is applied as given, alpha included, whereas CornerDecoration forces half
        // alpha.
        image.color = color;
      }

      return this;
    }
  }
}
