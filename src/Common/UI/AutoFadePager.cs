/*
 * Advances the sibling FadePagingController to the next page once changeBannerTime seconds pass
 * without a page change. The timer accumulates in Update and restarts when the controller raises
 * FadeToPageEvent or when any of the drag or click handlers is called, so interaction postpones
 * the automatic turn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI
{
    /// <summary>
    /// 一定間隔で自動で移動可能な汎用フェードページャー。
    /// </summary>
    public class AutoFadePager : FadePagingBehaviour
    {
        /// <summary>
        /// Seconds between automatic page turns.
        /// </summary>
        public float changeBannerTime = 3.0f;
        private float nowChangeBannerTime;

        protected void Start()
        {
            Controller.FadeToPageEvent += ResetChangeTime;
        }

        protected virtual void Update()
        {
            // ページ数が1ページであれば、処理を飛ばす。
            if (Controller.PageCount <= 1) {
                return;
            }
            nowChangeBannerTime += Time.deltaTime;
            // The timer is reset here, and FadeToPageEvent resets it again when NextPage actually
            // changes the page.
            if (nowChangeBannerTime > changeBannerTime) {
                nowChangeBannerTime = 0.0f;
                Controller.NextPage();
            }
        }

        /// <summary>
        /// ページング後の処理
        /// </summary>
        private void ResetChangeTime(int page)
        {
            nowChangeBannerTime = 0.0f;
        }

        /// <summary>
        /// スワイプ開始時の処理
        /// </summary>
        public void OnBeginDrag(PointerEventData aEventData)
        {
            nowChangeBannerTime = 0.0f;
        }

        /// <summary>
        /// スワイプ終了時の処理
        /// </summary>
        public void OnEndDrag(PointerEventData aEventData)
        {
            nowChangeBannerTime = 0.0f;
        }

        /// <summary>
        /// スワイプ中の処理
        /// </summary>
        public void OnDrag(PointerEventData aEventData)
        {
            nowChangeBannerTime = 0.0f;
        }

        /// <summary>
        /// クリック時の処理
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            nowChangeBannerTime = 0.0f;
        }
    }
}
