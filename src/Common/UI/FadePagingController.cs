/*
 * Pages through a number of pages and cross-fades a CanvasGroup on each change. fadeAlpha runs
 * from -1 to 1: FadeToPage sets it to -1, Update adds fadeStep each frame, and the CanvasGroup
 * shows its absolute value. The content therefore fades out, ChangePageEvent fires as the value
 * crosses zero, and then it fades back in. Subclasses map a requested index to a page in Paging,
 * and InfiniteFadePagingController wraps around. Nothing fades until Init has run.
 */
using System;
using UnityEngine;

namespace Belretec.Common.UI
{
    /// <summary>
    /// 左右にページングとフェードを実装
    /// </summary>
    public abstract class FadePagingController : MonoBehaviour
    {
        protected int startingPage;

        /// <summary>
        /// ページ再構築イベント
        /// </summary>
        public event Action ReloadPageEvent;

        /// <summary>
        /// フェードイベント
        /// </summary>
        public event Action<int> FadeToPageEvent;

        /// <summary>
        /// ページング処理イベント
        /// </summary>
        public event Action<int> ChangePageEvent;

        /// <summary>
        /// ページ数
        /// </summary>
        protected int pageCount = 1;

        public int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; }
        }

        /// <summary>
        /// 現在のページ番号
        /// </summary>
        protected virtual int currentPage {get;set;}
        public int CurrentPage
        {
            get { return currentPage; }
        }

        /// <summary>
        /// フェード値（１〜０）
        /// </summary>
        public UnityEngine.CanvasGroup canvasGroup;

        /// <summary>
        /// 初期化済みか
        /// </summary>
        protected bool isInited = false;

        /// <summary>
        /// フェードの変化量
        /// </summary>
        protected float fadeStep = 0.1f;
        /// <summary>
        /// About -1 to 1 during a fade and 1 when idle; it starts at 0, so IsFading is true from
        /// the start, but Update waits for isInited.
        /// </summary>
        protected float fadeAlpha = 0.0f;

        protected float FadeAlpha
        {
            get
            {
                return fadeAlpha;
            }
            set
            {
                fadeAlpha = value;

                // Abs gives the out-and-in shape: -1 shows 1, -0.5 shows 0.5, 0 shows 0, and 0.5
                // shows 0.5 again.
                canvasGroup.alpha = Mathf.Clamp01(Mathf.Abs(value));
            }
        }

        /// <summary>
        /// フェード中か
        /// </summary>
        public bool IsFading
        {
            get
            {
                // Any value below 1 counts, including the 0 set by Init, so the first frames after
                // Init fade in from invisible without a second ChangePageEvent.
                return fadeAlpha < 1.0f;
            }
        }

        /// <summary>
        /// ページングメソッド（ページに応じた処理を実装して使う）
        /// </summary>
        public virtual int Paging(int page)
        {
            return page;
        }

        /// <summary>
        /// フェード処理を強制的に終了する
        /// </summary>
        public void StopFade()
        {
            FadeAlpha = 1.0f;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public virtual void Init(int pageCount)
        {
            if (isInited)
            {
                return;
            }
            
            ResetPage(pageCount);
            
            FadeAlpha = 0.0f;
            isInited = true;
        }

        protected virtual void Update()
        {
            if (isInited && IsFading) {
                // Fires only on the frame that crosses from negative to non-negative; with
                // fadeStep 0.1 that is about ten frames into the fade-out, and the fade-in takes
                // about ten more.
                if (fadeAlpha < 0.0f && (fadeAlpha + fadeStep) >= 0.0f) {
                    ChangePageEvent.SafeCall(currentPage);
                }
                
                FadeAlpha += fadeStep;
                
                if (!IsFading) {
                    fadeAlpha = 1.0f; // fadeAlphaの値を-1 <= fadeAlpha <= 1から0 <= fadeAlpha <= 1にする
                }
            }
        }

        /// <summary>
        /// ステップ数がないようのインデックス指定
        /// </summary>
        public virtual void SetPage(int pageIndex)
        {
            // Switches immediately without a fade and raises ChangePageEvent only when the mapped
            // page differs.
            int page = Paging(pageIndex);
            
            if (currentPage != page) {
                currentPage = page;
                ChangePageEvent.SafeCall(currentPage);
            }
        }

        /// <summary>
        /// ステップ数があるようのインデックス指定。
        /// （0, 3, 6となるような）
        /// </summary>
        public virtual void FadeToPage(int pageIndex)
        {
            int page = Paging(pageIndex);

            // If a fade is still running, ChangePageEvent is raised for the current page first, so
            // listeners get it even when the earlier fade has not reached its midpoint.
            if (IsFading) {
                ChangePageEvent.SafeCall(currentPage);
            }

            // When Paging maps to the page already shown, no fade starts; the base Paging returns
            // the index unchanged with no range check.
            if (currentPage != page) {
                currentPage = page;
                FadeAlpha = -1.0f;
                FadeToPageEvent.SafeCall(currentPage);
            }
        }

        public void ResetPage(int pageCount)
        {
            // ReloadPageEvent fires before currentPage is reset to 0, so reload listeners still
            // see the old page number.
            PageCount = pageCount;
            ReloadPageEvent.SafeCall();
            currentPage = 0;
            ChangePageEvent.SafeCall(currentPage);
        }

        public void NextPage()
        {
            // Steps by one through FadeToPage, so Paging decides whether the index wraps or goes
            // out of range.
            FadeToPage(currentPage + 1);
        }

        public void PreviousPage()
        {
            FadeToPage(currentPage - 1);
        }
    }

    /// <summary>
    /// ページング処理が無限に動く
    /// </summary>
    public class InfiniteFadePagingController : FadePagingController
    {
        /// <summary>
        /// Wraps any index into [0, PageCount). C# % keeps the sign of the dividend, so negative
        /// remainders are shifted up: with 3 pages, -1 gives 2 and 3 gives 0. With PageCount at 0
        /// or below, the result is 0.
        /// </summary>
        public override int Paging(int page)
        {
            int amari = 0;

            if (PageCount > 0) {
                amari = page % PageCount;

                return (amari >= 0) ? amari : amari + PageCount;
            }

            return 0;
        }
    }
}
