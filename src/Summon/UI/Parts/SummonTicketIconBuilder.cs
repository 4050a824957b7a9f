/*
 * For item-cost gachas, adds a thumbnail of the required item as this object's first child and
 * shows the owned quantity from OwnedItemsCache; other treasure types are left untouched.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Summon.UI.Models;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Parts
{
    public class SummonTicketIconBuilder : MonoBehaviour
    {
        [SerializeField] private ThumbnailTreasureBuilder thumbnailTreasurePrefab;
        [SerializeField] private Text quantityText;

        public void Init(GachaModel gachaModel)
        {
            if (gachaModel.treasureType != (int)Common.Enum.TreasureEnum.Item)
            {
                return;
            }
            // An item the player does not own falls back to quantity 0, so the icon still appears,
            // showing "x0".
            var ticket = OwnedItemsCache.Instance.SafeGetById(gachaModel.itemType).GetOrElse(new OwnedItemInfo(gachaModel.itemType, 0));
            var parent = gameObject.transform as RectTransform;
            var builder = Instantiate(thumbnailTreasurePrefab);
            builder.transform.SetParent(parent,false);
            // Placing it first puts the thumbnail ahead of the existing children in draw and
            // layout order.
            builder.transform.SetAsFirstSibling();
            builder.gameObject.SetActive(true);
            builder.Build(ticket);
            // The "#,0" format adds thousands separators, so 1234 shows as "x1,234" and 0 as "x0".
            quantityText.text = "x{0:#,0}".Fmt(ticket.quantity);

        }
    }
}
