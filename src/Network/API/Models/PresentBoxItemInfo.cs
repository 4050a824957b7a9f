/*
 * Holds only the item type code for a PresentBoxInfo, which uses it for the ItemStorage lookup and
 * TreasureItemType.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PresentBoxItemInfo")]
    public class PresentBoxItemInfo : InfoBase
    {
        public int  itemType;

        public PresentBoxItemInfo()
        {
        }

        public PresentBoxItemInfo(int  itemType)
        {
            this.itemType = itemType;
        }

        public override string ToString()
        {
            return "PresentBoxItemInfo ( " +
                       "itemType: " + this.itemType + ")";
        }
    }
}
