/*
 * Holds card details for a PresentBoxInfo through its cardInfo field. PresentBoxInfo reads cardId
 * for the CardStorage name lookup and for TreasureCardId, while exp and rarityPoint are only
 * carried and printed here.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PresentBoxCardInfo")]
    public class PresentBoxCardInfo : InfoBase
    {
        public long  cardId;
        public int   exp;
        public int   rarityPoint;

        public PresentBoxCardInfo()
        {
        }

        public PresentBoxCardInfo(long  cardId,
                                  int   exp,
                                  int   rarityPoint)
        {
            this.cardId = cardId;
            this.exp = exp;
            this.rarityPoint = rarityPoint;
        }

        public override string ToString()
        {
            return "PresentBoxCardInfo ( " +
                       "cardId: " + this.cardId + ", " +
                       "exp: " + this.exp + ", " +
                       "rarityPoint: " + this.rarityPoint + ")";
        }
    }
}
