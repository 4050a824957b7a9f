/*
 * Draws the selection cover on a bench slot. Init subscribes to the manager's selection-state
 * changes and applies the cover once. Each change then enables the cover only on the slot whose
 * BenchId equals the manager's SelectingBenchIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Belretec.Constants;

namespace Belretec.Card.UI.Selection
{
    public class SelectableBenchItemBuilder : SelectableBenchItemBuilder<SelectableBenchItem>
    {
    }

    public class SelectableBenchItemBuilder<TItem> : BenchItemBuilder<TItem>
        where TItem : SelectableBenchItem
    {
        [SerializeField] private Image selectingCover;

        protected override void Init()
        {
            base.Init();
            
            var selectionManager = benchItem.SelectManager;
            if (selectionManager != null)
            {
                selectionManager.onSelectionStateChanged += OnSelectingStateChanged;
                // The handler ignores its argument; this call only sets the initial cover.
                OnSelectingStateChanged(SelectionState.None);
            }
        }

        private void OnSelectingStateChanged(int state)
        {
            var selectionManager = benchItem.SelectManager;
            if (selectionManager != null)
            {
                selectingCover.enabled = IsShowSelectingCover();
                // The cover is moved to the last sibling so it draws above the slot's other UI
                // elements.
                selectingCover.transform.SetAsLastSibling();
            }
        }

        protected virtual bool IsShowSelectingCover()
        {
            var selectionManager = benchItem.SelectManager;
            if (selectionManager == null)
            {
                return false;
            }
            // This reads SelectingBenchIndex, the slot currently chosen, not
            // LastSelectedBenchIndex; the null check keeps an empty selection from matching.
            var lastSelectedBenchIndex = benchItem.SelectManager.SelectingBenchIndex;

            return lastSelectedBenchIndex == benchItem.BenchId && lastSelectedBenchIndex != null;
        }
    }
}
