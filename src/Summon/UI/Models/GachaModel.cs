/*
 * Describes one gacha within a category: its cost, treasure type and draw limit copied from
 * GachaData, plus its event id. IsAvailable(now) asks whether that event is running at the given
 * time, and IsAvailable() whether draws remain under the limit. GetBuyableCount takes the smaller
 * of what the player can afford, per the user status or owned items cache, and what remains.
 */
using System;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;

namespace Belretec.Summon.UI.Models
{
    public class GachaModel
    {
        public long gachaId;

        public long gachaCategoryId;
        public int treasureType;
        public int itemType;

        public int cost;

        public int limitCount;
        public long sortingOrder;
        public int summonTotal;

        /// <summary>
        /// Private; only IsAvailable(DateTime) uses it, to match against the events available at
        /// that time.
        /// </summary>
        private long eventId;

        public GachaModel(long gachaCategoryId, long eventId, GachaData gachaData)
        {
            this.gachaCategoryId = gachaCategoryId;
            
            gachaId = gachaData.id;
            treasureType = gachaData.treasureType;
            itemType = gachaData.itemType;
            cost = gachaData.cost;
            limitCount = gachaData.limitCount;
            sortingOrder = gachaData.sortingOrder;
            summonTotal = gachaData.total;

            this.eventId = eventId;
        }
        
        /// <summary>
        /// ガチャが引ける条件が満たされているか
        /// </summary>
        public bool IsAvailable(DateTime now)
        {
            // An empty events cache makes the gacha unavailable at any time.
            var allEventsInfoOpt = AllEventsCache.Instance.SafeGet();
            if (allEventsInfoOpt.IsEmpty)
            {
                return false;
            }

            var availableEvents = allEventsInfoOpt.Get().eventInfo.AvailableEvents(now);
            return availableEvents.Exists(ev => ev.id == eventId);
        }
        
        /// <summary>
        /// ガチャが引ける条件が満たされているか
        /// 所持数が0の限定チケットを消費して引く恒常がある
        /// そのためここでは考慮しない
        /// </summary>
        public bool IsAvailable()
        {
            return GetRemainingCount() > 0;
        }

        public bool CanBuy()
        {
            return GetBuyableCount() > 0;
        }

        public int GetBuyableCount()
        {
            // Example: limitCount 10 with 7 bought leaves 3, and 1500 gems at cost 300 afford 5,
            // so 3 is returned.
            return UnityEngine.Mathf.Min(GetBuyableCountByTreasure(), GetRemainingCount());
        }

        private int GetRemainingCount()
        {
            // A negative limitCount means no limit; returning Int32.MaxValue makes GetBuyableCount
            // depend only on the treasure.
            if (limitCount < 0)
            {
                //無限回引ける場合
                return Int32.MaxValue;
            }
            
            var gachaStatus = GachaStatusesCache.Instance.SafeGetById(gachaId);
            // A gacha without a status entry counts as never bought, and the Max below turns a
            // bought count above the limit into 0 remaining.
            var bought = gachaStatus.Map(status => status.count).GetOrElse(0);
            var remaining = limitCount - bought;
            return UnityEngine.Mathf.Max(0, remaining);
        }

        private int GetBuyableCountByTreasure()
        {
            switch ((TreasureEnum) treasureType)
            {
                case TreasureEnum.Gem:
                case TreasureEnum.Gold:
                case TreasureEnum.Ration:
                    var userStatusOpt = UserStatusCache.Instance.SafeGet();
                    if (userStatusOpt.IsEmpty)
                    {
                        UnityEngine.Debug.LogError("cannot get UserStatus");
                        return 0;
                    }
                    var treasure = userStatusOpt.Get().userStatusInfo.userTreasureInfo;
                    var have = treasure.GetByEnum((TreasureEnum) treasureType);
                    // cost must be positive here; integer division rounds down, so 1499 gems at
                    // cost 300 give 4.
                    return have / cost;
                
                case TreasureEnum.Item:
                    var ownedItemOpt = OwnedItemsCache.Instance.SafeGetById(itemType);
                    // An item not in the owned items cache counts as zero owned.
                    if (ownedItemOpt.IsEmpty)
                    {
                        return 0;
                    }
                    return ownedItemOpt.Get().quantity / cost;
                

                // Any other treasure type can't be bought.
                default:
                    return 0;
            }
        }
    }
}
