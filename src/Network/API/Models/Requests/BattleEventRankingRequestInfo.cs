/*
 * Defines a request carrying a single eventId, tied through its generic base to
 * BattleEventRankingResponseInfo. The empty constructor leaves eventId at 0 until it is assigned.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("BattleEventRankingRequestInfo")]
    public class BattleEventRankingRequestInfo : RequestInfoBase<BattleEventRankingResponseInfo>
    {
        public long     eventId;

        public BattleEventRankingRequestInfo()
        {
        }

        public BattleEventRankingRequestInfo(long     eventId)
        {
            this.eventId = eventId;
        }

        public override string ToString()
        {
            return "BattleEventRankingRequestInfo ( " +
                       "eventId: " + this.eventId + ")";
        }
    }
}
