/*
 * Singleton cache of the all-events response, which goes stale one hour after each successful
 * update; both the coroutine fetch and the batched request come from the network master's event
 * manager.
 */
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
    [ExpireInOnHourAttribute]
    public class AllEventsCache : BaseCache<AllEventsCache, AllEventsResponseInfo>
    {
        public override Future<AllEventsResponseInfo> GetAPI() {
            return NetworkMaster.Instance.EventManager.AllEvents();
        }

        protected override RequestInfoBase<AllEventsResponseInfo> MakeRequestInfo() {
            return NetworkMaster.Instance.EventManager.makeAllEventsRequestInfo();
        }
    }
}
