/*
 * Screen owner for island editing that implements the back and home button interfaces; back goes
 * to the current island state's basic-UI back handler, and home has an empty body.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;
using UnityEngine;

namespace Belretec.Island.UI.IslandEditing {
    public class IslandEditingUI
        : MonoBehaviour,
          IBackButtonOwner,
          IHomeButtonOwner {

        public void ClickHomeButton() {
        }

        public void ClickBackButton() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickBackButtonOnIslandBasicUI();
        }
    }
}
