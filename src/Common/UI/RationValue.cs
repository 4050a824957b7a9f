/*
 * Displays the current and maximum ration as count-up numbers plus a gauge, and toggles a boost
 * icon that starts hidden. Each setter updates its number and then refreshes the gauge, which
 * waits until both numbers have a destination.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;
  using UnityEngine.UI;

  public class RationValue : MonoBehaviour
  {
    private const float MaxGaugeFillRatio = 0.93f;

    [SerializeField]
    private CountUpText current;

    [SerializeField]
    private CountUpText max;

    /// <summary>
    /// 体力のゲージ
    /// </summary>
    [SerializeField]
    private Gauge gauge;

    [SerializeField]
    private Image boostIcon;

    private bool isGaugeInited;

    private void Start()
    {
      if (this.boostIcon != null)
      {
        this.boostIcon.enabled = false;
      }
    }

    /// <summary>
    /// Current is set before max, so on the very first call the gauge is skipped after the current
    /// update and first placed when max arrives.
    /// </summary>
    public void SetRation(int currentValue, int maxValue)
    {
      this.SetCurrentRation(currentValue);
      this.SetMaxRation(maxValue);
    }

    public void SetCurrentRation(int value, bool immediate = false)
    {
      if (this.current == null)
      {
        Debug.LogError("current ration value object is null");
      }
      else
      {
        if (immediate)
        {
          this.current.SetCurrent(value);
        }
        else
        {
          this.current.SetDestination(value);
        }
      }
      this.SetGauge();
    }

    public void SetMaxRation(int value)
    {
      if (this.max == null)
      {
        Debug.LogError("max ration value object is null");
      }
      else
      {
        this.max.SetDestination(value);
      }
      this.SetGauge();
    }

    private void SetGauge()
    {
      // The gauge uses the destinations rather than the animated Current values.
      if (this.current.Destination == null || this.max.Destination == null)
      {
        return;
      }

      // The first call places the gauge directly, and later calls use SetDestination. Current is
      // scaled by 0.93 first; for example, 50 of 100 becomes 46 after the cast to long.
      if (this.isGaugeInited)
      {
        this.gauge.SetDestination(
          (long)(this.current.Destination * MaxGaugeFillRatio).Value,
          (long)this.max.Destination.Value,
          0);
      }
      else
      {
        this.gauge.SetCurrent(
          (long)(this.current.Destination * MaxGaugeFillRatio).Value,
          (long)this.max.Destination.Value,
          0);
        this.isGaugeInited = true;
      }
    }

    public void StartRationBoost()
    {
      this.boostIcon.enabled = true;
    }

    public void StopRationBoost()
    {
      this.boostIcon.enabled = false;
    }
  }
}
