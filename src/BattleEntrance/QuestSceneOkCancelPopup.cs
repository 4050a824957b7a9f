/*
 * OK/cancel dialog for the battle entrance screens, stacked in camera mode. OpenDialog builds and
 * shows it at once. SafeOpenDialog defers the same call to the end of the frame through
 * CoroutineRunner.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using UnityEngine.SceneManagement;

namespace Belretec.BattleEntrance
{
    public class QuestSceneOkCancelPopUp :
        OkCancelPopup
    {
        public static void SafeOpenDialog(string message, Scene scene, System.Action onOK = null, System.Action cancel = null)
        {
            (CoroutineRunner.Instance)
                .SafeDoAfterEndOfFrame(() =>
                {
                    OpenDialog(message, scene, onOK, cancel);
                });
        }

        public static void OpenDialog(string message, Scene scene, System.Action ok = null, System.Action cancel = null)
        {
            var popUp = ShowModalScreen<QuestSceneOkCancelPopUp>("BattleEntrance", scene);

            // If the modal screen could not be created, no message or callbacks are set and
            // nothing is shown.
            if (popUp == null)
            {
                return;
            }

            popUp.MessageDialog(message, ok: ok, cancel: cancel);
            // The font size is applied after the message is set, before the dialog is shown.
            popUp.SetFontSize(38);

            popUp.Show();
        }

        public override CanvasStackMode Mode
        {
            get { return CanvasStackMode.CameraMode; }
        }
    }
}
