/*
 * Wraps the treasure list from a battle or stage reward. Both response constructors just take the
 * list from the response. UpdateCache writes the cards and tile items it contains into the
 * owned-card, encyclopedia and owned-tile caches.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;

namespace Belretec.Battle
{
    // リザルトで取得したトレジャー情報
    public class BattleRewardModel : IOwnedCardUpdatable, IOwnedTileUpdatable
    {
        public List<RewardTreasureInfo> treasureInfos;
        protected BattleRewardModel() { }

        public BattleRewardModel(List<RewardTreasureInfo> treasureInfos)
        {
            this.treasureInfos = treasureInfos;
        }

        public BattleRewardModel(BattleRewardInfo info)
        {
            treasureInfos = info.treasureInfos;
        }

        public BattleRewardModel(StageRewardInfo info)
        {
            treasureInfos = info.treasureInfos;
        }

        public override string ToString()
        {
            return $"BattleRewardModel ( treasureInfos: {treasureInfos})";
        }

        public void UpdateCache()
        {
            // A treasure may carry a card, a tile item, both or neither, so nulls are filtered out
            // and only present items reach the caches.
            var tempOwnedCardInfoList = treasureInfos.Where(t => t.ownedCardInfo != null).Select(t => t.ownedCardInfo).ToList();
            var tempOwnedTileAppendInfoList = treasureInfos.Where(t => t.ownedTileAppendInfo != null).Select(t => t.ownedTileAppendInfo).ToList();
            this.UpdateOwnedCardCache(tempOwnedCardInfoList);
            // The same cards are registered in the encyclopedia by cardId, so each card obtained
            // is also recorded there.
            this.UpdateEncyclopediaCache(tempOwnedCardInfoList.ConvertAll(info => info.cardId));
            this.UpdateOwnedTileCache(tempOwnedTileAppendInfoList);
        }

        /// <summary>
        /// A reward with no treasure list counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return treasureInfos.IsNullOrEmpty();
        }
    }
}
