/*
 * Builds an EventCall on the given client and exposes three event endpoints: all events, battle
 * event records and a battle event ranking for one event id. Each request is issued with
 * Call(false) and returned as a Future. The make methods return the matching request object from
 * EventCall without issuing it. The ranking request is keyed by the same eventId argument.
 */
using Elrezo.Concurrent;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models.Requests;

namespace Belretec.Network
{
    public class EventManager
    {
        private BelretecClient client;
        private EventCall eventCall;

        public EventManager(BelretecClient client)
        {
            this.client  = client;
            // Every method of this manager goes through this single EventCall instance.
            eventCall = new EventCall(this.client);
        }

        public Future<AllEventsResponseInfo> AllEvents()
        {
            return eventCall.AllEvents()
                .Call(false);
        }

        public AllEventsRequestInfo makeAllEventsRequestInfo()
        {
            return eventCall.makeAllEventsRequestInfo();
        }

        public Future<BattleEventRecordsResponseInfo> BattleEventRecords()
        {
            return eventCall.BattleEventRecords()
                .Call(false);
        }

        public BattleEventRecordsRequestInfo makeBattleEventRecordsRequestInfo()
        {
            return eventCall.makeBattleEventRecordsRequestInfo();
        }

        public Future<BattleEventRankingResponseInfo> BattleEventRanking(long eventId)
        {
            // The eventId is forwarded as given, with no check on its value before the request is
            // issued.
            return eventCall.BattleEventRanking(eventId)
                .Call(false);
        }

        public BattleEventRankingRequestInfo makeBattleEventRankingRequestInfo(long eventId)
        {
            return eventCall.makeBattleEventRankingRequestInfo(eventId);
        }
    }
}
