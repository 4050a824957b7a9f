/*
 * Assigns one owned card to one color slot of a deck. DeckInfo looks these entries up by color to
 * build its per-color card list and its initial placements.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("DeckCardInfo")]
    public class DeckCardInfo : InfoBase
    {
        public int color;
        public long ownedCardId;

        public DeckCardInfo() {}

        public DeckCardInfo(
            int color,
            long ownedCardId
        ){
            this.color = color;
            this.ownedCardId = ownedCardId;

        }

        public override string ToString()
        {
            return "DeckCardInfo ( "
                + "color: " + color + ", "
                + "ownedCardId: " + ownedCardId + ")";
        }
    }
}
