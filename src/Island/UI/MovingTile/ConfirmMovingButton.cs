/*
 * Island button for the moving-tile controls that forwards a click to the current island state's
 * confirm-moving handler and plays SoundConst.OKSEPath as its enabled-button sound.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Island.UI.MovingTile {
    public class ConfirmMovingButton
        : IslandButton {

        protected override ISoundPlayable[] EnabledButtonSEPaths {
            get {
                return new ISoundPlayable[] { SoundConst.OKSEPath };
            }
        }

        protected override void OnClickByIslandButton() {
            IslandSceneRoot.Instance.CurrentChild
                .ClickConfirmMovingButton();
        }
    }
}
