/*
 * Tutorial talk window whose opened, hidden and closed states are sent to its animator as the
 * integer State. OpenCanvas opens it from the Tutorial canvas folder and syncs the animator to the
 * Closed start state. Show, Hide and Close only change that value and push it to the animator.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Battle.Tutorial
{
    public class BattleTutorialTalkUI : UICanvasBehaviour
    {
        private const string Dir = "Tutorial";
        
        /// <summary>
        /// The numeric values are what the animator receives through SetInteger.
        /// </summary>
        private enum WindowState
        {
            Opened = 0,
            Hidden = 1,
            Closed = 2
        }
        
        [SerializeField] private Animator animator;

        /// <summary>
        /// True for both Hidden and Closed.
        /// </summary>
        public bool IsHidden { get => currentState != WindowState.Opened; }

        private WindowState currentState = WindowState.Closed;

        public override CanvasStackMode Mode => CanvasStackMode.CameraModePopup;

        public static BattleTutorialTalkUI OpenCanvas(Scene scene)
        {
            var res = CanvasStack.GetInstance(scene).OpenCanvasByDirName<BattleTutorialTalkUI>(Dir);
            res.Init();
            return res;
        }

        public void Init()
        {
            UpdateAnimatorState();
        }

        public void Show()
        {
            currentState = WindowState.Opened;
            UpdateAnimatorState();
        }

        public void Hide()
        {
            currentState = WindowState.Hidden;
            UpdateAnimatorState();
        }

        public void Close()
        {
            // Only logs a warning; the window is still set to Closed.
            if (currentState != WindowState.Opened) {
                Debug.LogWarning("window is already hidden");
            }

            currentState            = WindowState.Closed;
            UpdateAnimatorState();
        }

        private void UpdateAnimatorState()
        {
            animator.SetInteger("State", (int) currentState);
        }
        
        public override bool OnSystemBack()
        {
            return false;
        }
    }
}
