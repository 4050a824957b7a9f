/*
 * Island button that keeps a serialized OpenCloseAnimatorOwner reference and reports
 * SoundConst.MoveUISEPath as its only enabled-button sound, built into a new one-element array on
 * each read.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Island {
    public class HideSlidePanelButton
        : IslandButton {

        [SerializeField] private OpenCloseAnimatorOwner slidePanelSwitcher;

        protected override void OnClickByIslandButton() {
        }

        protected override ISoundPlayable[] EnabledButtonSEPaths {
            get {
                return new ISoundPlayable[] { SoundConst.MoveUISEPath };
            }
        }
    }
}
