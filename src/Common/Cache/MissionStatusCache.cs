/*
 * Caches mission statuses fetched through the mission API as a dictionary keyed by each status's
 * id. It adds a Count property that can be read before the cache has loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
	[ExpireSpecifiedOClocks(4)]
	public class MissionStatusCache : DictionaryCache<MissionStatusCache, StatusesResponseInfo, MissionStatusInfo>
	{
		/// <summary>
		/// Counts the entries from SafeGetAll and falls back to 0 when nothing is loaded, so
		/// callers need no separate load check.
		/// </summary>
		public int Count
		{
			get
			{
				return SafeGetAll().Map(ms => ms.Count).GetOrElse(0);
			}
		}

		public override Future<StatusesResponseInfo> GetAPI()
		{
			return NetworkMaster.Instance.MissionManager.MissionStatuses();
		}

		protected override RequestInfoBase<StatusesResponseInfo> MakeRequestInfo()
		{
			return NetworkMaster.Instance.MissionManager.makeStatusesRequestInfo();
		}

		protected override long GetKey(MissionStatusInfo value)
		{
			return value.id;
		}

		protected override List<MissionStatusInfo> GetList(StatusesResponseInfo data)
		{
			return data.statuses;
		}
	}
}
