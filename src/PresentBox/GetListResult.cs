/*
 * Holds one page of present box ids, together with the current page number and a maximum page that
 * may be null.
 */
using System.Collections.Generic;

namespace Belretec.PresentBox
{
    public class GetListResult
    {
        public GetListResult(List<long> presentBoxIds, int currentPage, int? maxPage)
        {
            PresentBoxIds = presentBoxIds;
            CurrentPage = currentPage;
            MaxPage = maxPage;
        }

        public List<long> PresentBoxIds { get; protected set; }
        public int CurrentPage { get; protected set; }
        public int? MaxPage { get; protected set; }
    }
}
