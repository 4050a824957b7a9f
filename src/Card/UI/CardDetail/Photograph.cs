/*
 * Shows the card with its mask and frame in the parameter state and without them in the photograph
 * state. It does this by subscribing once, at Start, to the scene root's StateChanging event.
 */
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.CardDetail
{
    public class Photograph : MonoBehaviour
    {
        [SerializeField] private Mask cardMask = null;
        [SerializeField] private Transform cardFrame = null;

        #region Private fields

        private bool isInitialized = false;

        #endregion

        #region Unity methods

        void Start()
        {
            Init();
        }

        #endregion

        #region Private methods

        private void Init()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;

            // Subscription is skipped when the scene has no root, leaving the mask and frame as
            // they were set up.
            if (CardDetailRoot.GetInstance(this.gameObject.scene) != null)
            {
                CardDetailRoot.GetInstance(this.gameObject.scene).StateChanging += this.OnStateChanging;
            }
        }

        /// <summary>
        /// Only the new state matters; any value other than the two CardDetailState ids falls
        /// through the switch and changes nothing.
        /// </summary>
        private void OnStateChanging(int oldState, int newState)
        {
            switch (newState)
            {
                case CardDetailState.Parameter:
                    this.cardMask.enabled = true;
                    this.cardFrame.gameObject.SetActive(true);
                    break;
                case CardDetailState.Photograph:
                    this.cardMask.enabled = false;
                    this.cardFrame.gameObject.SetActive(false);
                    break;
            }
        }

        #endregion
    }
}
