/*
 * Island button for the moving-tile controls that forwards a click to the current island state's
 * cancel-moving handler and returns an empty sound list.
 */
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Island.UI.MovingTile {
    public class CancelMovingButton
        : IslandButton {

        protected override void OnClickByIslandButton() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickCancelMovingButton();
        }

        protected override ISoundPlayable[] EnabledButtonSEPaths {
            get {
                return new ISoundPlayable[0];
            }
        }
    }
}
