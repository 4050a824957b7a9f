/*
 * Describes one card as it appeared in a recorded battle and derives rank values from it. CardData
 * and LimitLevelRarityData look up master data by cardId and limitLevelRarityId on every read, and
 * RarityData chains through CardData. RarityRank and LimitBreak compute once and then keep their
 * results in private nullable fields.
 */
using UnityEngine;
using System;
using Belretec.Common.Storage;
using Elrezo;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleHistoryCardInfo")]
    public class BattleHistoryCardInfo : InfoBase
    {
        public long cardId;
        public int exp;
        public int rarityPoint;
        public long limitLevelRarityId;
        public int color;
        public bool living;

        public BattleHistoryCardInfo() {}

        public BattleHistoryCardInfo(
            long cardId,
            int exp,
            int rarityPoint,
            long limitLevelRarityId,
            int color,
            bool living
        ){
            this.cardId = cardId;
            this.exp = exp;
            this.rarityPoint = rarityPoint;
            this.limitLevelRarityId = limitLevelRarityId;
            this.color = color;
            this.living = living;

        }

        public override string ToString()
        {
            return "BattleHistoryCardInfo ( "
                + "cardId: " + cardId + ", "
                + "exp: " + exp + ", "
                + "rarityPoint: " + rarityPoint + ", "
                + "limitLevelRarityId: " + limitLevelRarityId + ", "
                + "color: " + color + ", "
                + "living: " + living + ")";
        }

        /// <summary>
        /// Null until RarityRank is first read. After that, the stored rank is returned even if
        /// cardId or the card storage changes.
        /// </summary>
        private int? rarityRank;
        public Option<CardData> CardData
        {
            get { return CardStorage.Instance.GetDataById(cardId); }
        }
        public Option<RarityData> RarityData
        {
            get { return CardData.FlatMap(c => c.RarityData); }
        }
        public Option<RarityData> LimitLevelRarityData
        {
            get { return RarityStorage.Instance.GetDataById(limitLevelRarityId); }
        }

        public int RarityRank
        {
            get
            {
                if (rarityRank.HasValue)
                {
                    return rarityRank.Value;
                }
                // A card with no card data or no rarity counts as rank 1.
                rarityRank = RarityData.Map(rarity => (int)rarity.rank).GetOrElse(1);
                return rarityRank.Value;
            }
        }

        private long? limitBreak;
        public long LimitBreak
        {
            get
            {
                if (limitBreak.HasValue)
                {
                    return limitBreak.Value;
                }
                // Limit break is how far the limit-level rarity rank exceeds the card's own rank,
                // floored at 0. For example, limit rank 4 over rank 2 gives 2, and limit rank 1
                // over rank 3 gives 0. A missing limit rarity counts as rank 1.
                var limitLevelRarityRank = LimitLevelRarityData.Map(r => r.rank).GetOrElse(1);
                limitBreak = Math.Max(limitLevelRarityRank - RarityRank, 0);
                return limitBreak.Value;
            }
        }
    }
}
