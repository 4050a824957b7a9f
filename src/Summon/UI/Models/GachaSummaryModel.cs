/*
 * Holds the display data for one summon category: its background image path, a detail link and its
 * gacha models. The constructor sets the default background and link first, so SetEventInfo can
 * overwrite them from the event's banner; if the events cache is empty or no banner matches, the
 * defaults remain and an error is logged.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Elrezo;
using UnityEngine;

namespace Belretec.Summon.UI.Models
{
    public class GachaSummaryModel
    {
        private static readonly string DefaultGachaDetailURL = "http://www.summon-studio.example/";
        private static readonly string BackgroundImageDir = "Summon/Parts/{0}/SummonBack/";
        private static readonly string EventBackgroundImagePath = "Summon/Event/{0}/";

        public string summonBackgroundPath;
        public string detailURL;
        public List<GachaModel> gachaModels;

        public GachaSummaryModel(long gachaCategoryId, long eventId, List<GachaData> gachaDataList)
        {
            summonBackgroundPath = DefaultBackgroundPath(gachaCategoryId);
            detailURL = DefaultGachaDetailURL;

            SetGachaModels(gachaCategoryId,eventId, gachaDataList);
            SetEventInfo(eventId);
        }

        private string DefaultBackgroundPath(long gachaCategoryId)
        {
            return BackgroundImageDir.Fmt(gachaCategoryId);
        }

        private void SetGachaModels(long gachaCategoryId, long eventId, List<GachaData> gachaDataList)
        {
            gachaModels = new List<GachaModel>();
            for (var i = 0; i < gachaDataList.Count; i++)
            {
                gachaModels.Add(new GachaModel(gachaCategoryId,eventId, gachaDataList[i]));
            }
            // Lower sortingOrder comes first.
            gachaModels.Sort((x,y)=> (int)(x.sortingOrder - y.sortingOrder));
        }

        private void SetEventInfo(long eventId)
        {
            var allEventsInfoOpt = AllEventsCache.Instance.SafeGet();
            if (allEventsInfoOpt.IsEmpty)
            {
                Debug.LogError("cannot get AllEventInfo from cache");
                return;
            }

            var banners = allEventsInfoOpt.Get().eventInfo.banners;
            // Takes the first banner for this event whose bannerType is 2.
            var banner = banners.Find(info => info.eventId == eventId
                                                && info.bannerType == 2);

            if (banner == null)
            {
                Debug.LogError("cannot found banner");
                return;
            }

            // The banner's linkUrl is appended to a fixed base to form the detail link.
            detailURL = "https://summon-portal.example" + banner.linkUrl;
            // A blank imagePath keeps the category's default background; otherwise it fills the
            // {0} slot of the event background directory.
            if (!banner.imagePath.IsNullOrWhiteSpace())
            {
                summonBackgroundPath = EventBackgroundImagePath.Fmt(banner.imagePath);
            }
        }
    }
}
