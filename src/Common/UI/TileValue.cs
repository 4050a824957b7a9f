/*
 * Shows two integers as "current/max" in one Text; for example, 3 and 10 become 3/10.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;
  using UnityEngine.UI;

  public class TileValue : MonoBehaviour
  {
    [SerializeField]
    private Text islandText;

    public void Set(int current, int max)
    {
      this.islandText.text = string.Format("{0}/{1}", current, max);
    }
  }
}
