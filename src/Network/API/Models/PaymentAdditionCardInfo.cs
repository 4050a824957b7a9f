/*
 * Holds card data for a PaymentAdditionInfo through its cardInfo field: the card id plus exp and
 * rarityPoint values. It is filled either empty then field by field or from all three values at
 * once, and ToString lists them as text.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PaymentAdditionCardInfo")]
    public class PaymentAdditionCardInfo : InfoBase
    {
        public long  cardId;
        public int   exp;
        public int   rarityPoint;

        public PaymentAdditionCardInfo()
        {
        }

        public PaymentAdditionCardInfo(long  cardId,
                                       int   exp,
                                       int   rarityPoint)
        {
            this.cardId = cardId;
            this.exp = exp;
            this.rarityPoint = rarityPoint;
        }

        public override string ToString()
        {
            return "PaymentAdditionCardInfo ( " +
                       "cardId: " + this.cardId + ", " +
                       "exp: " + this.exp + ", " +
                       "rarityPoint: " + this.rarityPoint + ")";
        }
    }
}
