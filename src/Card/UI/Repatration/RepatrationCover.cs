/*
 * Manages a cover image that is visible while the repatration selection manager is in any
 * selection state other than none. Tapping the cover returns the manager to none, and that state
 * change hides the cover. Initialization runs once from DoStart: it subscribes to selection
 * changes and falls back to this object's Image when none is assigned. The cover then starts
 * hidden.
 */
using Belretec.Card.UI.Selection;
using Belretec.Common.Enum;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Multi;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.UICanvas;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class RepatrationCover : EventResponder
    {
        public Image coverImage;

        private bool IsInitialized;

        protected override void DoStart()
        {
            base.DoStart();
            Init();
        }

        private void Init()
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;

            // Subscribing before the object is deactivated lets later state changes reactivate the
            // cover.
            RepatrationRoot.Instance.selectionManager.onSelectionStateChanged += OnChangedSelectionState;

            if (coverImage == null)
            {
                coverImage = GetComponent<Image>();
            }

            // The object starts inactive while the image stays enabled, so activating the object
            // alone makes the cover visible.
            gameObject.SetActive(false);
            coverImage.enabled = true;
        }

        private void OnChangedSelectionState(int state)
        {
            // The state argument is ignored; visibility is read back from the manager itself.
            gameObject.SetActive(!RepatrationRoot.Instance.selectionManager.IsSelectingNone);
        }

        private bool IsActive(int mainState, int selectionState)
        {
            return selectionState != SelectionState.None || (mainState != RepatrationState.Normal);
        }

        protected override void OnPointerClick(PointerEventData eventData)
        {
            RepatrationRoot.Instance.selectionManager.ChangeStateNone();
        }
    }
}
