/*
 * Screen owner for the island home that implements the back and home button interfaces and
 * forwards both clicks to the current island state's basic-UI back and home handlers.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using UnityEngine;

namespace Belretec.Island.UI.IslandHome {
    public class IslandHomeUI
        : MonoBehaviour,
          IBackButtonOwner,
          IHomeButtonOwner {

        public void ClickHomeButton() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickHomeButtonOnIslandBasicUI();
        }

        public void ClickBackButton() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickBackButtonOnIslandBasicUI();
        }
    }
}
