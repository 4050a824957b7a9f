/*
 * Opens card details for the reward shown by a ResultCardBuilder on either a long press or a
 * click, ignoring non-card rewards. Rewards with inPresent set open by card id and the others by
 * owned card id, and both play the OK sound.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input.Single;
using Belretec.Constants;
using Belretec.Network.API.Models;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Summon.UI.Effect {
    public class ResultCardResponder : EventResponder {
        [SerializeField]
        private ResultCardBuilder builder;

        protected override void OnLongPress() {
            ShowDetail();
        }

        protected override void OnPointerClick(PointerEventData eventData) {
            ShowDetail();
        }

        private void ShowDetail() {
            // カードのみ、カードが登場するガチャのみ対応
            RewardTreasureInfo info = builder.gachaRewardInfo;
            if (!info.IsCard) {
                return;
            }

            if (info.inPresent) {
                // プレゼントNG
                long cardId = builder.CardIdFromGachaReward();
                // IsCard was checked above, so CardIdFromGachaReward cannot return its -1 fallback
                // here.
                Debug.AssertFormat(cardId != -1L, "Unexpected result");

                CardDetailUI.OpenByCardIdForReward(cardId, gameObject.scene);
                SoundConst.OKSEPath.Play();
            }
            else {
                // プレゼントOK
                long ownedCardId = builder.OwnedCardIdFromGachaReward();
                // With inPresent false, the builder returns ownedCardInfo.id, which is checked
                // here.
                Debug.AssertFormat(OwnedCardInfo.IsValidId(ownedCardId), "Unexpected result");
                
                CardDetailUI.OpenByOwnedCardId(ownedCardId, gameObject.scene, true);
                SoundConst.OKSEPath.Play();
            }
        }
    }
}
