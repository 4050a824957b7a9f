/*
 * Editing-UI button that forwards a click to the current island state's undo handler and is
 * enabled only while the ChangeHistory singleton reports that an undo is possible.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;

namespace Belretec.Island {

    public class UndoEditingButton
        : IslandButtonOnEditingUI {

        protected override void OnClickByIslandButton() {
            IslandSceneRoot.Instance.CurrentChild.ClickUndoEditingButton();
        }

        protected override bool IsEnabled() {
            return OneSceneSingletonMonoBehaviour<ChangeHistory>
                .Instance.CanUndo();
        }
    }
}
