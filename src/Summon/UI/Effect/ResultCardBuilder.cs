/*
 * Fills a result slot from one gacha reward. A card gets a whole-card image and a new-card marker;
 * anything else goes to InitTreasureImage, which here only logs and is overridden by subclasses.
 * The stored reward is later queried by ResultCardResponder.
 */
using Belretec.Card.UI;

using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Summon.UI.Entrance;
using Belretec.Treasure;
using UnityEngine;

namespace Belretec.Summon.UI.Effect {
    public class ResultCardBuilder : MonoBehaviour {
        [SerializeField]
        private Transform cardParent;

        [SerializeField]
        private GameObject newImage;

        private WholeCardBuilder wholeCardBuilder;

        public RewardTreasureInfo gachaRewardInfo;

        public void SetGachaReward(RewardTreasureInfo rewardInfo) {
            gachaRewardInfo = rewardInfo;
            if (rewardInfo.IsCard) {
                var cardId = rewardInfo.TreasureCardId;
                InitCardImage(cardParent, cardId);

                // Checked before the card is added to the backup. For example, card 100 absent
                // from the backup shows the marker, and a second reward of card 100 afterwards
                // does not.
                newImage.SetActive(IsNewCard(cardId));
                SummonEntranceRoot.Instance.newCardDetector.AddToBackupedEncyclopedia(cardId);
            }
            else {
                InitTreasureImage(cardParent, gachaRewardInfo);
                
                newImage.SetActive(false);
            }
        }

        public long CardIdFromGachaReward() {
            // -1 marks a non-card reward.
            return !gachaRewardInfo.IsCard ? -1L : gachaRewardInfo.TreasureCardId;
        }

        public long OwnedCardIdFromGachaReward() {
            if (gachaRewardInfo.inPresent) {
                // Rewards with inPresent set return the undefined id rather than reading
                // ownedCardInfo.
                return OwnedCardInfo.UndefinedId;
            }

            return gachaRewardInfo.ownedCardInfo.id;
        }

        protected virtual void InitCardImage(Transform cardParent, long cardId) {
            if (wholeCardBuilder == null) {
                // Created once under the first cardParent and reused for later rewards.
                wholeCardBuilder = CardPartsInstantiater.WholeCard(cardParent);
            }

            wholeCardBuilder.Build(cardId);
        }

        protected virtual void InitTreasureImage(Transform cardParent, ITreasureIconOwner treasure) {
            Debug.LogWarning("Tile and Item in GachaReward has not supported yet");
        }

        private static bool IsNewCard(long cardId) {
            return !SummonEntranceRoot.Instance.newCardDetector.ExistsInBackupedEncyclopedia(cardId);
        }
    }
}
