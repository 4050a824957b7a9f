/*
 * Drives the card selector's use button. On Start it replaces the button's click listeners with
 * one that calls CardSelectorUIRoot.UseItem, disables the button, and listens for selection
 * changes, so the button is enabled only while a card is selected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorUseButtonBuilder : MonoBehaviour
    {
        [SerializeField]
        private Button useButton;

        private bool isInitialized = false;

        private void Init()
        {
            // Prevents the listener and the event subscription from being added twice if Init runs
            // again.
            if (isInitialized) return;
            isInitialized = true;

            // Clears any listeners on the button first, so OnClick is the only one left.
            useButton.onClick.RemoveAllListeners();
            useButton.onClick.AddListener(OnClick);
            useButton.interactable = false;
            CardSelectorUIRoot.Instance.OnSelectedCardChanged += OnSelectedCardChanged;
        }

        private void Start()
        {
            Init();
        }

        public void OnSelectedCardChanged(long? selectedOwnedCardId)
        {
            useButton.interactable = selectedOwnedCardId != null;
        }

        private void OnClick()
        {
            CardSelectorUIRoot.Instance.UseItem();
        }

    }
}
