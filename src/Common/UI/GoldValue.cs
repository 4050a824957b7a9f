/*
 * Shows the gold amount through a CountUpText, which animates changes after the first value, and
 * toggles a boost icon.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;
  using UnityEngine.UI;

  public class GoldValue : MonoBehaviour
  {
    [SerializeField]
    private CountUpText current;

    [SerializeField]
    private Image boostIcon;

    private void Start()
    {
      if (this.boostIcon != null)
      {
        // The icon starts hidden, so it appears only after StartGoldBoost.
        this.boostIcon.enabled = false;
      }
    }

    public void SetGold(int value)
    {
      if (this.current == null)
      {
        Debug.LogError("current gold value object is null");
        return;
      }

      this.current.SetDestination(value);
    }

    public void StartGoldBoost()
    {
      this.boostIcon.enabled = true;
    }

    public void StopGoldBoost()
    {
      this.boostIcon.enabled = false;
    }
  }
}
