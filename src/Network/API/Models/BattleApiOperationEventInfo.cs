/*
 * A battle API event that adds a list of operations and an integer prevHash to the base id and
 * apiEventType.
 */
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleApiOperationEventInfo")]
    public class BattleApiOperationEventInfo : BattleApiEventInfo
    {
        public List<OperationInfo> operations;
        public int prevHash;

        public BattleApiOperationEventInfo()
        {
        }

        public BattleApiOperationEventInfo(long id, int apiEventType, List<OperationInfo> operations, int prevHash) : base(id, apiEventType)
        {
            // operations is stored by reference, and prevHash is kept as given; nothing here
            // computes or checks prevHash.
            this.operations = operations;
            this.prevHash = prevHash;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // operations is printed through the list's own ToString.
            builder.Append("BattleApiOperationEventInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", apiEventType: ").Append(apiEventType)
                        .Append(", operations: ").Append(operations)
                        .Append(", prevHash: ").Append(prevHash)
                    .Append(")");
            return builder.ToString();
        }

    }
}
