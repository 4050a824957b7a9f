/*
 * Screen owner for a friend's island that implements the back and home button interfaces and
 * forwards both clicks to the current island state's basic-UI back and home handlers.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using UnityEngine;

namespace Belretec.Island.UI.IslandFriend {
    public class IslandFriendUI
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
