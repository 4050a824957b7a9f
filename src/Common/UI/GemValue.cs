/*
 * Forwards a gem amount to a CountUpText, which shows the first value immediately and animates
 * later changes.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;

  public class GemValue : MonoBehaviour
  {
    [SerializeField]
    private CountUpText current;

    public void SetGem(int value)
    {
      if (this.current == null)
      {
        Debug.LogError("current gem value object is null");
        return;
      }

      this.current.SetDestination(value);
    }
  }
}
