/*
 * Defines a paged request tied to NewsListResponseInfo, with a category selector and a window
 * given by a start offset and a count. The empty constructor leaves all three at 0.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    /// <summary>
    /// ニュースの配下でリソースを指定するクラス.
    /// </summary>
    [InfoType("NewsListRequestInfo")]
    public class NewsListRequestInfo : RequestInfoBase<NewsListResponseInfo>
    {
        /// <summary>
        /// News include Info type
        /// 1:[NewsInfo] include
        /// others: unused.
        /// </summary>
        public int  category;

        /// <summary>
        /// リソース取得開始ポイント
        /// 引数はオフセットとして使われる
        /// </summary>
        public int  start;

        /// <summary>
        /// リソースの取得数
        /// 0を渡すと全件取得
        /// </summary>
        public int  count;

        public NewsListRequestInfo() {
        }

        /// <summary>
        /// Arguments map one to one onto the fields. For example, (1, 20, 10) asks category 1 for
        /// 10 entries starting at offset 20.
        /// </summary>
        public NewsListRequestInfo(int  category, int start, int count) {
            this.category = category;
            this.start = start;
            this.count = count;
        }

        public override string ToString()
        {
            return "NewsListRequestInfo ( category: " + category + ", " + "start: " + start + ", " + "count: " + count + ")";
        }
    }
}
