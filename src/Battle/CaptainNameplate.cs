/*
 * Shows a captain's hero name on a background sprite picked by the captain's color, and plays the
 * nameplate's animation on request.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
  public class CaptainNameplate : MonoBehaviour
  {
    public Text nameText;
    public Image nameBackground;
    public AnimatorHelper animator;

    public void Init(Captain captain)
    {
      nameText.text = captain.CardData.HeroData.Value.mainName;
      nameBackground.sprite = Factories.Instance.colors.orderingTextures.nameBackgrounds.Get(captain.Color);
    }

    public void Show(System.Action callback)
    {
      animator.animator.SetTrigger("GenericTrigger");
      // The callback is not invoked here; it is handed to the animator helper as an
      // animation-event listener.
      animator.AddAnimationEventOneTimeListener(callback);
    }
  }
}
