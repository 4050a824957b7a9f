/*
 * Deck-editor child state that returns to My Page. Back always runs the flaunt save first; once it
 * completes, it cancels any active selection, or else moves to My Page. After building the base UI
 * it starts a coroutine that waits until the root reports it is prepared.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common;
    using Belretec.Common.UI.SceneTransition;
    using Belretec.Constants;
    using Belretec.Home;
    using System.Collections;
    using UnityEngine;

    public class DeckEditorMyPageState : DeckEditorNormalState
    {
        public override void ClickBackButton()
        {
            // Unlike the base state, the save is attempted before the selection state is checked,
            // so both branches run only after the save callback fires.
            base.SaveFlaunt(delegate {
                int state = DeckEditorRoot.Instance.selectionManager.State;
                if (state != Selection.SelectionState.None)
                {
                    DeckEditorRoot.Instance.selectionManager.ChangeStateNone();
                }
                else
                {
                    PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.MyPage, base.gameObject.scene, null);
                }
            });
        }

        private IEnumerator AfterInstantiateUI()
        {
            // Yields one frame at a time until the root's IsPrepared is true, then ends.
            while (!DeckEditorRoot.Instance.IsPrepared)
            {
                yield return null;
            }
        }

        public override void InstantiateUIByState()
        {
            base.InstantiateUIByState();
            base.StartCoroutine(this.AfterInstantiateUI());
        }
    }
}
