/*
 * Full-screen cover that appears while any deck-editor selection is active and cancels it when
 * tapped. Init runs once from DoStart, subscribes to selection state changes, then hides the cover
 * until a non-None state arrives.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common.UI.Input.Single;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class DeckEditorCover : EventResponder
    {
        private bool isInitialized;
        public Image coverImage;

        protected override void DoStart()
        {
            base.DoStart();
            this.Init();
        }

        private void Init()
        {
            if (!this.isInitialized)
            {
                this.isInitialized = true;
                // Subscribing before the GameObject is deactivated keeps the handler able to show
                // the cover again later.
                DeckEditorRoot.Instance.selectionManager.onSelectionStateChanged += new Action<int>(this.OnSelectionStateChanging);
                if (this.coverImage == null)
                {
                    // Falls back to the Image on the same object when none is assigned.
                    this.coverImage = base.GetComponent<Image>();
                }
                base.gameObject.SetActive(false);
                // The image is forced on so that GameObject activation alone controls visibility.
                this.coverImage.enabled = true;
            }
        }

        private void OnSelectionStateChanging(int newState)
        {
            base.gameObject.SetActive(newState != Selection.SelectionState.None);
        }

        protected override void OnPointerClick(PointerEventData eventData)
        {
            // Any tap on the cover ends the current selection, which in turn hides the cover
            // through the state-change handler.
            DeckEditorRoot.Instance.selectionManager.ChangeStateNone();
        }
    }
}
