/*
 * Base for deck-editor buttons that shows or hides a button by screen state and tints and gates it
 * as bench and deck events arrive. Start runs Init once, which fills any missing responder or
 * canvas group from the same GameObject and subscribes to the root's state change and the
 * selection manager's bench-updated and deck-saved events. State changes toggle the GameObject
 * through the responder's IsHidden, while bench and save events recompute the enabled look through
 * the responder's IsEnabled.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common.UI;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class DeckEditorButtonBuilder : MonoBehaviour
    {
        /// <summary>
        /// Guards Init so the three event subscriptions are added only once per component.
        /// </summary>
        private bool isInitialized;
        public DeckEditorButtonResponder responder;
        public Image image;
        public CanvasGroup canvasGroup;

        protected DeckEditorButtonBuilder()
        {
        }

        private void Init()
        {
            if (!this.isInitialized)
            {
                this.isInitialized = true;
                // Inspector references win; the component lookup is only a fallback when nothing
                // was assigned.
                if (this.responder == null)
                {
                    this.responder = base.gameObject.GetComponent<DeckEditorButtonResponder>();
                }
                if (this.canvasGroup == null)
                {
                    this.canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
                }
                DeckEditorRoot.Instance.StateChanging += new DeckEditorRoot.StateChangingEventHandler(this.OnStateChanging);
                DeckEditorRoot.Instance.selectionManager.onBenchUpdated += new Action<List<long?>>(this.OnBenchUpdated);
                DeckEditorRoot.Instance.selectionManager.DeckSaved += new DeckEditorSelectManager.DeckSavedEventHandler(this.OnDeckSaved);
            }
        }

        private void OnBenchUpdated(List<long?> benchCardIdList)
        {
            this.SetVisual();
        }

        private void OnDeckSaved(long deckId)
        {
            this.SetVisual();
        }

        private void OnStateChanging(int currentState, int newState)
        {
            // Uses the incoming state, not the current one, so the button is shown or hidden
            // before the switch completes.
            base.gameObject.SetActive(!this.responder.IsHidden(newState));
        }

        private void SetVisual()
        {
            // Nothing changes unless the canvas group, image and responder are all present.
            if (this.canvasGroup != null)
            {
                if (this.image == null)
                {
                    return;
                }
                if (this.responder == null)
                {
                    return;
                }
                if (this.responder.IsEnabled())
                {
                    // Raycast blocking follows the enabled state, so a disabled button ignores
                    // taps and takes the disabled colour.
                    this.canvasGroup.blocksRaycasts = true;
                    this.image.color = DeckEditorRoot.EnabledButtonColor;
                }
                else
                {
                    this.canvasGroup.blocksRaycasts = false;
                    this.image.color = DeckEditorRoot.DisabledButtonColor;
                }
            }
        }

        private void Start()
        {
            this.Init();
        }
    }
}
