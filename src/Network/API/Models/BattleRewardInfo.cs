/*
 * Holds the treasures granted after a battle and can push the cards and tiles among them into the
 * client caches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleRewardInfo")]
    public class BattleRewardInfo : InfoBase, IOwnedCardUpdatable, IOwnedTileUpdatable
    {
        public List<RewardTreasureInfo> treasureInfos;

        public BattleRewardInfo() {}

        public BattleRewardInfo(
            List<RewardTreasureInfo> treasureInfos
        ){
            this.treasureInfos = treasureInfos;

        }

        public override string ToString()
        {
            return "BattleRewardInfo ( "
                + "treasureInfos: " + treasureInfos + ")";
        }
        /// <summary>
        /// Gathers the non-null owned card and tile entries from every treasure. It then updates
        /// the owned-card cache with the cards, the encyclopedia with their card ids, and the
        /// owned-tile cache with the tiles. Treasures carrying neither are skipped, and an empty
        /// treasure list leads to empty batches.
        /// </summary>
        public void UpdateCache()
        {
            var cards = treasureInfos
                .Where(t => t.ownedCardInfo != null)
                .Select(t => t.ownedCardInfo)
                .ToList();
            var tiles = treasureInfos
                .Where(t => t.ownedTileAppendInfo != null)
                .Select(t => t.ownedTileAppendInfo)
                .ToList();
            this.UpdateOwnedCardCache(cards);
            this.UpdateEncyclopediaCache(cards.ConvertAll(info => info.cardId));
            this.UpdateOwnedTileCache(tiles);
        }
    }
}
