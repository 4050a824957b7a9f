/*
 * Builds the content of the pin code battle popup and handles its three buttons. On Start it
 * creates a titled window with a bottom bar and a paper backdrop. It then shows the canvas and,
 * once it is shown, opens the pin code battle beginner help if needed. Create and join each open
 * the matchmaking waiting screen with their own argument type, and cancel hides the canvas.
 */
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.MatchMaking;
using Belretec.Tutorial.UI;
using UnityEngine;

namespace Belretec.BattleEntrance
{
    public class PinCodeBattlePopUpRoot : MonoBehaviour
    {
        [SerializeField]
        private Belretec.BattleEntrance.PinCodeBattlePopUpUI uiCanvas;

        [SerializeField]
        private RectTransform windowParent;

        [SerializeField]
        private RectTransform paperTransform;

        private void Start()
        {
            this.Init();
        }

        private void Init()
        {
            var window = WindowInstantiater.CreateWindow(this.windowParent, "対戦コード");
            window.ShowBottomBar(true);

            var paper = PaperWindowInstantiater.CreateWindow(this.paperTransform);
            // Moving the paper to the first sibling draws it behind the later siblings under the
            // same parent.
            paper.SetAsFirstSibling();

            uiCanvas.Show(() => {
                BeginnerHelpPopup.OpenCanvasIfNeed(HelpUIName.PinCodeBattle, this.gameObject.scene);
            });
        }

        public void OnPushCreateRoom()
        {
            Debug.Log("on push create room");
            var args = new MatchMakingArgumentCreateRoom();
            MatchMakeWaitingScreen.OpenMatchMakeWaitingScreen(args);
        }

        public void OnPushJoinRoom()
        {
            Debug.Log("on push join room");
            var args = new MatchMakingArgumentJoinRoom();
            MatchMakeWaitingScreen.OpenMatchMakeWaitingScreen(args);
        }

        public void OnPushCancel()
        {
            Debug.Log("on push cancel room");
            this.uiCanvas.Hide(null);
        }
    }
}
