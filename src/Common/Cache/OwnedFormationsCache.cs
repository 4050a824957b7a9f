/*
 * Singleton cache of owned formations. It carries no expiry attribute, so the policy search
 * reaches BaseCache's NoExpire, and the data is refetched only when missing or marked dirty.
 */
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
    public class OwnedFormationsCache : BaseCache<OwnedFormationsCache,OwnedFormationsResponseInfo>
    {
        public override Future<OwnedFormationsResponseInfo> GetAPI() {
            return NetworkMaster.Instance.BattleRestManager.OwnedFormations();
        }

        protected override RequestInfoBase<OwnedFormationsResponseInfo> MakeRequestInfo() {
            return NetworkMaster.Instance.BattleRestManager.makeOwnedFormationsRequestInfo();
        }
    }
}
