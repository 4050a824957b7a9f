/*
 * Keeps an owned-card bench item in step with the composition screen's solvent selection,
 * redrawing it on each solvent update and covering it while solvent is being chosen.
 */
namespace Belretec.Card.UI.Composition
{
    using Belretec.Card.UI.Selection;
    using System;
    using UnityEngine;

    public class SolventBenchItemBuilder : WholeOwnedCardBenchItemBuilder
    {
        protected override void Init()
        {
            base.Init();
            // The item redraws whenever the solvent changes, whatever card id comes with the
            // event.
            CompositionRoot.Instance.selectionManager.onSolventUpdated += new Action<long?>(this.OnSolventUpdated);
        }

        private void OnSolventUpdated(long? ownedCardId)
        {
            base.OnValueChanged();
        }

        protected override bool IsShowSelectingCover()
        {
            // The selecting cover shows only while the composition selection manager is in the
            // Solvent state.
            return CompositionRoot.Instance.selectionManager.State == CompositionSelectionState.Solvent;
        }
    }
}
