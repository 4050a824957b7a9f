/*
 * Builds the list of summon categories shown at the entrance from the events cache and the gacha
 * family storage. Limited gacha infos available now select the active families, and per category
 * the family with the highest priority wins. Each winner becomes a GachaCategoryModel carrying the
 * event id of its limited gacha info, and the list is sorted by sortingOrder.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Summon.UI.Models
{
    public class GachaEntranceModel
    {
        /// <summary>
        /// Equals the earliest DateTime; used as the fallback start date and as the starting point
        /// when searching for the latest category.
        /// </summary>
        public static readonly DateTime MinimumStartDate = new DateTime(1, 1, 1);
        
        public List<GachaCategoryModel> categoryList;

        public GachaEntranceModel()
        {
            categoryList = new List<GachaCategoryModel>();

            var limitedGachaInfoList = GetActiveLimitedGachaInfoList();
            var gachaFamilyList = GetActiveGachaFamilyList(limitedGachaInfoList);
            
            var gachaCategoryIdDic = new Dictionary<long, GachaFamilyData>();

            for (var i = 0; i < gachaFamilyList.Count; i++)
            {
                var gachaCategoryId = gachaFamilyList[i].gachaCategoryId;
                // Replacement needs a strictly higher priority, so among equal priorities the
                // family seen first stays; e.g. priorities 5, 2, 5 in one category keep the first
                // 5.
                if (gachaCategoryIdDic.ContainsKey(gachaCategoryId))
                {
                    var currentPriority = gachaCategoryIdDic[gachaCategoryId].priority;
                    if (currentPriority < gachaFamilyList[i].priority)
                    {
                        gachaCategoryIdDic[gachaCategoryId] = gachaFamilyList[i];
                    }
                }
                else
                {
                    gachaCategoryIdDic.Add(gachaCategoryId, gachaFamilyList[i]);
                }
            }

            foreach (var kv in gachaCategoryIdDic)
            {
                // Every family here passed the Exists filter in GetActiveGachaFamilyList, so a
                // matching info is found.
                var limitedGacha = limitedGachaInfoList.Find(info => info.gachaFamilyId == kv.Value.id);
                categoryList.Add(new GachaCategoryModel(kv.Value, limitedGacha.eventId));
            }
            
            // Dictionary enumeration order is not defined and List.Sort is not stable, so
            // categories with equal sortingOrder have no set order.
            categoryList.Sort((x, y) => (int) (x.sortingOrder - y.sortingOrder));
        }

        private List<GachaFamilyData> GetActiveGachaFamilyList(List<LimitedGachaInfo> limitedGachaInfoList)
        {
            var gachaFamilyList = GachaFamilyStorage.Instance.GetAll();
            return gachaFamilyList.FindAll(gachaFamilyData => limitedGachaInfoList.Exists
            (limitedGachaInfo => limitedGachaInfo.gachaFamilyId == gachaFamilyData.id));
        }

        private List<LimitedGachaInfo> GetActiveLimitedGachaInfoList()
        {
            var allEventsInfoOpt = AllEventsCache.Instance.SafeGet();
            // With an empty events cache there are no active infos, so categoryList ends up empty.
            if (allEventsInfoOpt.IsEmpty)
            {
                return new List<LimitedGachaInfo>();
            }
            
            var now = TimeUtility.GetNow();
            return allEventsInfoOpt.Get().eventInfo.AvailableLimitedGachas(now);
        }
    }
}
