using System.Collections.Generic;

using Belretec.Network.API.Models;

namespace Belretec.PresentBox {
    /// <summary>
    /// One page of the present box, received or not: PresentBoxCache reads both lists through it.
    /// </summary>
    public interface IPresentBoxListResponseInfo {
        /// <summary>
        /// The number of presents in this part of the box on the server.
        /// </summary>
        int Count { get; }

        List<PresentBoxInfo> PresentBoxList { get; }
    }

}
