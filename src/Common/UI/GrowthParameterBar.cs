/*
 * Holds a current gauge and an after gauge, and HideBars hides whichever of them is assigned.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;

  public class GrowthParameterBar : MonoBehaviour
  {
    public Gauge current;

    public Gauge after;

    public void HideBars()
    {
      if (current != null)
      {
        current.HideGauge();
      }

      if (after != null)
      {
        after.HideGauge();
      }
    }
  }
}
