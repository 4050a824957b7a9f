/*
 * Runs the normal deck editor over several decks, each with its own bench in a deck edit window.
 * InstantiateUI builds the child UI and deck window, wires the Clear, Auto and OK buttons, and
 * binds the selection manager to the selected deck's bench. When the user pages to another deck,
 * the outgoing deck is saved if it changed and the manager is rebound to the new one. The Auto
 * button fills empty bench slots by sorting owned cards with a comparator chosen by each slot's
 * default formation position.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Card.UI.DeckSelect;
    using Belretec.Common.Cache;
    using Belretec.Common.Storage;
    using Belretec.Common.Storage.Local;
    using Belretec.Common.UI;
    using Belretec.Common.UI.Input;
    using Belretec.Common.UI.SceneTransition;
    using Belretec.Network.API.Models;
    using Belretec.Network.API.Models.Responses;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Elrezo;
    using Elrezo.Concurrent;
    using UnityEngine;
    using UnityEngine.Events;

    public class DeckEditorNormalRoot : DeckEditorRoot
    {
        [SerializeField]
        private DeckEditWindow deckEditWindow;
        [SerializeField]
        private ButtonEventTrigger clearButton;
        [SerializeField]
        private ButtonEventTrigger autoButton;
        [SerializeField]
        private ButtonEventTrigger okButton;
        /// <summary>
        /// One comparator per formation row, picked by FormationPositionData.y in AutoDeck; each
        /// list maps a weapon id (the index) to its priority, and a higher value sorts first.
        /// </summary>
        private List<OwnedCardsComparator> ownedCardsComparator = new List<OwnedCardsComparator>
        {
            new OwnedCardsComparator(new List<int> { 0, 1, 2, 3 }),
            new OwnedCardsComparator(new List<int> { 0, 1, 2, 2 }),
            new OwnedCardsComparator(new List<int> { 0, 2, 3, 1 }),
            new OwnedCardsComparator(new List<int> { 0, 3, 2, 1 })
        };

        public override bool IsFavoriteMode =>
            false;

        public override UIUsingSortAndFilter UIId =>
            UIUsingSortAndFilter.DeckEditor;

        protected override void InstantiateUI()
        {
            base.CurrentChild.InstantiateUIByState();
            this.InstantiateDeckSelectWindow();
            // Each button's listeners are cleared before re-adding so that repeated instantiation
            // does not fire handlers twice.
            this.clearButton.onClick.RemoveAllListeners();
            this.clearButton.onClick.AddListener(new UnityAction(this.OnClickClear));
            // Clear availability depends on the deck bound by InstantiateDeckSelectWindow just
            // above.
            this.UpdateClearButton();
            this.autoButton.onClick.RemoveAllListeners();
            this.autoButton.onClick.AddListener(new UnityAction(this.OnClickAuto));
            this.okButton.onClick.RemoveAllListeners();
            this.okButton.onClick.AddListener(new UnityAction(this.OnClickOK));
            base.selectionManager.SetBench(this.deckEditWindow.CurrentItem.BenchView.collector);
            base.selectionManager.SetDeck(this.deckEditWindow.SelectingDeckId);
        }

        private void InstantiateDeckSelectWindow()
        {
            this.deckEditWindow.Init();
            // Binds the selection manager to the window's currently selected deck before the
            // per-item wiring.
            this.SetNextDeck(this.deckEditWindow.DeckIdToIndex(this.deckEditWindow.SelectingDeckId));
            foreach (DeckEditScrollItem item in this.deckEditWindow.AllItem)
            {
                // Every deck page's bench view shares the root's selection manager, not just the
                // visible one.
                item.BenchView.SetSelectManager(base.selectionManager);
                // Renaming saves at once with an empty result callback, so the editor does not
                // wait on the outcome.
                item.InitNameChange((id, name) => this.SaveDeckName(id, name, result => {
                }));
            }
            this.deckEditWindow.OnDeckChangeEvent += new Action<int>(this.OnDeckChange);
        }

        protected override void OnOpenBench()
        {
            // Writes the bench ids into the deck cache under the current deck id and marks it
            // dirty, so OnDeckChange and SaveDeck will send it.
            if (base.selectionManager.IsDeckChanged())
            {
                BaseCache<DecksCache, AllDecksResponseInfo>.Instance.SetOwnedCardIdList(base.selectionManager.GetBenchCardIdList(), base.selectionManager.CurrentDeckId);
                BaseCache<DecksCache, AllDecksResponseInfo>.Instance.IsDirty = true;
            }
        }

        public void OnDeckChange(int nextIndex)
        {
            // The save reads CurrentDeckId and the bench list before SetNextDeck switches them, so
            // the outgoing deck is what gets saved. The result is not awaited; switching happens
            // immediately.
            if (base.selectionManager.IsDeckChanged() || BaseCache<DecksCache, AllDecksResponseInfo>.Instance.IsDirty)
            {
                this.SaveDeck(base.selectionManager.CurrentDeckId, base.selectionManager.GetBenchCardIdList(), result => {
                });
            }
            this.SetNextDeck(nextIndex);
            this.UpdateClearButton();
        }

        public void UpdateClearButton()
        {
            // Clearing is disabled only while the current deck id is 1.
            if (base.selectionManager.CurrentDeckId == 1L)
            {
                this.clearButton.SetDisabledState();
            }
            else
            {
                this.clearButton.SetEnabledState();
            }
        }

        private void SetNextDeck(int nextIndex)
        {
            long deckId = this.deckEditWindow.IndexToDeckId(nextIndex);
            // The bench collector of the target page is bound before its deck id, the same order
            // InstantiateUI uses.
            base.selectionManager.SetBench(this.deckEditWindow.AllItem[nextIndex].BenchView.collector);
            base.selectionManager.SetDeck(deckId);
        }

        public void OnClickClear()
        {
            long currentDeckId = base.selectionManager.CurrentDeckId;
            Option<DeckInfo> option = BaseCache<DecksCache, AllDecksResponseInfo>.Instance.SafeGetById(currentDeckId);
            // An empty name is used when the deck is not in the cache.
            string deckName = option.Map<string>(deck => deck.name).GetOrElse(string.Empty);
            OkCancelPopup.OpenDialog("{0}を解散します。\nよろしいでしょうか？".Fmt(new object[] { deckName }), base.gameObject.scene, delegate {
                base.selectionManager.ClearBench();
            }, delegate {
            });
        }

        public void OnClickAuto()
        {
            // Empty slots are the null entries; for example a five-slot bench with two nulls gives
            // 2 and fills just those two slots without a prompt.
            int emptyCount = base.selectionManager.GetNullableBenchCardIdList().FindAll(id => !id.HasValue).Count;
            if (emptyCount > 0)
            {
                this.AutoDeck();
            }
            else
            {
                // A full bench has no gaps to fill, so the user must confirm clearing it first;
                // AutoDeck then fills every slot.
                OkCancelPopup.OpenDialog("デッキを解散して自動編成します。\nよろしいでしょうか？", base.gameObject.scene, delegate {
                    base.selectionManager.ClearBenchWithoutUpdate();
                    this.AutoDeck();
                }, delegate {
                });
            }
        }

        public void OnClickOK()
        {
            base.CurrentChild.ClickBackButton();
        }

        private void AutoDeck()
        {
            // Default positions are keyed by slot index, so each empty slot i reads
            // defaultPositions[i].
            Dictionary<int, FormationPositionData> defaultPositions = BaseStorage<FormationPositionStorage, FormationPositionData>.Instance.GetDefaultPositions(1L);
            List<long?> nullableBenchCardIdList = base.selectionManager.GetNullableBenchCardIdList();
            for (int i = 0; i < nullableBenchCardIdList.Count; i++)
            {
                long? nullable = nullableBenchCardIdList[i];
                if (!nullable.HasValue)
                {
                    FormationPositionData data = defaultPositions[i];
                    Option<List<OwnedCardInfo>> option = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.SafeGetAll();
                    // With no owned cards cached the slot is left empty.
                    if (!option.IsEmpty)
                    {
                        OwnedCardsComparator comparator = this.ownedCardsComparator[data.y];
                        // The bench is fetched again for each slot, so the comparator and the
                        // Contains check work on the bench as it is at that point.
                        List<long?> currentDeck = base.selectionManager.GetNullableBenchCardIdList();
                        comparator.SetCurrentDeck(currentDeck);
                        List<OwnedCardInfo> list2 = option.Get();
                        list2.Sort(comparator);
                        // After sorting, the first card is the best card not already in the deck;
                        // if every owned card is already in the deck, the first is a deck card and
                        // the slot stays empty.
                        OwnedCardInfo info = list2.First<OwnedCardInfo>();
                        if (!currentDeck.Contains(new long?(info.id)))
                        {
                            base.selectionManager.SetToBench(i, info.id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders owned cards for auto-fill: cards not in the current deck come first, then by
        /// weapon priority, then rarity rank, then attack, each with higher values first.
        /// SetCurrentDeck must be called before sorting.
        /// </summary>
        private class OwnedCardsComparator : IComparer<OwnedCardInfo>
        {
            private List<long?> currentDeck;
            private List<int> weaponPriority;

            public OwnedCardsComparator(List<int> weaponPriority)
            {
                this.weaponPriority = weaponPriority;
            }

            /// <summary>
            /// When both cards are already in the deck, this returns 0, so they count as equal
            /// and both sort after every free card.
            /// </summary>
            public int Compare(OwnedCardInfo a, OwnedCardInfo b)
            {
                if (this.currentDeck.Contains(a.id))
                {
                    return this.currentDeck.Contains(b.id) ? 0 : 1;
                }
                if (this.currentDeck.Contains(b.id))
                {
                    return -1;
                }
                int num = this.CompareWeapon(a, b);
                if (num != 0)
                {
                    return num;
                }
                int num2 = this.CompareRarity(a, b);
                if (num2 != 0)
                {
                    return num2;
                }
                return this.CompareAttack(a, b);
            }

            /// <summary>
            /// Higher attack sorts first: attacks 300 and 500 give 500 - 300 = 200 &gt; 0, so the
            /// 500 card leads.
            /// </summary>
            public int CompareAttack(OwnedCardInfo a, OwnedCardInfo b) => 
                b.Attack - a.Attack;

            public int CompareRarity(OwnedCardInfo a, OwnedCardInfo b)
            {
                // A card without rarity data gets rank 0 and sorts after ranked cards.
                long rank = a.RarityData.FlatMap<long>(rarity => RarityData.GetRank(a.rarityPoint)).GetOrElse(0L);
                long num2 = b.RarityData.FlatMap<long>(rarity => RarityData.GetRank(b.rarityPoint)).GetOrElse(0L);
                return (int) (num2 - rank);
            }

            public int CompareWeapon(OwnedCardInfo a, OwnedCardInfo b)
            {
                long weaponId = a.CardData.Map<long>(card => card.weaponId).GetOrElse(0L);
                long num2 = b.CardData.Map<long>(card => card.weaponId).GetOrElse(0L);
                // Weapon ids index the four-entry priority list, so they must be 0 to 3. With
                // priorities {0, 2, 3, 1}, a weapon 2 card against a weapon 1 card gives 2 - 3 =
                // -1, so the weapon 2 card sorts first.
                return (this.weaponPriority[(int) num2] - this.weaponPriority[(int) weaponId]);
            }

            public void SetCurrentDeck(List<long?> currentDeck)
            {
                this.currentDeck = currentDeck;
            }
        }
    }
}
