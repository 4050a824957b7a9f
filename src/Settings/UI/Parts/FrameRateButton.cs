/*
 * One selectable frame-rate option on the settings screen. On Start it registers with the scene's
 * FrameRateButtonManager and forwards its clicks there. The manager then calls OnSettingChanged on
 * every registered button. The button whose type matches the current setting shows the on sprite
 * and is disabled, while the others show the off sprite and are enabled.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Settings.UI.Parts
{
    public class FrameRateButton : MonoBehaviour
    {
        [SerializeField]
        private FrameRate type;
        [SerializeField]
        private ButtonEventTrigger buttonEventTrigger;
        [SerializeField]
        private Image targetImage;
        [SerializeField]
        private Sprite buttonOnSprite;
        [SerializeField]
        private Sprite buttonOffSprite;
        
        public void Start()
        {
            OneSceneSingletonMonoBehaviour<FrameRateButtonManager>.Instance.RegisterButton(this);
            buttonEventTrigger.onClick.AddListener(OnClick);
        }

        public void Destroy()
        {
            buttonEventTrigger.onClick.RemoveAllListeners();
        }

        private void OnClick()
        {
            OneSceneSingletonMonoBehaviour<FrameRateButtonManager>.Instance.SelectFrameRate(type);
        }

        public void OnSettingChanged(FrameRate frameRate)
        {
            // Disabling the matching button stops the value already in effect from being selected
            // again.
            var enabled = type == frameRate;
            if (enabled)
            {
                targetImage.sprite = buttonOnSprite;
                buttonEventTrigger.SetDisabledState();
            }
            else
            {
                targetImage.sprite = buttonOffSprite;
                buttonEventTrigger.SetEnabledState();
            }
        }
    }
}
