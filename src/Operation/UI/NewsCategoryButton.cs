/*
 * Category tab for the news list. In Start it registers itself with the NewsScrollView, and a
 * click asks the view to switch to this tab's category. When OnCategoryChanged is called with the
 * new category, the matching tab disables itself and shows the on sprite, and every other tab is
 * enabled with the off sprite, so the selected tab can't be pressed again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Belretec.Common.Enum;
using Belretec.Common;
using Belretec.Common.UI.Input;

namespace Belretec.Operation.UI
{
    public class NewsCategoryButton : MonoBehaviour, NewsCategorySelector
    {
        #region SerializeField

        [SerializeField]
        private NewsCategory newsCategory;

        [SerializeField]
        private ButtonEventTrigger buttonEventTrigger;

        [SerializeField]
        private NewsScrollView newsScrollView;

        [SerializeField]
        private Image targetImage;

        [SerializeField]
        private Sprite buttonOnSprite;

        [SerializeField]
        private Sprite buttonOffSprite;

        #endregion

        public void Start()
        {
            this.buttonEventTrigger.onClick.RemoveAllListeners();
            this.buttonEventTrigger.onClick.AddListener(this.OnClick);

            // Registering in Start lets the view call OnCategoryChanged on this tab when the
            // category changes.
            this.newsScrollView.RegisterNewsCategorySelector(this);
        }

        private void OnClick()
        {
            this.newsScrollView.SetCategory(this.newsCategory);
        }

        public void OnCategoryChanged(NewsCategory newCategory)
        {
            // A tab counts as pushed only when its own category is the new one.
            var isPushed = (newCategory == this.newsCategory);

            if (isPushed)
            {
                // Disabling the selected tab stops repeated clicks from setting the same category
                // again.
                this.buttonEventTrigger.SetDisabledState();
                this.targetImage.sprite = this.buttonOnSprite;
            }

            else
            {
                this.buttonEventTrigger.SetEnabledState();
                this.targetImage.sprite = this.buttonOffSprite;
            }
        }
    }
}
