/*
 * Places one of the player's own cards as a captain, by color and layout order. ownedCardId refers
 * to an owned card rather than a card id, unlike the opponent form.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("CaptainColorSelfInfo")]
    public class CaptainColorSelfInfo : InfoBase
    {
        public int color;
        public long ownedCardId;
        public int layoutOrder;

        public CaptainColorSelfInfo() {}

        public CaptainColorSelfInfo(
            int color,
            long ownedCardId,
            int layoutOrder
        ){
            this.color = color;
            this.ownedCardId = ownedCardId;
            this.layoutOrder = layoutOrder;

        }

        public override string ToString()
        {
            return "CaptainColorSelfInfo ( "
                + "color: " + color + ", "
                + "ownedCardId: " + ownedCardId + ", "
                + "layoutOrder: " + layoutOrder + ")";
        }
    }
}
