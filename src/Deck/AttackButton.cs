/*
 * Controls the deck select attack button. SetDeckSelectMode picks the pin-code sprite for
 * VersusByCode and the default sprite for every other mode. SetState enables or disables the
 * button. Enabling rebinds the click so that it raises onClickEvent for subscribers.
 */
using System;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.BattleEntrance
{
    public class AttackButton : MonoBehaviour
    {
        [SerializeField] private ButtonEventTrigger button = null;
        [SerializeField] private Image buttonImage = null;
        [SerializeField] private Sprite pinCodeSprite = null;
        [SerializeField] private Sprite defaultSprite = null;

        [HideInInspector]
        public event Action onClickEvent;

        private void Start()
        {
            // Falls back to the component on this object when no trigger was assigned in the
            // inspector.
            if (button == null)
            {
                button = GetComponent<ButtonEventTrigger>();
            }
        }

        public void SetDeckSelectMode(int deckSelectUIState)
        {
            switch (deckSelectUIState)
            {
                case DeckSelectUIState.VersusByCode:
                    buttonImage.sprite = pinCodeSprite;
                    break;

                default:
                    buttonImage.sprite = defaultSprite;
                    break;
            }
        }

        public void SetState(AttackButtonState reason)
        {
            // LackUnit disables the button, and Enable and Undefined enable it. Any other value
            // leaves the current state unchanged.
            switch (reason)
            {
                case AttackButtonState.LackUnit:
                    DisableButton();
                    break;
                case AttackButtonState.Enable:
                case AttackButtonState.Undefined:
                    EnableButton();
                    break;
            }
        }

        private void DisableButton()
        {
            button.SetDisabledState();
        }

        public void EnableButton()
        {
            button.SetEnabledState();
            // Listeners are cleared before adding, so enabling the button repeatedly keeps exactly
            // one click handler.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { OnClick(); });
        }

        private void OnClick()
        {
            onClickEvent.SafeCall();
        }
    }
}
