/*
 * Shows this GameObject only while the owned card list is in the Locking state, by listening to
 * the root's StateChanging event. It falls back to its own Image and starts with the cover hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardListCover : MonoBehaviour
    {
        public Image coverImage;
        
        private void Awake()
        {
            OwnedCardListRoot.Instance.StateChanging += OnStateChanging;
            
            if (coverImage == null)
            {
                coverImage = GetComponent<Image>();
            }
            coverImage.gameObject.SetActive(false);
        }

        private void OnStateChanging(int currentState, int newState)
        {
            gameObject.SetActive(newState == OwnedCardListState.Locking);
        }
    }
}
