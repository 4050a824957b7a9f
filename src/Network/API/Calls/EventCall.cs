/*
 * Reads event data with GET only: all events, battle event records, and the ranking of one event
 * whose id is appended to the path. Each make method returns a request-info object built from the
 * same arguments as its GET and sends nothing.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
namespace Belretec.Network.API.Calls
{
    public class EventCall
    {
        private BelretecClient client;
        public EventCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<AllEventsResponseInfo> AllEvents()
        {
            return client.Get<AllEventsResponseInfo>("/api/event/all_events");
        }
        public AllEventsRequestInfo makeAllEventsRequestInfo()
        {
            return new AllEventsRequestInfo();
        }
        public APIRequest<BattleEventRecordsResponseInfo> BattleEventRecords()
        {
            return client.Get<BattleEventRecordsResponseInfo>("/api/event/battle_event_records");
        }
        public BattleEventRecordsRequestInfo makeBattleEventRecordsRequestInfo()
        {
            return new BattleEventRecordsRequestInfo();
        }
        public APIRequest<BattleEventRankingResponseInfo> BattleEventRanking(long eventId)
        {
            // String concatenation formats the long directly: eventId 5 gives
            // "/api/event/battle_event_ranking/5".
            return client.Get<BattleEventRankingResponseInfo>("/api/event/battle_event_ranking/" + eventId);
        }
        public BattleEventRankingRequestInfo makeBattleEventRankingRequestInfo(long eventId)
        {
            return new BattleEventRankingRequestInfo(eventId);
        }
    }
}
