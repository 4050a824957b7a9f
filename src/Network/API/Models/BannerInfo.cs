/*
 * Describes a banner with an id, the id of the event it refers to, an integer type, display text,
 * a link, an image path, a date window and an extension string. Its EventInfo property resolves
 * eventId against the shared AllEventsCache on every read. AllEventInfo combines that lookup with
 * the date window to pick live battle-event banners.
 */
using System;
using System.Text;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Network.API.Models
{
    [InfoType("BannerInfo")]
    public class BannerInfo : InfoBase
    {
        public long id;
        public long eventId;
        public int bannerType;
        public string overlayText;
        public string linkUrl;
        public string imagePath;
        /// <summary>
        /// startDate and endDate bound the window that AllEventInfo.AvailableBanners checks, with
        /// both ends inclusive.
        /// </summary>
        public DateTime startDate;
        public DateTime endDate;
        public string extension;

        /// <summary>
        /// The kinds of banner, as the values of bannerType (Belretec.Common.Enum.BannerType).
        /// </summary>
        public static class BannerType
        {
            /// <summary>
            /// These constants use the full enum path because, inside BannerInfo, the bare name
            /// BannerType refers to this nested class.
            /// </summary>
            public const int None = (int)Belretec.Common.Enum.BannerType.Notice;
            public const int BattleOpen = (int)Belretec.Common.Enum.BannerType.BattleEvent;
            public const int GachaOpen = (int)Belretec.Common.Enum.BannerType.GachaEvent;
            public const int BattleInquiry = (int)Belretec.Common.Enum.BannerType.BattleSpecialRewardEvent;
            public const int WebBannerSecure = (int)Belretec.Common.Enum.BannerType.External;
        }

        public EventInfo EventInfo
        {
            get
            {
                // Each read queries the cache singleton again; the result is not stored on the
                // banner.
                var allEventsInfoOpt = AllEventsCache.Instance.SafeGet();
                if (allEventsInfoOpt.IsEmpty)
                {
                    // An empty cache yields null, which AllEventInfo.AvailableBattleEvents filters
                    // out.
                    return null;
                }
                // Searches the cached events, not any AllEventInfo that holds this banner;
                // List.Find returns null when no event has this eventId.
                return allEventsInfoOpt.Get().eventInfo.events.Find((eventInfo) => eventInfo.id == this.eventId);
            }
        }

        public BannerInfo()
        {
        }

        public BannerInfo(long id, long eventId, int bannerType, string overlayText, string linkUrl, string imagePath, DateTime startDate, DateTime endDate, string extension)
        {
            this.id = id;
            this.eventId = eventId;
            this.bannerType = bannerType;
            this.overlayText = overlayText;
            this.linkUrl = linkUrl;
            this.imagePath = imagePath;
            this.startDate = startDate;
            this.endDate = endDate;
            this.extension = extension;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("BannerInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", eventId: ").Append(eventId)
                        .Append(", bannerType: ").Append(bannerType)
                        .Append(", overlayText: ").Append(overlayText)
                        .Append(", linkUrl: ").Append(linkUrl)
                        .Append(", imagePath: ").Append(imagePath)
                        .Append(", startDate: ").Append(startDate)
                        .Append(", endDate: ").Append(endDate)
                        .Append(", extension: ").Append(extension)
                    .Append(")");
            return builder.ToString();
        }

    }
}
