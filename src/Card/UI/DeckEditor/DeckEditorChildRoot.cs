/*
 * Base for deck-editor child screens. Subclasses build their own UI per state, and the shared back
 * action first cancels any active selection; only when nothing is selected does it pop back to the
 * card entrance UI.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common;
    using Belretec.Common.UI;
    using Belretec.Home;
    using UnityEngine;

    public abstract class DeckEditorChildRoot : CardUIPrefabChildRoot
    {
        protected DeckEditorChildRoot()
        {
        }

        public abstract void InstantiateUIByState();

        public override void ClickBackButton()
        {
            int state = DeckEditorRoot.Instance.selectionManager.State;
            // With a selection in progress, back only cancels it, so leaving the screen takes a
            // second press.
            if (state != Selection.SelectionState.None)
            {
                DeckEditorRoot.Instance.selectionManager.ChangeStateNone();
            }
            else
            {
                SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(base.gameObject.scene).PopUI(PlaneUIName.CardEntrance, null);
            }
        }
    }
}
