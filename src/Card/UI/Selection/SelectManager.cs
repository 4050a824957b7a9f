/*
 * Tracks a two-sided selection between a palette of owned cards and the bench slots held in the
 * serialized SelectionCollector, and edits that bench. Clicks enter through SelectPaletteItem,
 * SelectBenchItem and SelectBenchItemByDoubleClick. These check the virtual Can hooks, record the
 * last selected target, and move between the None, Palette and Bench states; a second click
 * completes a swap or placement and returns to None. State changes raise onSelectionStateChanged,
 * and UpdateBench raises onBenchUpdated with the nullable slot list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Belretec.Card.UI.Selection
{
    public class SelectionState
    {
        /// <summary>
        /// These are plain int constants rather than an enum; State and onSelectionStateChanged
        /// carry these values.
        /// </summary>
        public const int None = 0;
        public const int Palette = 1;
        public const int Bench = 2;
    }

    public class SelectManager : MonoBehaviour
    {
        public event Action<int> onSelectionStateChanged;
        public event Action<List<long?>> onBenchUpdated;

        /// <summary>
        /// GetBenchIndex uses List.FindIndex, which returns -1 when nothing matches; callers
        /// compare that result against UndefinedIndex.
        /// </summary>
        public const int UndefinedIndex = -1;
        public const long UndefinedValue = -1;

        public long? SelectingPaletteItem { get; protected set; }
        public int? SelectingBenchIndex { get; protected set; }

        [SerializeField] protected SelectionCollector bench;

        protected long? lastSelectedPaletteItem = null;
        protected int? lastSelectedBenchIndex = null;

        /// <summary>
        /// Setting either last-selected value clears the other, so at most one of them is non-null
        /// afterwards.
        /// </summary>
        public virtual long? LastSelectedPaletteItem
        {
            get => lastSelectedPaletteItem;
            protected set
            {
                lastSelectedPaletteItem = value;
                lastSelectedBenchIndex = null;
            }
        }
        public virtual int? LastSelectedBenchIndex
        {
            get => lastSelectedBenchIndex;
            protected set
            {
                lastSelectedBenchIndex = value;
                lastSelectedPaletteItem = null;
            }
        }

        /// <summary>
        /// These hooks allow everything by default; subclasses restrict selection and bench
        /// additions here.
        /// </summary>
        public virtual bool CanSelectPalette(long ownedCardId) => true;
        public virtual bool CanSelectBench(int benchId) => true;
        public virtual bool CanAddPaletteToBench(long value) => true;

        protected int state = SelectionState.None;
        public int State
        {
            get => state;
            protected set
            {
                state = value;
                // SafeCall runs on every assignment, even when the value does not change, so
                // listeners redraw after each click.
                onSelectionStateChanged.SafeCall(state);
            }
        }

        public bool IsSelectingNone => state == SelectionState.None;
        public bool IsSelectingBench => state == SelectionState.Bench;
        public bool IsSelectingPalette => state == SelectionState.Palette;

        #region SelectionStatement

        public virtual void ChangeStateNone()
        {
            // Both selected targets are cleared before State is set, so state listeners already
            // see no selection.
            SelectingBenchIndex = null;
            SelectingPaletteItem = null;
            State = SelectionState.None;
        }

        public virtual void ChangeStateBench(int benchIndex)
        {
            // ChangeStateBench and ChangeStatePalette leave the other side's selecting value as it
            // was; only ChangeStateNone clears both.
            SelectingBenchIndex = benchIndex;
            State = SelectionState.Bench;
        }

        public virtual void ChangeStatePalette(long paletteItem)
        {
            SelectingPaletteItem = paletteItem;
            State = SelectionState.Palette;
        }

        #endregion

        #region Palette

        public virtual SelectResult SelectPaletteItem(long ownedCardId)
        {
            if (CanSelectPalette(ownedCardId) == false)
            {
                // A rejected card is still recorded as the last selected palette item, which also
                // clears the last selected bench index.
                LastSelectedPaletteItem = ownedCardId;
                return SelectResult.CannotSelect;
            }
            
            LastSelectedPaletteItem = ownedCardId;
            return PaletteItemClicked(ownedCardId);
        }

        protected virtual SelectResult PaletteItemClicked(long ownedCardId)
        {
            SelectResult result = SelectResult.Selected;

            switch (State)
            {
                case SelectionState.None:
                    ChangeStatePalette(ownedCardId);
                    break;

                case SelectionState.Bench:
                    // With a bench slot selected, the clicked card goes into that slot. For
                    // example, bench [10, 20, empty] with slot 2 selected and card 10 clicked
                    // finds card 10 at slot 0 and swaps, giving [empty, 20, 10]. The cast relies
                    // on ChangeStateBench having set the index.
                    ExchangeBenchItem((int)SelectingBenchIndex, ownedCardId);
                    ChangeStateNone();
                    break;

                case SelectionState.Palette:
                    // Clicking the already selected palette card deselects it; this is the only
                    // path that returns Unselected.
                    if (ownedCardId == SelectingPaletteItem)
                    {
                        ChangeStateNone();
                        result = SelectResult.Unselected;
                    }
                    else
                    {
                        ChangeStatePalette(ownedCardId);
                    }
                    break;
            }
            return result;
        }
        #endregion

        #region Bench

        /// <summary>
        /// ベンチの要素数。
        /// </summary>
        public int BenchCount
        {
            // Writes straight through to the collector's Count; no UpdateBench runs here.
            set
            {
                bench.Count = value;
            }
            get { return bench.Count; }
        }

        public virtual void SelectBenchItem(int benchIndex)
        {
            if (CanSelectBench(benchIndex) == false)
            {
                LastSelectedBenchIndex = benchIndex;
                return;
            }
            
            // Unlike SelectPaletteItem, the last selected index is recorded after the click is
            // handled, so overrides of BenchItemClicked still see the previous value.
            BenchItemClicked(benchIndex);
            LastSelectedBenchIndex = benchIndex;
        }

        public virtual void SelectBenchItemByDoubleClick(int benchIndex)
        {
            if (CanSelectBench(benchIndex) == false)
            {
                LastSelectedBenchIndex = benchIndex;
                return;
            }

            BenchItemDoubleClicked(benchIndex);
            LastSelectedBenchIndex = benchIndex;
        }

        protected virtual void BenchItemClicked(int benchIndex)
        {
            switch (State)
            {
                case SelectionState.None:
                    ChangeStateBench(benchIndex);
                    break;

                case SelectionState.Bench:
                    // Clicking the selected slot again just deselects it; clicking a different
                    // slot swaps contents with it, empty slots included.
                    if (SelectingBenchIndex != benchIndex)
                    {
                        ExchangeBenchItem((int)SelectingBenchIndex, benchIndex);
                    }
                    ChangeStateNone();
                    break;

                case SelectionState.Palette:
                    // Places the selected palette card into the clicked slot, or swaps it there
                    // from its current slot.
                    ExchangeBenchItem(benchIndex, (long)SelectingPaletteItem);
                    ChangeStateNone();
                    break;
            }
        }

        protected virtual void BenchItemDoubleClicked(int benchIndex)
        {
            switch (State)
            {
                case SelectionState.None:
                case SelectionState.Bench:
                    // benchIndex is an int, so this resolves to the index overload of
                    // RemoveBenchItem rather than the card id overload.
                    RemoveBenchItem(benchIndex);
                    ChangeStateNone();
                    break;

                case SelectionState.Palette:
                    // While a palette card is selected, a double click acts as a single click.
                    BenchItemClicked(benchIndex);
                    break;
            }
        }

        public virtual bool ExistsOwnedCardInBench(long ownedCardId)
        {
            return GetBenchIndex(ownedCardId) != UndefinedIndex;
        }

        /// <summary>
        /// ベンチをクリアして、即座にベンチの更新を行います
        /// </summary>
        public void ClearBench()
        {
            ClearBenchWithoutUpdate();
            UpdateBench();
        }

        /// <summary>
        /// ベンチの更新をおこなわず、ベンチをクリアします
        /// </summary>
        public void ClearBenchWithoutUpdate()
        {
            // Only the slot values change; listeners see nothing until UpdateBench is called.
            for (int i = 0; i < bench.Count; ++i)
            {
                bench.SetValueWithoutUpdate(i, null);
            }
        }

        public virtual void AddBenchItem(long value)
        {
            if (CanAddPaletteToBench(value) == false)
            {
                return;
            }

            // The method returns without UpdateBench when the hook refuses, no slot is blank, or
            // the card is already on the bench, so a card appears on the bench at most once
            // through this path.
            int blankBenchIndex = GetBlankBenchIndex();
            if (blankBenchIndex == UndefinedIndex)
            {
                return;
            }

            if (GetBenchIndex(value) != UndefinedIndex)
            {
                return;
            }

            bench.SetValue(blankBenchIndex, value);
            UpdateBench();
        }

        public virtual void RemoveBenchItem(long value)
        {
            int removingIndex = GetBenchIndex(value);
            if (removingIndex != UndefinedIndex)
            {
                bench.SetValue(removingIndex, null);
            }

            // UpdateBench runs even when the card was not on the bench.
            UpdateBench();
        }

        public virtual void RemoveBenchItem(int index)
        {
            bench.SetValue(index, null);

            UpdateBench();
        }

        public int GetBlankBenchIndex()
        {
            // Searches the non-nullable list for UndefinedValue, so a blank slot is found only
            // when that list reports empty slots as -1.
            return GetBenchIndex(UndefinedValue);
        }

        public int GetBenchIndex(long ownedCardId)
        {
            var list = bench.GetSelectionList();
            return list.FindIndex(benchCardId => benchCardId == ownedCardId);
        }

        public long GetBenchCardId(int benchId)
        {
            return bench.GetValue(benchId);
        }

        public bool IsBenchDefined(int benchId)
        {
            var value = bench.GetNullableValue(benchId);
            return value != null;
        }

        public List<long?> GetNullableBenchCardIdList()
        {
            return bench.GetSelectionNullableList();
        }

        public List<long> GetBenchCardIdList()
        {
            return bench.GetSelectionList();
        }

        public List<long> GetDefinedBenchCardIdList()
        {
            var idList = bench.GetSelectionNullableList();
            var definedList = new List<long>();

            for (int i = 0; i < idList.Count; i++)
            {
                if (idList[i] != null)
                {
                    // The ?? 0 only converts the type, because null entries are already skipped;
                    // for example, [5, null, 7] gives [5, 7] and GetDefinedBenchCount returns 2.
                    definedList.Add(idList[i] ?? 0);
                }
            }

            return definedList;
        }

        public int GetDefinedBenchCount()
        {
            return GetDefinedBenchCardIdList().Count;
        }

        public void UpdateBench()
        {
            bench.UpdateSelection();
            onBenchUpdated.SafeCall(bench.GetSelectionNullableList());
        }

        #endregion

        #region BenchOperation

        protected void ExchangeBenchItem(int benchIndexA, int benchIndexB)
        {
            var tmp = bench.GetNullableValue(benchIndexA);
            bench.SetValue(benchIndexA, bench.GetNullableValue(benchIndexB));
            bench.SetValue(benchIndexB, tmp);

            UpdateBench();
        }

        protected void ExchangeBenchItem(int benchIndex, long paletteItem)
        {
            // If the palette card is already on the bench, the two slots swap so the card is not
            // duplicated; otherwise it overwrites the slot, and any card that was there leaves the
            // bench.
            int paletteItemIndex = GetBenchIndex(paletteItem);
            if (paletteItemIndex != UndefinedIndex)
            {
                ExchangeBenchItem(benchIndex, paletteItemIndex);
            }
            else
            {
                bench.SetValue(benchIndex, paletteItem);
            }

            UpdateBench();
        }

        protected void ExchangeBenchItem(long paletteItem, int benchIndex)
        {
            ExchangeBenchItem(benchIndex, paletteItem);
        }

        public virtual PaletteItemParameter GetPaletteItemParameter(long ownedCardId)
        {
            // This is the default look for every card; subclasses override it to return bench,
            // deck, selecting or other parameters.
            PaletteItemParameter parameter = new PaletteItemParameterNoSet(PaletteItemState.None);
            return parameter;
        }

        #endregion
    }
}
