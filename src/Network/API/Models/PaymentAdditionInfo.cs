/*
 * Describes one extra grant attached to a PaymentItemInfo, which keeps these in its additions
 * list. treasureType and quantity give the kind and count, alongside three detail parts, one each
 * for a card, a tile and an item. The class itself does not check which part matches treasureType.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PaymentAdditionInfo")]
    public class PaymentAdditionInfo : InfoBase
    {
        public int                    treasureType;
        public int                    quantity;
        public string                 message;
        public int                    remainingCount;
        public PaymentAdditionCardInfo  cardInfo;
        public PaymentAdditionTileInfo  tileInfo;
        public PaymentAdditionItemInfo  itemInfo;

        public PaymentAdditionInfo()
        {
        }

        public PaymentAdditionInfo(int                    treasureType,
                                   int                    quantity,
                                   string                 message,
                                   int                    remainingCount,
                                   PaymentAdditionCardInfo  cardInfo,
                                   PaymentAdditionTileInfo  tileInfo,
                                   PaymentAdditionItemInfo  itemInfo)
        {
            this.treasureType = treasureType;
            this.quantity = quantity;
            this.message = message;
            this.remainingCount = remainingCount;
            this.cardInfo = cardInfo;
            this.tileInfo = tileInfo;
            this.itemInfo = itemInfo;
        }

        public override string ToString()
        {
            // Concatenating a null detail part adds nothing, so unused parts print as empty slots,
            // for example "tileInfo: , ".
            return "PaymentAdditionInfo ( " +
                       "treasureType: " + this.treasureType + ", " +
                       "quantity: " + this.quantity + ", " +
                       "message: " + this.message + ", " +
                       "remainingCount: " + this.remainingCount + ", " +
                       "cardInfo: " + this.cardInfo + ", " +
                       "tileInfo: " + this.tileInfo + ", " +
                       "itemInfo: " + this.itemInfo + ")";
        }
    }
}
