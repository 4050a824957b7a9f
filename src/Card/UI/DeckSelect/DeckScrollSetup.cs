/*
 * Pages an infinite scroll over a fixed ring of five decks. Page indices from the paging
 * controller may be negative or past five; they are wrapped into 0..4 and mapped to deck ids 1..5.
 * Init sets the paging controller up from DefaultPage, so DefaultPage must be assigned first. It
 * then runs the base setup and rebuilds itemList from the scroll objects that carry a TItem
 * component, and only then invokes the callback.
 */
using Belretec.Common.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Card.UI.DeckSelect {
    public class DeckScrollSetup<TItem> : BasicInfiniteScrollSetup<TItem> where TItem : IDeckScrollItem {
        [SerializeField] private ScrollPagingController pagingController;

        public event Action<int> OnChangePageEvent;
        private int PageCount {
            get { return 5; }
        }

        public int DefaultPage {
            get;
            set;
        }

        public TItem CurrentItem {
            get {
                var index = GetIndex(this.pagingController.CurrentPage);
                return this.itemList[index];
            }
        }

        public List<TItem> AllItem {
            get { return itemList; }
        }

        public override void OnUpdateItem(int itemCount, GameObject obj) {
            var item = obj.GetComponent<TItem>();
            item.SetDeck(CorrectToDeckId(itemCount));
        }

        public override void Init(Action callback) {
            this.pagingController.startingPage = DefaultPage;
            this.pagingController.Init(PageCount);
            this.pagingController.ChangePageEvent += OnChangePage;

            // The base receives no callback because the caller's callback must wait until itemList
            // is rebuilt below.
            base.Init(null);

            // Clearing first keeps a repeated Init from listing the same items twice.
            itemList.Clear();
            foreach (var item in this.infiniteScroll.Items) {
                var component = item.GetComponent<TItem>();
                if (component != null) {
                    itemList.Add(component);
                }
            }

            callback.SafeCall();
        }

        private void OnChangePage(int index) {
            this.OnChangePageEvent.SafeCall(CorrectIndex(index));
        }

        /// <summary>
        /// C# % keeps the sign of its left operand, so negative indices need the second branch. For
        /// example, 7 gives 2, -1 gives 4 + 0 = 4, and -2 gives 4 + (-1) = 3.
        /// </summary>
        public int CorrectIndex(int index) {
            return index >= 0
                ? index % PageCount
                : (PageCount - 1) + ((index + 1) % PageCount);
        }

        public long CorrectToDeckId(int index) {
            var innerIndex = CorrectIndex(index);
            // Wrapped index 0 is deck 1, so page -1 wraps to 4 and becomes deck 5.
            return innerIndex + 1;
        }

        public int CorrectToIndex(long deckId) {
            // The plain inverse, without wrapping: deck id 3 gives index 2.
            return (int)deckId - 1;
        }
    }
}
