/*
 * Describes a card by card id, exp, rarity point and color. It shares these fields with
 * BattleHistoryCardInfo but carries no limit-level rarity or living flag, and it derives no ranks.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("FlauntCardInfo")]
    public class FlauntCardInfo : InfoBase
    {
        public long cardId;
        public int exp;
        public int rarityPoint;
        public int color;

        public FlauntCardInfo() {}

        public FlauntCardInfo(
            long cardId,
            int exp,
            int rarityPoint,
            int color
        ){
            this.cardId = cardId;
            this.exp = exp;
            this.rarityPoint = rarityPoint;
            this.color = color;

        }

        public override string ToString()
        {
            return "FlauntCardInfo ( "
                + "cardId: " + cardId + ", "
                + "exp: " + exp + ", "
                + "rarityPoint: " + rarityPoint + ", "
                + "color: " + color + ")";
        }
    }
}
