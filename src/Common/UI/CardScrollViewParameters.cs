/*
 * Options passed to CardScrollInstantiater.InstantiateCardScrollView; it reads the flags and
 * title, and writes counter and bottomBar back.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Common.UI
{
  public class CardScrollViewParameters
  {
    public float marginLeft = 0f;
    public float marginRight = 0f;
    public float marginTop = 0f;
    public float marginBottom = 0f;
    public SavingScrollView.Axis directionToArrange = SavingScrollView.Axis.Vertical;
    public RectTransform sortAndFilterButtonParent = null;
    public bool scrollBarEnabled = true;
    public bool counterEnabled = true;
    public CardScrollCounter counter = null;
    public CardScrollBottomBar bottomBar = null;
    public bool leftPillarEnabled = true;
    public bool rightPillarEnabled = true;
    /// <summary>
    /// Left empty, no title object is created and the scroll base keeps its full height.
    /// </summary>
    public string title = string.Empty;
  }
}
