/*
 * Adapts a RewardTreasureInfo to ITreasureIconOwner so a TreasureImageBuilder can draw it. Init
 * stores the reward and then builds. Each property returns the reward's matching value, or, for
 * the wrong reward kind, logs an error and returns a fallback.
 */
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using Belretec.Treasure;
using Belretec.Treasure.UI;
using UnityEngine;

namespace Belretec.Summon.Effect {
    public class GachaRewardTreasure : MonoBehaviour, ITreasureIconOwner {
        private const int ItemImageTreasureType = 5;
        private const int UndefinedTreasureItemType = 101;
        private const long UndefinedId = -1L;

        [SerializeField]
        private TreasureImageBuilder builder;

        private RewardTreasureInfo reward;

        public void Init(RewardTreasureInfo reward) {
            // The reward is set before Build because the builder receives this object, whose
            // properties all read reward.
            this.reward = reward;
            builder.Build(this);
        }

        public int TreasureType {
            get {
                if (reward.IsItem) {
                    return ItemImageTreasureType;
                }

                Debug.LogError("unexpected reward " + reward);
                // Non-item rewards still get the item type, after the error log.
                return ItemImageTreasureType;
            }
        }

        public int TreasureItemType {
            get {
                if (!reward.IsItem) {
                    Debug.LogError("unexpected reward " + reward);
                    // 101 here and -1 in the id properties are the fallbacks returned for a
                    // mismatched reward kind.
                    return UndefinedTreasureItemType;
                }

                return reward.TreasureItemType;
            }
        }

        public long TreasureCardId {
            get {
                if (!reward.IsCard) {
                    Debug.LogError("unexpected reward " + reward);
                    return UndefinedId;
                }

                return reward.TreasureCardId;
            }
        }

        public long TreasureTileId {
            get {
                if (!reward.IsIsland) {
                    Debug.LogError("unexpected reward " + reward);
                    return UndefinedId;
                }

                return reward.TreasureTileId;
            }
        }
    }
}
