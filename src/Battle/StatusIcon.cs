/*
 * One status icon, with an optional duration label that flashes when the effect is about to
 * expire. DestroyThis first calls the removal callback set through RemoveAction, so the owner can
 * drop its reference, and then destroys the object.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
  public class StatusIcon : MonoBehaviour {
    public Image image;
    public LayoutElement layoutElement;
    public Text durationText;
    public Animator animator;

    System.Action<StatusIcon> removeAction = GlobalEvent<StatusIcon>.EmptyEvent;
    public System.Action<StatusIcon> RemoveAction {
      set { removeAction = value; }
    }

    public void DestroyThis() {
      removeAction(this);
      GameObject.Destroy(gameObject);
    }

    public void SetShowDuration(bool showDuration) {
      durationText.gameObject.SetActive(showDuration);
    }

    public void SetDurationOffset(float x, float y) {
      durationText.rectTransform.anchoredPosition = new Vector2(x, y);
    }

    public void SetDurationColor(Color color) {
      durationText.color = color;
    }

    /// <summary>
    /// Non-ticking effects leave the label and the flashing state untouched. Ticking ones show the
    /// count and flash at 1 or below: a duration of 3 turns flashing off, while 1 or 0 turns it on.
    /// </summary>
    public void SetDuration(bool isTicking, int duration) {
      if (isTicking) {
        durationText.text = duration.ToString();

        Flashing = duration <= 1;
      }
    }

    public bool Flashing {
      set {
        animator.SetBool("Flashing", value);
      }
    }
  }
}
