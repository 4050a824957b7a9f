/*
 * Island button that forwards a click to the current island state's handler for entering the
 * editing state and returns an empty enabled-button sound list.
 */
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Island {
    public class TransitionToEditingStateButton
        : IslandButton {

        protected override void OnClickByIslandButton() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickTransitionToEditingStateButton();
        }

        protected override ISoundPlayable[] EnabledButtonSEPaths {
            get {
                return new ISoundPlayable[0];
            }
        }
    }
}
