/*
 * Screen owner for the hidden-UI island state; back is forwarded to the current island state's
 * basic-UI back handler and home has an empty body.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using UnityEngine;

namespace Belretec.Island.UI.IslandHidden {
    public class IslandHiddenUI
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
