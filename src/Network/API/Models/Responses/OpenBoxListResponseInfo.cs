/*
 * Holds one page of received presents and exposes it through IPresentBoxListResponseInfo, whose
 * Count and PresentBoxList properties simply return the count and presentBoxList fields.
 */
using System.Collections.Generic;

using Belretec.PresentBox;

namespace Belretec.Network.API.Models.Responses {
    [InfoType("OpenBoxListResponseInfo")]
    public class OpenBoxListResponseInfo : ResponseInfoBase, IPresentBoxListResponseInfo {
        /// <summary>
        /// The number of received presents on the server, not the length of this page.
        /// </summary>
        public int                    count;
        public List<PresentBoxInfo>  presentBoxList;

        public OpenBoxListResponseInfo() {
        }

        public OpenBoxListResponseInfo(int count, List<PresentBoxInfo> presentBoxList) {
            this.count          = count;
            this.presentBoxList = presentBoxList;
        }

        /// <summary>
        /// string.Concat with objects turns count into text and a null presentBoxList into an empty
        /// string, while a non-null list prints as its type name.
        /// </summary>
        public override string ToString() {
            return string.Concat("OpenBoxListResponseInfo ( ",
                                                             "count: ",          count,
                                                             ", presentBoxList: ",
                                                                                 presentBoxList,
                                                             ")"                 );
        }

        /// <summary>
        /// Read-only views for PresentBoxCache; the public fields can still be set directly.
        /// </summary>
        public int Count {
            get {
                return count;
            }
        }

        public List<PresentBoxInfo> PresentBoxList {
            get {
                return presentBoxList;
            }
        }
    }

}
