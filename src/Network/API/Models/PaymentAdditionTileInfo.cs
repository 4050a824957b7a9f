/*
 * Holds only the tile id for a PaymentAdditionInfo, referenced from its tileInfo field, and prints
 * that single value in ToString.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PaymentAdditionTileInfo")]
    public class PaymentAdditionTileInfo : InfoBase
    {
        public long  tileId;

        public PaymentAdditionTileInfo()
        {
        }

        public PaymentAdditionTileInfo(long  tileId)
        {
            this.tileId = tileId;
        }

        public override string ToString()
        {
            return "PaymentAdditionTileInfo ( " +
                       "tileId: " + this.tileId + ")";
        }
    }
}
