/*
 * Holds a count and a list of present boxes, and exposes both through read-only properties that
 * match the IPresentBoxListResponseInfo interface the class declares.
 */
using System.Collections.Generic;

using Belretec.PresentBox;

namespace Belretec.Network.API.Models.Responses {
    [InfoType("UnopenBoxListResponseInfo")]
    public class UnopenBoxListResponseInfo : ResponseInfoBase, IPresentBoxListResponseInfo {
        public int                    count;
        public List<PresentBoxInfo>  presentBoxList;

        public UnopenBoxListResponseInfo() {
        }

        public UnopenBoxListResponseInfo(int count, List<PresentBoxInfo> presentBoxList) {
            this.count          = count;
            this.presentBoxList = presentBoxList;
        }

        /// <summary>
        /// The list is passed to string.Concat as an object, so the output shows the list's type
        /// name rather than its items.
        /// </summary>
        public override string ToString() {
            return string.Concat("UnopenBoxListResponseInfo ( ",
                                                               "count: ",          count,
                                                               ", presentBoxList: ",
                                                                                   presentBoxList,
                                                               ")"                 );
        }

        /// <summary>
        /// Returns the stored count field, which nothing here computes from or checks against
        /// presentBoxList.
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
