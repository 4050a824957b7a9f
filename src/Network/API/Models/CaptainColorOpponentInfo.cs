/*
 * Describes one of an opponent's captains: the card id, its exp, its color and layout order, and
 * the limit-level rarity id. Unlike CaptainColorSelfInfo, which refers to an owned card, it names
 * the card directly. Exp is a long here, while BattleHistoryCardInfo keeps exp as an int.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("CaptainColorOpponentInfo")]
    public class CaptainColorOpponentInfo : InfoBase
    {
        public int color;
        public long cardId;
        public long exp;
        public int layoutOrder;
        public long limitLevelRarityId;

        public CaptainColorOpponentInfo() {}

        public CaptainColorOpponentInfo(
            int color,
            long cardId,
            long exp,
            int layoutOrder,
            long limitLevelRarityId
        ){
            this.color = color;
            this.cardId = cardId;
            this.exp = exp;
            this.layoutOrder = layoutOrder;
            this.limitLevelRarityId = limitLevelRarityId;

        }

        public override string ToString()
        {
            return "CaptainColorOpponentInfo ( "
                + "color: " + color + ", "
                + "cardId: " + cardId + ", "
                + "exp: " + exp + ", "
                + "layoutOrder: " + layoutOrder + ", "
                + "limitLevelRarityId: " + limitLevelRarityId + ")";
        }
    }
}
