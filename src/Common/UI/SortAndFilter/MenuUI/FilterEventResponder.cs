/*
 * Drives one filter toggle button. Init sets the icon and width from the filter, and the button
 * then mirrors that filter's state through the FiltersEnabledChanged event. A press starts a
 * change session in SortAndFilterUIVariables and flips this filter. Entering other buttons while
 * still pressed flips them too, which gives drag-to-toggle, and releasing ends the session.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Belretec.Common.UI.Input.Single;

namespace Belretec.Common.UI.SortAndFilter.MenuUI
{
    public class FilterEventResponder : EventResponder
    {
        [SerializeField]
        private Image onImage;
        [SerializeField]
        private Image offImage;
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private LayoutElement layoutElement;

        /// <summary>
        /// Set in Init. Every later read and change of state goes through this id.
        /// </summary>
        private FilterEnum filterId;

        protected override void DoStart()
        {
            base.DoStart();
            // Any filter change, including ones made by dragging across other buttons, makes every
            // button re-read its own state.
            SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.FiltersEnabledChanged += SetFilterEnabled;
        }

        private void OnDestroy()
        {
            // Unsubscribes only while the scene's root can still be found.
            if(SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene) != null)
            {
                SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.FiltersEnabledChanged -= SetFilterEnabled;
            }
        }

        public void Init(IFilter filter, FilterAssets filterAssets)
        {
            filterId = filter.Id;
            var sprite = filter.GetIconSprite(filterAssets);
            onImage.sprite = sprite;
            offImage.sprite = sprite;
            if(sprite != null)
            {
                // Example: a sprite 120 pixels wide gives the button a minimum width of 120.
                layoutElement.minWidth = sprite.rect.width; //ボタンの横幅を最小幅にするためにスプライトごとに変更
            }
            // Sets the toggle to the filter's current state as soon as the button is set up.
            SetFilterEnabled();
        }

        private void SetFilterEnabled()
        {
            var enabled = SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.GetFilterEnabled(filterId);
            toggle.isOn = enabled;
        }

        private void ChangeFilterEnabled()
        {
            SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.ChangeFilterEnabled(filterId);
        }

        protected override void OnPointerDown(PointerEventData eventData)
        {
            // The session must start before the change, because Variables ignores
            // ChangeFilterEnabled while no session is active.
            SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.StartFiltersChanging();
            ChangeFilterEnabled(); //ドラッグでは動かない
            base.OnPointerDown(eventData);
        }

        protected override void OnPointerEnter(PointerEventData eventData)
        {
            //ドラッグ機能
            ChangeFilterEnabled();
            base.OnPointerEnter(eventData);
        }

        protected override void OnPointerUp(PointerEventData eventData)
        {
            // Ends the session, and Variables then tells the caller to re-apply sort and filter
            // once for the whole drag.
            SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.EndFiltersChanging();
            base.OnPointerUp(eventData);
        }
    }
}
