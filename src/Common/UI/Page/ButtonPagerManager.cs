/*
 * Adds a page label and next/previous buttons to PageManager. The label refreshes on each page
 * change, and the buttons refresh whenever the page or the page count changes.
 */
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.Page
{
    public class ButtonPagerManager<Builder> : PageManager<Builder> where Builder : MonoBehaviour, IPageBuilder
    {
        [SerializeField]
        private Text pageNoText;
        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private Button prevButton;

        protected override void Awake()
        {
            base.Awake();
            if(nextButton != null)
            {
                nextButton.onClick.AddListener(NextPage);
            }
            if(prevButton != null)
            {
                prevButton.onClick.AddListener(PrevPage);
            }
        }

        protected virtual void UpdatePageText()
        {
            // Pages are zero-based internally, so page 0 of 5 reads 1 / 5.
            pageNoText.text = (CurrentPage + 1).ToString() + " / " +  PageCount;
        }

        protected override void OnPageChange()
        {
            UpdatePageText();
        }

        protected override void OnPageStateChange()
        {
            // Disabling the Button component, rather than hiding it, stops that button from
            // responding at either end of the range.
            nextButton.enabled = HasNext();
            prevButton.enabled = HasPrev();
        }
    }
}
