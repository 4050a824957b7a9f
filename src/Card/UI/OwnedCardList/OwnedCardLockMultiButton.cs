/*
 * Toggle button for lock mode on the owned card list. A click switches from Normal to Locking, or
 * from any other state back to Normal. The button's image follows the root's StateChanging event.
 */
using Belretec.Common.UI.Input;
using Belretec.Constants;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardLockMultiButton : MonoBehaviour
    {
        [SerializeField]
        private ButtonEventTrigger button;

        [SerializeField]
        private Image targetImage;
        
        [SerializeField]
        private Sprite onSprite;
        
        [SerializeField]
        private Sprite offSprite;
        
        private void Start()
        {
            OwnedCardListRoot.Instance.StateChanging += OnStateChanging;
            button.onClick.AddListener(OnClick);
        }

        private void OnStateChanging(int currentState, int newState)
        {
            // The on sprite shows for any state other than Normal, which matches the click rule
            // below.
            targetImage.sprite = newState != OwnedCardListState.Normal ? onSprite : offSprite;
        }

        private void OnClick()
        {
            var newState = OwnedCardListRoot.Instance.CurrentState != OwnedCardListState.Normal
                ? OwnedCardListState.Normal
                : OwnedCardListState.Locking;
            OwnedCardListRoot.Instance.ChangeState(newState);
        }
    }
}
