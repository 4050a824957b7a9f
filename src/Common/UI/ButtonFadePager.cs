/*
 * Wires optional previous and next buttons to the sibling FadePagingController and shows them only
 * when there are two or more pages. Start registers the click listeners, subscribes OnReloadPage
 * to ReloadPageEvent, and runs it once so visibility matches the current page count. After each
 * page turn, Click sends a pointer-click event to this GameObject, so components on it that
 * implement IPointerClickHandler treat button paging like a click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI
{
    /// <summary>
    /// 汎用ボタンページャー
    /// </summary>
    public class ButtonFadePager : FadePagingBehaviour
    {
        [Tooltip("Button to go to the previous page (optional)")]
        public GameObject prevButton;
        [Tooltip("Button to go to the next page (optional)")]
        public GameObject nextButton;

        protected virtual void Start()
        {
            if (nextButton) {
                nextButton.GetComponent<Button>().onClick.AddListener(() => {
                    NextPage();
                });
            }
            if (prevButton) {
                prevButton.GetComponent<Button>().onClick.AddListener(() => {
                    PreviousPage();
                });
            }

            Controller.ReloadPageEvent += OnReloadPage;
            OnReloadPage();
        }

        public void OnReloadPage()
        {
            if (nextButton) {
                // Both buttons follow the same rule; a page count of 0 or 1 hides them.
                nextButton.gameObject.SetActive(Controller.PageCount > 1);
            }
            if (prevButton) {
                prevButton.gameObject.SetActive(Controller.PageCount > 1);
            }
        }

        protected void NextPage()
        {
            Controller.NextPage();
            Click();
        }

        protected void PreviousPage()
        {
            Controller.PreviousPage();
            Click();
        }

        protected void Click()
        {
            ExecuteEvents.Execute(
                gameObject,
                new PointerEventData(EventSystem.current),
                ExecuteEvents.pointerClickHandler
            );
        }
    }
}
