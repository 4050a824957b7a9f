/*
 * Decides when a deck-editor button is hidden or enabled; subclasses give IsHidden per state, and
 * by default a button is enabled exactly when it is not hidden in the root's current state.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common.UI.Input.Single;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public abstract class DeckEditorButtonResponder : EventResponder
    {
        protected DeckEditorButtonResponder()
        {
        }

        protected override void DoStart()
        {
            base.DoStart();
        }

        public abstract bool IsHidden(int state);
        public virtual bool IsEnabled()
        {
            // Reads the root's current state at call time, so the result follows the latest screen
            // state.
            return !this.IsHidden(DeckEditorRoot.Instance.CurrentState);
        }
    }
}
