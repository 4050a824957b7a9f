/*
 * Shows a subtitle in a Text and hides its own object when the string is null or empty.
 */
namespace Belretec.Card.UI.Title
{
  using UnityEngine;
  using UnityEngine.UI;

  public class SubTitleBuilder : MonoBehaviour
  {
    [SerializeField]
    private Text subTitleText;

    public void SetSubTitle(string subTitle)
    {
      this.subTitleText.text = subTitle;
      this.gameObject.SetActive(!subTitle.IsNullOrEmpty());
    }
  }
}
