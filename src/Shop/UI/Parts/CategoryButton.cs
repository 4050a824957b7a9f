/*
 * Shows one shop-category tab whose sprite switches between an off image and an on image. Init
 * loads both sprites for the serialized category and wires a click to report that category. Select
 * and OnCategoryChanged swap the sprite and disable the button while its category is the selected
 * one, so the active tab cannot be clicked again.
 */
using Belretec.Common.Enum;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    public class CategoryButton : MonoBehaviour
    {
        private const string spriteDir = "Textures/Shop/";

        /// <summary>
        /// Set on the component itself. It decides which sprites load and which value a click
        /// reports.
        /// </summary>
        public ShopShowCaseType category;

        [SerializeField] private Image buttonImage;
        [SerializeField] private ButtonEventTrigger button;

        private Sprite categoryImageOff = null;
        private Sprite categoryImageOn = null;

        public void Init(System.Action<ShopShowCaseType> onSelect)
        {
            SetCategoryImage(category);

            // Clearing old listeners keeps repeated Init calls from stacking click callbacks.
            button.onClick.RemoveAllListeners();
            // The lambda reads this.category at click time, not at Init time.
            button.onClick.AddListener(() => onSelect(this.category));

            buttonImage.sprite = categoryImageOff;
        }

        public void Select()
        {
            buttonImage.sprite = categoryImageOn;
            button.SetDisabledState();
        }

        private void SetCategoryImage(ShopShowCaseType category)
        {
            // For a category the switch does not list, filePath stays empty and both loads use
            // that empty base path.
            var filePath = string.Empty;
            switch (category)
            {
                // 他はサーバー的にありえないので、考慮しなくていいらしい
                case ShopShowCaseType.Recommend:
                    filePath = spriteDir + "ButtonRecommendation";
                    break;
                case ShopShowCaseType.Gem:
                    filePath = spriteDir + "ButtonGem";
                    break;
                case ShopShowCaseType.Boost:
                    filePath = spriteDir + "ButtonBoost";
                    break;
                case ShopShowCaseType.Gold:
                    filePath = spriteDir + "ButtonGold";
                    break;
                case ShopShowCaseType.Other:
                    filePath = spriteDir + "ButtonOther";
                    break;
            }

            // The on-sprite path appends "On" to the off path, for example
            // "Textures/Shop/ButtonGold" and "Textures/Shop/ButtonGoldOn".
            var filePathOn = filePath + "On";
            categoryImageOff = Resources.Load<Sprite>(filePath);
            categoryImageOn = Resources.Load<Sprite>(filePathOn);
        }

        public void OnCategoryChanged(ShopShowCaseType category)
        {
            // Each button compares the broadcast category with its own, so exactly the matching
            // buttons turn on and become disabled.
            var isSelected = category == this.category;
            buttonImage.sprite = isSelected ? categoryImageOn : categoryImageOff;
            if (isSelected)
            {
                button.SetDisabledState();
            }
            else
            {
                button.SetEnabledState();
            }
        }
    }
}
