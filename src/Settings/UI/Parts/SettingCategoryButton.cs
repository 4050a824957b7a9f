/*
 * One tab of the settings screen, tied to a SettingCategory. It registers itself with the scene's
 * SettingCategoryManager on Start, and Select asks the manager to switch category. The manager
 * then calls OnCategoryChanged on every tab. The tab for the selected category shows its on
 * sprite, has its button disabled and reveals its target CanvasGroup, while every other tab does
 * the opposite.
 */
using UnityEngine;
using Belretec.Common.UI.Input;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belretec.Settings.UI.Parts
{
    public class SettingCategoryButton : MonoBehaviour, ISettingCategoryButton
    {
        [SerializeField]
        ButtonEventTrigger buttonEventTrigger;
        [SerializeField]
        private SettingCategory category;

        [SerializeField]
        private CanvasGroup targetCanvasGroup;
        [SerializeField]
        private Image targetImage;
        [SerializeField]
        private Sprite buttonOnSprite;
        [SerializeField]
        private Sprite buttonOffSprite;

        public void Start()
        {
            Common.OneSceneSingletonMonoBehaviour<SettingCategoryManager>.Instance.RegisterCategoryButton(this);
        }

        public void Select()
        {
            Common.OneSceneSingletonMonoBehaviour<SettingCategoryManager>.Instance.SelectCategory(category);
        }

        public void OnCategoryChanged(SettingCategory selectedCategory)
        {
            var enabled = selectedCategory == category;
            Debug.Log("OnCategoryChanged " + category + " " + enabled);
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

            // Alpha, interactable and blocksRaycasts change together, so a hidden category panel
            // is both invisible and unable to take taps.
            targetCanvasGroup.alpha = enabled ? 1f : 0f;
            targetCanvasGroup.interactable = enabled;
            targetCanvasGroup.blocksRaycasts = enabled;
            
        }
    }
}
