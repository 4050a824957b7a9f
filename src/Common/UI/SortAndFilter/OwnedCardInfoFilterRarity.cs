/*
 * A filter that matches owned cards whose card data has one given rarity id. Each instance carries
 * its own FilterEnum id, so one class serves several rarity buttons, and it picks its icon from
 * the rarity id.
 */
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Elrezo;
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoFilterRarity : Filter<OwnedCardInfo>
    {
        private FilterEnum filterId;
        private long rarityId;

        public OwnedCardInfoFilterRarity(FilterEnum filterId, long rarityId) : base()
        {
            this.filterId = filterId;
            this.rarityId = rarityId;
        }

        public override FilterEnum Id { get { return filterId; } }

        public override bool DefaultEnabled => true;

        public override bool ApplyFilter(OwnedCardInfo t)
        {
            // Missing card data maps to -1, so the card fails the match for any positive rarity
            // id.
            return rarityId == t.CardData.Map((card) => card.rarityId).GetOrElse(-1);
        }

        public override Sprite GetIconSprite(FilterAssets filterAssets)
        {
            // Ids 1 to 5 map to icons, and any other id yields no sprite.
            switch (rarityId)
            {
                case 1: return filterAssets.rarityNormal;
                case 2: return filterAssets.rarityRare;
                case 3: return filterAssets.raritySuperRare;
                case 4: return filterAssets.rarityUltraRare;
                case 5: return filterAssets.rarityLegend;
            }

            return null;
        }
    }
}
