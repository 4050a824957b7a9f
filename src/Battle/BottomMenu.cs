/*
 * Handles the battle's bottom menu: switching the menu animation, resigning, and pausing. Pause
 * alternates between pausing and resuming on each call. While paused the menu sits last on the top
 * canvas, and on resume it goes back first on the over-effect canvas.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Battle
{
    public class BottomMenu : MonoBehaviour
    {
        public BattleGUI battleGUI;
        public Singletons Singletons { get { return battleGUI.Singletons; } }
        public AnimatorHelper animator;
        public ButtonEventTrigger infoButton;
        public ButtonEventTrigger resignButton;
        public ButtonEventTrigger pauseButton;
        private bool paused;

        public void Menu()
        {
            animator.animator.SetTrigger("Switch");
        }

        public void Info()
        {
        }

        public void Resign()
        {
            Singletons.controller.ResignSelf();
        }

        /// <summary>
        /// paused starts false, so the first call pauses. Passing true to SetParent keeps the
        /// menu's world position while it changes canvas. Being the last sibling draws it in front
        /// of its siblings, while being the first draws it behind them.
        /// </summary>
        public void Pause()
        {
            if (paused)
            {
                paused = false;
                transform.SetParent(battleGUI.overEffectCanvas.transform, true);
                transform.SetAsFirstSibling();
                Singletons.controller.PauseEnd();
            }
            else
            {
                paused = true;
                transform.SetParent(battleGUI.topCanvas.transform, true);
                transform.SetAsLastSibling();
                Singletons.controller.PauseStart();
            }
        }
    }
}
