/*
 * Sets up one scenario replay button from a plan. An enabled plan shows a placeholder sprite until
 * its image loads, and gets a click handler that hands the plan callbacks to toggle the UI
 * builder's block cover. A disabled plan shows the unknown sprite and cannot be clicked.
 */
namespace Belretec.Quest.ScenarioReplay
{
    using Belretec.Common;
    using Belretec.Common.UI.Input;
    using UnityEngine;
    using UnityEngine.UI;

    public class ScenarioReplayButton : MonoBehaviour
    {
        [SerializeField]
        private Image buttonImage;
        [SerializeField]
        private ButtonEventTrigger buttonEventTrigger;
        [SerializeField]
        private Sprite emptyButtonSprite;
        [SerializeField]
        private Sprite unknownButtonSprite;

        public void Init(IScenarioReplayButtonPlan buttonPlan, ScenarioReplayUIBuilder uiBuilder)
        {
            if (buttonPlan.Enabled)
            {
                this.buttonImage.sprite = this.emptyButtonSprite;
                this.buttonEventTrigger.interactable = true;
                // The coroutine runs on this MonoBehaviour, and its callback replaces the
                // placeholder once the plan supplies a sprite.
                base.StartCoroutine(buttonPlan.LoadButtonImage(sprite => this.buttonImage.sprite = sprite));
                this.buttonEventTrigger.onClick.AddListener(delegate {
                    // OnClick gets one callback that enables BlockCover and one that disables it.
                    // When each is called is up to the plan.
                    buttonPlan.OnClick(() => uiBuilder.BlockCover.enabled = true, () => uiBuilder.BlockCover.enabled = false);
                });
            }
            else
            {
                this.buttonImage.sprite = this.unknownButtonSprite;
                this.buttonEventTrigger.interactable = false;
                // Clears any handler left by an earlier Init with an enabled plan.
                this.buttonEventTrigger.onClick.RemoveAllListeners();
            }
        }
    }
}
