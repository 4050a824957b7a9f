/*
 * Draws the shop's category tab bar and keeps one tab selected. Initialization decorates the
 * background plate, collects every CategoryButton under the button container, and gives each one
 * SelectButton as its click callback. It then selects the default category. Each selection records
 * the category, tells the handler, and broadcasts the category to all buttons so each can update
 * its own state.
 */
using Belretec.Common.Enum;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Shop.UI.Parts
{
    public class ShowcaseCategoryButtons : MonoBehaviour
    {
        /// <summary>
        /// Holds the category last passed to SelectButton, including the default set at
        /// initialization.
        /// </summary>
        public ShopShowCaseType CurrentType { get; private set; }

        [SerializeField] private RectTransform marblePlate;
        [SerializeField] private GameObject categoryButtons;
        private IShowcaseCategoryButtonClick handler;
        private CategoryButton[] buttons;

        public void InitCategoryButtons(ShopShowCaseType defaultCategory, IShowcaseCategoryButtonClick handler)
        {
            InitBackground();
            InitButtons(defaultCategory, handler);
        }

        private void InitBackground()
        {
            var plate = MarblePlateInstantiater.CreatePlate(marblePlate);
            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .HideDecoration(CornerDecoration.Corner.BottomLeft)
                .HideDecoration(CornerDecoration.Corner.BottomRight);
        }

        private void InitButtons(ShopShowCaseType defaultCategory, IShowcaseCategoryButtonClick handler)
        {
            this.handler = handler;
            // GetComponentsInChildren without arguments skips inactive objects, so hidden buttons
            // are neither initialized nor updated.
            buttons = categoryButtons.transform.GetComponentsInChildren<CategoryButton>();
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Init(SelectButton);
            }

            // The handler and the buttons must be assigned before this call, because SelectButton
            // uses both. The default selection notifies the handler at once.
            SelectButton(defaultCategory);
        }

        public void SelectButton(ShopShowCaseType category)
        {
            CurrentType = category;
            // The handler is notified before the buttons refresh their sprites and enabled states.
            handler.OnClickCategory(category);

            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];
                button.OnCategoryChanged(category);
            }
        }
    }
}
