/*
 * Shows and hides the summon screen's touch area, touch image and all-skip button; a tap on either
 * touch area skips through SummonEffectRoot. The two flags keep the requested visibility of the
 * touch image and skip button, so Show restores them after Hide, which turns everything off
 * without changing the flags.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.Effect
{
    public class SummonEffectUI : MonoBehaviour
    {
        [SerializeField] private TouchResponder touchResponder;
        [SerializeField] private TouchResponder touchImageResponder;
        [SerializeField] private ButtonEventTrigger allSkipResponder;
        
        /// <summary>
        /// The touch image starts hidden and the all-skip button visible until ShowTouch,
        /// HideTouch, ShowSkip or HideSkip change them.
        /// </summary>
        private bool touchImageOpened = false;
        private bool allSkipOpened = true;
        
        private void Start()
        {
            touchResponder.onPointerClick += OnClick;
            touchImageResponder.onPointerClick += OnTouchImage;
        }

        /// <summary>
        /// Removes the same handlers that Start added.
        /// </summary>
        private void OnDestroy()
        {
            touchResponder.onPointerClick -= OnClick;
            touchImageResponder.onPointerClick -= OnTouchImage;
        }

        private void OnClick()
        {
            SummonEffectRoot.Instance.Skip();
        }

        private void OnTouchImage()
        {
            SummonEffectRoot.Instance.Skip();
        }

        public void Show()
        {
            touchResponder.gameObject.SetActive(true);
            touchImageResponder.gameObject.SetActive(touchImageOpened);
            allSkipResponder.gameObject.SetActive(allSkipOpened);
        }

        public void Hide()
        {
            touchResponder.gameObject.SetActive(false);
            touchImageResponder.gameObject.SetActive(false);
            allSkipResponder.gameObject.SetActive(false);
        }

        public void ShowTouch()
        {
            touchImageOpened = true;
            touchImageResponder.gameObject.SetActive(touchImageOpened);
        }

        public void HideTouch()
        {
            touchImageOpened = false;
            touchImageResponder.gameObject.SetActive(touchImageOpened);
        }

        public void ShowSkip()
        {
            allSkipOpened= true;
            allSkipResponder.gameObject.SetActive(allSkipOpened);
        }

        public void HideSkip()
        {
            allSkipOpened = false;
            allSkipResponder.gameObject.SetActive(allSkipOpened);
        }
    }
}
