/*
 * Palette item that rebuilds itself from its own id whenever the deck editor's bench or selection
 * state changes. Handlers are added and removed alongside the base listeners, and a change only
 * rebuilds an item whose GameObject is active.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Card.UI.Selection;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class DeckEditorPaletteItemBuilder : PaletteItemBuilder
    {
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            DeckEditorSelectManager selectionManager = DeckEditorRoot.Instance.selectionManager;
            selectionManager.onBenchUpdated += new Action<List<long?>>(this.OnBenchUpdated);
            selectionManager.onSelectionStateChanged += new Action<int>(this.OnSelectionStateChanged);
        }

        private void OnBenchUpdated(List<long?> benchCardIdList)
        {
            // Inactive items skip the rebuild; they are expected to be initialised again when
            // reused.
            if (base.gameObject.activeSelf)
            {
                this.Init(this.Id);
            }
        }

        private void OnSelectionStateChanged(int newState)
        {
            // The list argument is unused, so a state change simply reuses the bench refresh.
            this.OnBenchUpdated(null);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            DeckEditorSelectManager selectionManager = DeckEditorRoot.Instance.selectionManager;
            // Removing with a new delegate works because C# delegates compare equal when target
            // and method match.
            selectionManager.onBenchUpdated -= new Action<List<long?>>(this.OnBenchUpdated);
            selectionManager.onSelectionStateChanged -= new Action<int>(this.OnSelectionStateChanged);
        }
    }
}
