/*
 * Holds only the item type code for a PaymentAdditionInfo, referenced from its itemInfo field, and
 * prints that single value in ToString.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PaymentAdditionItemInfo")]
    public class PaymentAdditionItemInfo : InfoBase
    {
        public int  itemType;

        public PaymentAdditionItemInfo()
        {
        }

        public PaymentAdditionItemInfo(int  itemType)
        {
            this.itemType = itemType;
        }

        public override string ToString()
        {
            return "PaymentAdditionItemInfo ( " +
                       "itemType: " + this.itemType + ")";
        }
    }
}
