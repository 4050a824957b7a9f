/*
 * Carries the treasures granted by a gacha pull, and through UpdateCache pushes any owned cards
 * and tiles among them into the client caches and the encyclopedia.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models
{
    [InfoType("GachaTreasureInfo")]
    public class GachaTreasureInfo : InfoBase, IEncyclopediaUpdatable, IOwnedCardUpdatable, IOwnedTileUpdatable
    {
        // Extended variable
        public List<RewardTreasureInfo> treasureInfos;

        public GachaTreasureInfo()
        {
        }

        public GachaTreasureInfo(List<RewardTreasureInfo> treasureInfos)
        {
            this.treasureInfos = treasureInfos;
        }

        public override string ToString()
        {
            return $"GachaTreasureInfo ( " +
                $"treasureInfos: {treasureInfos}"+
                ")";
        }

        /// <summary>
        /// Builds separate card and tile lists, skipping treasures that lack each kind, so a
        /// treasure holding both lands in both lists; LINQ's Where throws if treasureInfos is null.
        /// </summary>
        public void UpdateCache()
        {
            var ownedCardInfos = treasureInfos
                .Where(t => t.ownedCardInfo != null)
                .Select(t => t.ownedCardInfo)
                .ToList();
            
            var ownedTileInfos = treasureInfos
                .Where(t => t.ownedTileAppendInfo != null)
                .Select(t => t.ownedTileAppendInfo)
                .ToList();
            
            // update card cache & encyclopedia
            this.UpdateOwnedCardCache(ownedCardInfos);
            // The encyclopedia gets only card ids taken from the same filtered list, so it covers
            // exactly the cards just cached.
            this.UpdateEncyclopediaCache(ownedCardInfos.ConvertAll(info => info.cardId));
            
            // update tile cache
            this.UpdateOwnedTileCache(ownedTileInfos);
        }
    }
}
