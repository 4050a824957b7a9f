/*
 * Places decoration sprites on up to four corner Images, chosen by the Corner and Pattern enums,
 * and tints them as a group. Awake builds the Corner-to-Image map that every other method reads,
 * so the setters must run after Awake. Each public method returns this so calls can be chained,
 * for example SetDecoration(Corner.TopLeft, Pattern.BigGrass).SetGrayColor().
 */
namespace Belretec.Common.UI
{
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;

  /// <summary>
  /// マーブル装飾クラス
  /// </summary>
  public class CornerDecoration : MonoBehaviour
  {
    /// <summary>
    /// 装飾のデフォルト色
    /// </summary>
    private static readonly Color DecorationDefaultColor = new Color(1, 1, 1, 0.5f);

    /// <summary>
    /// Decorationで利用する装飾を識別するための値
    /// </summary>
    public enum Pattern
    {
      /// <summary>
      /// Each Pattern value is used as an index into the decorations array, so the sprites assigned
      /// in the inspector must follow the order Normal, BigGrass, SmallGrass.
      /// </summary>
      Normal,

      BigGrass,

      SmallGrass
    }

    /// <summary>
    /// パッチワーク画像貼り付け場所指定用Enum
    /// </summary>
    public enum Corner
    {
      /// <summary>
      /// 左上
      /// </summary>
      TopLeft,

      /// <summary>
      /// 右上
      /// </summary>
      TopRight,

      /// <summary>
      /// 左下
      /// </summary>
      BottomLeft,

      /// <summary>
      /// 右下
      /// </summary>
      BottomRight,
    }

    /// <summary>
    /// 装飾のAlpha値
    /// </summary>
    private const float DecorationAlpha = 0.5f;

    [SerializeField]
    private Image topLeftImage;

    [SerializeField]
    private Image topRightImage;

    [SerializeField]
    private Image bottomLeftImage;

    [SerializeField]
    private Image bottomRightImage;

    [SerializeField]
    private Sprite[] decorations;

    private Dictionary<Corner, Image> images;

    private void Awake()
    {
      this.images = new Dictionary<Corner, Image>
        {
          {Corner.TopLeft, this.topLeftImage},
          {Corner.TopRight, this.topRightImage},
          {Corner.BottomLeft, this.bottomLeftImage},
          {Corner.BottomRight, this.bottomRightImage},
        };
    }

    private Sprite GetDecoration(Pattern pattern)
    {
      int index = (int)pattern;
      // Pattern values start at zero, so only the upper end is checked; SmallGrass (2) needs at
      // least three assigned sprites.
      if (this.decorations.Length <= index)
      {
        throw new IndexOutOfRangeException(string.Format("Pattern: {0}", pattern));
      }

      return this.decorations[index];
    }

    private Image GetImage(Corner corner)
    {
      Image image;
      // A corner missing from the map and a corner with no Image assigned in the inspector both
      // leave image null and raise IndexOutOfRangeException.
      this.images.TryGetValue(corner, out image);
      if (image == null)
      {
        throw new IndexOutOfRangeException(string.Format("Corner: {0}", corner));
      }

      return image;
    }

    /// <summary>
    /// マーブルを張る処理
    /// </summary>
    /// <param name="corner">張り付ける場所</param>
    /// <param name="pattern">装飾の種類</param>
    /// <returns>装飾されたオブジェクト</returns>
    public CornerDecoration SetDecoration(Corner corner, Pattern pattern)
    {
      var cornerImage = this.GetImage(corner);
      var decoration = this.GetDecoration(pattern);

      cornerImage.sprite = decoration;
      // The corner image is sized to the sprite's pixel rect, so decorations keep their native
      // size.
      cornerImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cornerImage.sprite.rect.width);
      cornerImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, cornerImage.sprite.rect.height);
      // This resets the corner to white at half alpha, so a tint set earlier by SetColor is
      // replaced on this corner.
      cornerImage.color = CornerDecoration.DecorationDefaultColor;
      cornerImage.enabled = true;

      return this;
    }

    /// <summary>
    /// 装飾を隠す処理
    /// </summary>
    /// <param name="corner">隠す場所</param>
    /// <returns>このオブジェクト</returns>
    public CornerDecoration HideDecoration(Corner corner)
    {
      var cornerImage = this.GetImage(corner);
      cornerImage.enabled = false;
      return this;
    }

    public CornerDecoration SetGrayColor()
    {
      return this.SetColor(MarblePlate.GrayColor);
    }

    public CornerDecoration SetHalfGrayColor()
    {
      return this.SetColor(MarblePlate.HalfGrayColor);
    }

    public CornerDecoration SetWhiteColor()
    {
      return this.SetColor(MarblePlate.WhiteColor);
    }

    private CornerDecoration SetColor(Color color)
    {
      foreach (var cornerImages in this.images)
      {
        var image = cornerImages.Value;
        // Only the RGB channels come from the given color; alpha stays at DecorationAlpha so
        // decorations remain half transparent, and hidden corners are tinted too.
        image.color = new Color(color.r, color.g, color.b, DecorationAlpha);
      }

      return this;
    }
  }
}
