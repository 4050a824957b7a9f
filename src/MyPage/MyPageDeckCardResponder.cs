/*
 * Opens a card detail view when a card on the my-page deck display is clicked or long-pressed.
 * DeckInfoBuilder gives each responder either an owned card id or a plain card id. Each setter
 * clears the other, so only the kind set last is used.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Constants;
using UnityEngine;
using Belretec.Common.Storage.Local;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.MyPage {
    public class MyPageDeckCardResponder : EventResponder {
        private long? ownedCardId;
        private long? cardId;

        
        public void SetOwnedCardId(long ownedCardId) {
            this.ownedCardId = ownedCardId;
            this.cardId = null; 
        }
        public void SetCardId(long cardId) {
            this.cardId = cardId;
            this.ownedCardId = null; 
        }

        protected override void OnPointerClick(PointerEventData eventData) {
            OpenCardDetail();
        }
        
        protected override void OnLongPress() {
            OpenCardDetail();
        }

        
        /// <summary>
        /// The owned card id is tried first, and only if OwnedCardsCache still has it. Otherwise
        /// the card id is used if CardStorage has data for it. When neither resolves, nothing opens
        /// and no sound plays.
        /// </summary>
        private void OpenCardDetail() {
            if (ownedCardId != null && OwnedCardsCache.Instance.SafeGetById((long)ownedCardId).IsDefined) {
                CardDetailUI.OpenByOwnedCardId((long)ownedCardId, this.gameObject.scene, true);
                SoundConst.OKSEPath.Play();
            }
            else if (cardId != null && CardStorage.Instance.GetDataById((long)cardId).IsDefined) {
                CardDetailUI.OpenByCardId((long)cardId, this.gameObject.scene);
                SoundConst.OKSEPath.Play();
            }
            
        }
    }
}
