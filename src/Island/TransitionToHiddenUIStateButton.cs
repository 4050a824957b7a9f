/*
 * Button built directly on ButtonEventTrigger rather than IslandButton. It adds its own onClick
 * listener in Start, after base.Start, and that listener forwards the click to the current island
 * state's hide-UI handler; its sound list is empty.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Island {
    public class TransitionToHiddenUIStateButton
        : ButtonEventTrigger {

        protected override ISoundPlayable[] EnabledButtonSEPaths {
            get {
                return new ISoundPlayable[0];
            }
        }

        protected override void Start() {
            base.Start();

            onClick.AddListener(TransitionToHiddenUIState);
        }

        private void TransitionToHiddenUIState() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickTransitionToHiddenUIStateButton();
        }
    }
}
