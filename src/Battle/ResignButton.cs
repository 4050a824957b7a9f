/*
 * Asks for confirmation before the player resigns. Resign disables the button and opens a popup:
 * OK calls ResignSelf on the controller, Cancel re-enables the button, and both clear the stored
 * popup.
 */
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
  public class ResignButton : MonoBehaviour {
    public BattleGUI battleGUI;
    public Button button;

    OkCancelPopup popUp;

    public Singletons Singletons { get { return battleGUI.Singletons; } }

    public void Resign() {
      button.interactable = false;
      // Keeping the popup lets ForceClosePopup close it from outside. After OK the button stays
      // disabled until EnableResignButton is called.
      popUp = OkCancelPopup.OpenDialog("本当に降参しますか？", gameObject.scene, () => {
        Singletons.controller.ResignSelf();
        popUp = null;
      }, () => {
        button.interactable = true;
        popUp = null;
      });
    }

    public void ForceClosePopup() {
      if (popUp != null) {
        popUp.CloseScreen();
        popUp = null;
      }
    }

    public void EnableResignButton() {
      button.interactable = true;
    }
  }
}
