/*
 * Base class for the deck windows, with one instance per window type through
 * SingletonMonoBehaviour. Init stores the scroll setup and shortens the side pillars. It then
 * picks the starting deck index from the UI argument, or else from last-used storage, sets it as
 * the default page, initializes the scroll and announces that deck. Every deck change stores the
 * index, saves its deck id as the last used battle deck and raises OnDeckChangeEvent. Edit and
 * close only raise events. The index and deck id conversions go through the scroll setup, so they
 * need Init first.
 */
using Belretec.Common.UI;
using System;
using Belretec.Common.UI.SavingScroll;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Card.UI.DeckEditor;
using Belretec.Home;
using Belretec.Common.Storage.Local;
using Belretec.Common.Storage;
using Belretec.Common;
using Elrezo;

namespace Belretec.Card.UI.DeckSelect {
    public abstract class DeckWindow<TSingleton, TScrollSetup, TItem> : SingletonMonoBehaviour<TSingleton>, IAutoCreate where TSingleton : DeckWindow<TSingleton, TScrollSetup, TItem> where TScrollSetup : DeckScrollSetup<TItem>
                                                                                                                             where TItem : IDeckScrollItem {
        /// <summary>
        /// Null until Init stores it; CurrentItem, AllItem and the id conversions all read it.
        /// </summary>
        private DeckScrollSetup<TItem> deckScrollSetup;

        [HideInInspector]
        public event Action<int> OnDeckChangeEvent;
        [HideInInspector]
        public event Action OnClickDeckEditEvent;
        [HideInInspector]
        public event Action OnClickCloseEvent;

        public TItem CurrentItem {
            get {
                return this.deckScrollSetup.CurrentItem;
            }
        }

        public List<TItem> AllItem {
            get {
                return this.deckScrollSetup.AllItem;
            }
        }

        /// <summary>
        /// Wraps the stored index, so even an unwrapped page index from Init maps to a deck id in
        /// 1..5.
        /// </summary>
        public long SelectingDeckId {
            get {
                return this.deckScrollSetup.CorrectToDeckId(selectingDeckIndex);
            }
        }

        private int selectingDeckIndex;

        [SerializeField] private RectTransform pillarTransform;
        [SerializeField] private CardScrollTopBar scrollBarTop;


        public virtual void Init(DeckScrollSetup<TItem> deckSelectScrollSetup) {
            this.deckScrollSetup = deckSelectScrollSetup;

            // The pillars are created even when no scroll setup is given.
            CreateShortPillar(pillarTransform, scrollBarTop);

            if (deckSelectScrollSetup != null) {
                // LoadSelectingDeckIndex reads deckScrollSetup, which is why the field is assigned
                // above before this call.
                this.selectingDeckIndex = LoadSelectingDeckIndex();
                // DefaultPage must be set before the setup's Init, which copies it into the paging
                // controller's starting page.
                deckSelectScrollSetup.DefaultPage = this.selectingDeckIndex;
                deckSelectScrollSetup.OnChangePageEvent += OnDeckChange;
                deckSelectScrollSetup.Init(null);
                // Called directly so the starting deck is saved and announced without waiting for
                // a page change.
                OnDeckChange(this.selectingDeckIndex);
            }

        }

        public void SetWindowSize(Vector2 size) {
            var thisRectTransform = this.transform as RectTransform;
            thisRectTransform.sizeDelta = size;
        }

        public Vector2 GetWindowSize() {
            var thisRectTransform = this.transform as RectTransform;
            return thisRectTransform.sizeDelta;
        }

        public void SetScrollViewPosition(Vector2 point) {
            if (deckScrollSetup != null) {
                var scrollViewRectTransform = deckScrollSetup.transform as RectTransform;
                scrollViewRectTransform.anchoredPosition = point;
            }
        }

        private static void CreateShortPillar(RectTransform rootTransform, CardScrollTopBar topBar) {
            var leftPillar = CommonUIInstantiater.LeftCardListPillar(rootTransform);
            AdjustPillar(leftPillar, topBar, RectTransform.Edge.Left);

            var rightPillar = CommonUIInstantiater.RightCardListPillar(rootTransform);
            AdjustPillar(rightPillar, topBar, RectTransform.Edge.Right);
        }

        private static void AdjustPillar(RectTransform pillar, CardScrollTopBar topBar, RectTransform.Edge edgePosition) {
            // The pivot is placed at the bottom, on the left or right edge, so shrinking the
            // height below keeps the pillar's bottom and its outer side where they were.
            var pivot = new Vector2(0.5f, 0.0f);
            if (edgePosition == RectTransform.Edge.Left) {
                pivot.x = 0.0f;
            } else if (edgePosition == RectTransform.Edge.Right) {
                pivot.x = 1.0f;
            }
            pillar.pivot = pivot;

            var topBarRt = topBar.topBar;
            var pillarSize = pillar.sizeDelta;
            // Shortens the pillar by the top bar's height; for example, 800 tall with a 100 tall
            // bar gives 700.
            pillarSize.y -= topBarRt.rect.height;
            pillar.sizeDelta = pillarSize;
        }

        public int DeckIdToIndex(long deckId) {
            return deckScrollSetup.CorrectToIndex(deckId);
        }

        public long IndexToDeckId(int index) {
            return deckScrollSetup.CorrectToDeckId(index);
        }

        /// <summary>
        /// Index comes wrapped to 0..4 from page changes, or as loaded when called from Init.
        /// </summary>
        public void OnDeckChange(int index) {
            this.selectingDeckIndex = index;
            // Each change is saved at once, so reopening the window starts on the last deck shown.
            SaveSelectingDeckIndex(index);
            this.OnDeckChangeEvent.SafeCall(index);
        }

        public void OpenDeckEditor() {
            this.OnClickDeckEditEvent.SafeCall();
        }



        public void OnClose() {
            this.OnClickCloseEvent.SafeCall();
        }

        #region 編成ボタン経由以外での表示対応

        /// <summary>
        /// 表示するデッキのインデックスを取得する
        /// </summary>
        public virtual int LoadSelectingDeckIndex() {
            var argumentOpt = PlaneParentUIRoot.GetInstance(this.gameObject.scene).GetUIArgument<DeckEditorUIArgument>();
            if (argumentOpt.IsDefined) {
                // A UI argument takes priority over storage; its initial deck id 3 becomes index
                // 2.
                return this.deckScrollSetup.CorrectToIndex(argumentOpt.Get().InitialSelfDeckId);
            }
            // Reads the last used battle deck, creating the storage entry when none exists yet.
            var lastUseDeck = LastUseDeckStorage.Instance.GetOrAddDataById(LastUseDeckData.Battle);
            var lastUseDeckIndex = DeckIdToIndex(lastUseDeck.lastUseDeckId);
            return lastUseDeckIndex;
        }

        /// <summary>
        /// 最後に表示したデッキのインデックスを保存する
        /// </summary>
        public virtual void SaveSelectingDeckIndex(int index) {
            // The index is wrapped before saving, so index 4 and index -1 both save deck 5.
            var lastUseDeck = new LastUseDeckData(LastUseDeckData.Battle, IndexToDeckId(index));
            LastUseDeckStorage.Instance.Save(lastUseDeck);
        }

        #endregion
    }
}
