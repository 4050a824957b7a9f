/*
 * Editing-UI button that sends clicks to the current island state's save handler and plays the
 * move and OK sounds when enabled; clicks made while disabled go to a separate handler.
 */
using Belretec.Common;
using Belretec.Common.Sounds;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Network.API.Models;
using UnityEngine.EventSystems;

namespace Belretec.Island {
    public class SaveEditingButton
        : IslandButtonOnEditingUI {

        protected override ISoundPlayable[] EnabledButtonSEPaths {
            get {
                return new ISoundPlayable[]{
                    SoundConst.MoveUISEPath,
                    SoundConst.OKSEPath,
                };
            }
        }

        protected override void OnClickByIslandButton() {
            IslandSceneRoot.Instance.CurrentChild.ClickSaveEditingButton();
        }

        protected override void OnPointerClickWhenDisabled(
            PointerEventData eventData
        ) {
            IslandSceneRoot.Instance.CurrentChild.ClickSaveEditingButtonDisabled();
        }

        /// <summary>
        /// Enabled only when CanSaveEditing returns an empty result, so any single entry in it is
        /// enough to block saving.
        /// </summary>
        protected override bool IsEnabled() {
            return OneSceneSingletonMonoBehaviour<ClientTileRepository>
                .Instance.CanSaveEditing().Empty();
        }
    }
}
