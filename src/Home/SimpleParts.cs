/*
 * Base for plane parts that show and hide by handing the call to an OpenCloseAnimatorOwner set in
 * the inspector.
 */
using UnityEngine;
using Belretec.Common.UI;

namespace Belretec.Home
{
  public class SimpleParts : MonoBehaviour
  {
    [SerializeField]
    protected OpenCloseAnimatorOwner switcher;

    public void Show()
    {
      this.switcher.Show();
    }

    public void Hide()
    {
      this.switcher.Hide();
    }
  }
}
