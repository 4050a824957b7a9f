/*
 * Animates a numeric Text from Current toward Destination, covering a fraction of the remaining
 * gap each frame and formatting the number with a configurable string. Destination stays null
 * until the first value arrives, and that first SetDestination jumps straight to the value instead
 * of counting up from zero.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;
  using UnityEngine.UI;

  public class CountUpText : MonoBehaviour
  {
    private const float Ratio = 1.0f / 16;

    [SerializeField]
    private Text text;

    [SerializeField]
    private string format = "{0:#,0}";

    public float? Destination { get; private set; }

    public float Current { get; private set; }

    protected virtual void Awake()
    {
      this.Destination = null;
      this.Current = 0;
    }

    protected virtual void Start()
    {
      if (this.text == null)
      {
        Debug.LogWarning("missing text component: " + this.name);
        this.text = this.GetComponent<Text>();

        if (this.text == null)
        {
          Debug.LogError("cannot find text component");
        }
      }
    }

    private void Update()
    {
      if (!this.IsCounting())
      {
        return;
      }

      // Each frame covers one sixteenth of the gap; for example, Current 0 and Destination 160
      // give next 10. When that step drops below 1, a whole unit is forced toward the target so
      // counting cannot stall.
      float next = this.Current * (15f / 16) + this.Destination.Value * Ratio;
      if (Mathf.Abs(next - this.Current) < 1)
      {
        if (this.Current > this.Destination.Value)
        {
          next--;
        }
        else
        {
          next++;
        }
      }

      // Within one unit of the target the value snaps to it exactly, which also makes IsCounting
      // false.
      if (Mathf.Abs(next - this.Destination.Value) < 1)
      {
        this.SetCurrent(this.Destination.Value);
      }
      else
      {
        this.Current = next;
      }

      this.SetText();
    }

    private void SetText()
    {
      this.text.text = this.format.Fmt(this.Current);
    }

    public void SetCurrent(float value)
    {
      this.Current = value;
      this.Destination = value;

      this.SetText();
    }

    public void SetDestination(float value)
    {
      if (this.Destination != null)
      {
        this.Destination = value;
        return;
      }

      this.SetCurrent(value);
    }

    public bool IsCounting()
    {
      return this.Destination != null && this.Current != this.Destination.Value;
    }
  }
}
