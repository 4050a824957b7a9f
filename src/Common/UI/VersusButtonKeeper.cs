/*
 * Attaches itself under the versus button and, based on StageRecordsCache, either hides its
 * keep-out banner and message or grays out and disables the button. CheckKeepOut returns whether
 * the mode is open, so the caller can react to it.
 */
namespace Belretec.Common.UI
{
  using Belretec.Common.Cache;
  using Belretec.Network.API.Models.Responses;
  using System.Linq;
  using UnityEngine;
  using UnityEngine.UI;

  public class VersusButtonKeeper : MonoBehaviour
  {
    [SerializeField]
    private Image keepOutBanner;

    [SerializeField]
    private Text keepOutMessage;

    public bool CheckKeepOut(RectTransform versusButtonRootTransform)
    {
      // Passing worldPositionStays false keeps this object's local layout under the button.
      this.transform.SetParent(versusButtonRootTransform, false);

      bool isOpen = StageRecordsCache.Instance.IsVersusModeOpened();

      if (isOpen)
      {
        this.OpenVersusMode();
      }
      else
      {
        this.CloseVersusMode(versusButtonRootTransform);
      }

      return isOpen;
    }

    private void OpenVersusMode()
    {
      if (this.keepOutBanner != null)
      {
        this.keepOutBanner.enabled = false;
      }

      if (this.keepOutMessage != null)
      {
        this.keepOutMessage.enabled = false;
      }
    }

    private void CloseVersusMode(RectTransform versusButtonRootTransform)
    {
      // Every Image under the root is grayed, this keeper's banner among them, so the banner is
      // set back to white afterwards.
      var enabledImages = versusButtonRootTransform.GetComponentsInChildren<Image>()
        .Concat(versusButtonRootTransform.GetComponents<Image>());
      foreach (var image in enabledImages)
      {
        image.color = Color.gray;
      }

      var disabledButtons = versusButtonRootTransform.GetComponentsInChildren<Button>()
        .Concat(versusButtonRootTransform.GetComponents<Button>());
      foreach (var button in disabledButtons)
      {
        button.interactable = false;
      }

      if (this.keepOutBanner != null)
      {
        this.keepOutBanner.color = Color.white;
      }
    }
  }
}
