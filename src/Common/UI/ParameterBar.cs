/*
 * Sizes a bar to the fraction current/max of its parent's width, with a minimum visible width.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;

  public class ParameterBar : MonoBehaviour
  {
    public float minimumWidth = 12;

    private RectTransform bar
    {
      get { return this.transform as RectTransform; }
    }

    private RectTransform full
    {
      get { return this.transform.parent as RectTransform; }
    }

    public void SetValue(float current, float max)
    {
      // Zero or negative values hide the bar instead of drawing a sliver, and HideBar relies on
      // this.
      if (current <= 0)
      {
        this.bar.gameObject.SetActive(false);
        return;
      }

      this.bar.gameObject.SetActive(true);

      // Example: a parent 200 wide with current 3 and max 100 gives 6, which is raised to the 12
      // minimum.
      float width = this.full.rect.width * current / max;
      if (width < this.minimumWidth)
      {
        width = this.minimumWidth;
      }

      this.bar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    public void HideBar()
    {
      this.SetValue(0, 1);
    }
  }
}
