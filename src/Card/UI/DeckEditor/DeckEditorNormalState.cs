/*
 * Default deck-editor child state that saves before leaving. Back first cancels any selection;
 * otherwise it saves the deck, or the flaunt set in favorite mode, and then runs the base back
 * action. Home always saves before the base home action. Saves are skipped when nothing changed
 * and the cache is not dirty.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common;
    using Belretec.Common.Cache;
    using Belretec.Common.UI;
    using Belretec.Common.UI.SceneTransition;
    using Belretec.Network.API.Models.Responses;
    using System;
    using Elrezo.Concurrent;
    using UnityEngine;

    public class DeckEditorNormalState : DeckEditorChildRoot
    {
        public override void ClickBackButton()
        {
            int state = DeckEditorRoot.Instance.selectionManager.State;
            if (state != Selection.SelectionState.None)
            {
                DeckEditorRoot.Instance.selectionManager.ChangeStateNone();
            }
            else if (DeckEditorRoot.Instance.IsFavoriteMode)
            {
                // Base ClickBackButton runs only after the save callback, and it checks the
                // selection state again before popping to the card entrance.
                this.SaveFlaunt(new Action(base.ClickBackButton));
            }
            else
            {
                this.SaveDeck(new Action(base.ClickBackButton));
            }
        }

        public override void ClickHomeButton()
        {
            if (DeckEditorRoot.Instance.IsFavoriteMode)
            {
                this.SaveFlaunt(new Action(base.ClickHomeButton));
            }
            else
            {
                this.SaveDeck(new Action(base.ClickHomeButton));
            }
        }

        public override void InstantiateUIByState()
        {
            // Shows the palette subtitle under the root's title transform.
            CommonUIInstantiater.SubTitle(DeckEditorRoot.Instance.paletteTitleParentTransform, "デッキに入れる武将を選択してください");
        }

        private void SaveDeckCallback(Result<SetDeckParamsResponseInfo> result, Action onSave = null)
        {
            // On error neither SaveDeckAfter nor onSave runs, so navigation does not continue
            // after a failed save.
            if (!result.HasError)
            {
                this.CompleteSaveDeck();
                onSave.SafeCall();
            }
        }

        private void CompleteSaveDeck()
        {
            DeckEditorRoot.Instance.selectionManager.SaveDeckAfter();
        }

        public void SaveDeck(Action onSave = null)
        {
            // Both checks are needed: a bench already copied into the cache by OnOpenBench may no
            // longer count as changed, but it leaves the cache dirty.
            if (!DeckEditorRoot.Instance.selectionManager.IsDeckChanged() && !BaseCache<DecksCache, AllDecksResponseInfo>.Instance.IsDirty)
            {
                onSave.SafeCall();
            }
            else
            {
                DeckEditorRoot.Instance.SaveDeck(DeckEditorRoot.Instance.selectionManager.CurrentDeckId, DeckEditorRoot.Instance.selectionManager.GetBenchCardIdList(), result => this.SaveDeckCallback(result, onSave));
            }
        }

        public void SaveFlaunt(Action onSave = null)
        {
            if (!DeckEditorRoot.Instance.selectionManager.IsFlauntChanged() && !BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.IsDirty)
            {
                onSave.SafeCall();
            }
            else
            {
                // This callback runs onSave whatever the result holds.
                DeckEditorRoot.Instance.SaveFlaunt(DeckEditorRoot.Instance.selectionManager.GetBenchCardIdList(), result => onSave.SafeCall());
            }
        }
    }
}
