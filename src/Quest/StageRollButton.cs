/*
 * Wraps a button that toggles an open/close animator owner, opening it when closed and closing it
 * otherwise. Show, Hide and SetTabCount forward to the same switcher.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Quest
{
    public class StageRollButton : ButtonEventTrigger
    {
        private const string CountFieldName = "Count";

        [SerializeField] private OpenCloseAnimatorOwner stageRollSwitcher = null;

        protected override void Start()
        {
            base.Start();
            this.onClick.AddListener(this.OnTabClicked);
        }

        public void Hide( System.Action callback = null)
        {
            this.stageRollSwitcher.Hide(callback);
        }

        public void Show( System.Action callback = null)
        {
            this.stageRollSwitcher.Show(callback);
        }

        void OnTabClicked()
        {
            // IsCloseState decides the direction: a closed switcher opens, and any other state
            // closes it.
            if (stageRollSwitcher.IsCloseState()) {
                this.stageRollSwitcher.Show();
            } else {
                this.stageRollSwitcher.Hide();
            }
        }

        public void SetTabCount(int count)
        {
            // The count goes into the animator's integer parameter named by CountFieldName.
            this.stageRollSwitcher.Animator.SetInteger(CountFieldName, count);
        }
    }
}
