/*
 * Data classes that the news list JSON is parsed into: a result code wraps an entry holding the
 * list of NewsInfo items. Each item keeps its fields as received, and its typed properties convert
 * the category and the display window strings on every access.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Enum;

namespace Belretec.Operation.Data {
    public class NewsJson {
        public int resultCode;

        public NewsList entry;

        /// <summary>
        /// The default result code of 0 is what the news manager treats as failure, which is why
        /// the downloader returns a new NewsJson when a fetch fails.
        /// </summary>
        public NewsJson() {
            this.resultCode = 0;
            this.entry = null;
        }
    }

    public class NewsList {

        public List<NewsInfo> newsInfos;
        public NewsList() {}

        public NewsList(List<NewsInfo> newsInfos) {
            this.newsInfos = newsInfos;
        }
    }

    public class NewsInfo {
        /// <summary>
        /// Times must match this pattern exactly, with 24-hour hours and two-digit fields, or
        /// ParseExact throws FormatException.
        /// </summary>
        private static readonly string Format = "yyyy-MM-dd HH:mm:ss";

        public long id;
        public int category;
        public string title;
        public string body;
        public string url;
        public string beginTimeToShow;
        public string endTimeToShow;

        /// <summary>
        /// Casts the raw int without checking it, so values outside NewsCategory still come through
        /// as undefined enum values.
        /// </summary>
        public NewsCategory Category {
            get {
                return (NewsCategory)category;
            }
        }

        public DateTime BeginTimeToShow {
            // Parsed again on each read and never cached, so a list sort reads these properties
            // many times.
            get { return DateTime.ParseExact(beginTimeToShow, Format, System.Globalization.CultureInfo.CurrentCulture); }
        }
        public DateTime EndTimeToShow {
            get { return DateTime.ParseExact(endTimeToShow, Format, System.Globalization.CultureInfo.CurrentCulture); }
        }

        public NewsInfo() {}

        public NewsInfo(long id, int category, string title, string body, string url, string beginTimeToShow, string endTimeToShow) {
            this.id = id;
            this.category = category;
            this.title = title;
            this.body = body;
            this.url = url;
            this.beginTimeToShow = beginTimeToShow;
            this.endTimeToShow = endTimeToShow;
        }
    }
}
