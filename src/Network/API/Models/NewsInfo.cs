/*
 * Describes one news item: id, category code, title, body, link and the time window in which it is
 * to be shown. The category arrives as a raw int and is exposed as a NewsCategory through a cast.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("NewsInfo")]
    public class NewsInfo : InfoBase
    {
        // Extended variable
        public long id;
        public int category;
        public string title;
        public string body;
        public string url;
        public DateTime beginTimeToShow;
        public DateTime endTimeToShow;

        public NewsInfo()
        {
        }

        public NewsInfo(long id, int category, string title, string body, string url, DateTime beginTimeToShow, DateTime endTimeToShow)
        {
            this.id = id;
            this.category = category;
            this.title = title;
            this.body = body;
            this.url = url;
            this.beginTimeToShow = beginTimeToShow;
            this.endTimeToShow = endTimeToShow;
        }

        public override string ToString()
        {
            return $"NewsInfo ( " +
                $"id: {id}, " +
                $"category: {category}, " +
                $"title: {title}, " +
                $"body: {body}, " +
                $"url: {url}, " +
                $"beginTimeToShow: {beginTimeToShow}, " +
                $"endTimeToShow: {endTimeToShow}"+
                ")";
        }

        /// <summary>
        /// The cast does no range check, so a code with no matching NewsCategory member still
        /// converts, to an undefined enum value.
        /// </summary>
        public NewsCategory Category => (NewsCategory) category;
    }
}
