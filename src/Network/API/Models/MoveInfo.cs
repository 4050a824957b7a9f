/*
 * An OperationInfo whose content is a list of swaps; the list reference is stored as passed, and
 * ToString prints the list object rather than each swap.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("MoveInfo")]
    public class MoveInfo : OperationInfo
    {
        // Extended variable
        public List<SwapInfo> swaps;

        public MoveInfo()
        {
        }

        public MoveInfo(List<SwapInfo> swaps)
        {
            this.swaps = swaps;
        }

        public override string ToString()
        {
            return $"MoveInfo ( " +
                $"swaps: {swaps}"+
                ")";
        }
    }
}
