/*
 * Caches gacha statuses from the gacha API as a dictionary keyed by gachaId and accepts
 * single-status patches through the extension's accessor interface. A patch edits the response
 * list held in the inherited info field and then calls AfterUpdate. The interface entry point
 * raises OnOverwrite only after that, so subscribers read data that is already updated.
 */
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
	public class GachaStatusesCache : DictionaryCache<GachaStatusesCache, GachaStatusesResponseInfo, GachaStatusInfo>, GachaStatusUpdatableExtension.IUpdateAccessor
	{
		public delegate void OverwriteEventHandler();

		/// <summary>
		/// Carries no arguments, so listeners must read the cache again to see what changed.
		/// </summary>
		public event OverwriteEventHandler OnOverwrite;

		public override Future<GachaStatusesResponseInfo> GetAPI()
		{
			return NetworkMaster.Instance.GachaManager.GachaStatuses();
		}

		protected override RequestInfoBase<GachaStatusesResponseInfo> MakeRequestInfo()
		{
			return NetworkMaster.Instance.GachaManager.makeGachaStatusesRequestInfo();
		}

		protected override long GetKey(GachaStatusInfo value)
		{
			return value.gachaId;
		}

		protected override List<GachaStatusInfo> GetList(GachaStatusesResponseInfo data)
		{
			return data.gachaStatuses;
		}

		void GachaStatusUpdatableExtension.IUpdateAccessor.Overwrite(GachaStatusInfo newStatusInfo)
		{
			Overwrite(newStatusInfo);
			if (OnOverwrite != null)
			{
				OnOverwrite();
			}
		}

		/// <summary>
		/// An unloaded cache is replaced with an empty response, so the first patch creates it. The
		/// entry with the same gachaId is removed and the new one appended, which moves a replaced
		/// status to the end. Example: [1, 2, 3] patched with gacha 2 gives [1, 3, 2'].
		/// </summary>
		private void Overwrite(GachaStatusInfo newStatusInfo)
		{
			if (IsInvalid())
			{
				info = new GachaStatusesResponseInfo(new List<GachaStatusInfo>());
			}

			GachaStatusInfo statusInfo = info.gachaStatuses.Find((GachaStatusInfo info) => info.gachaId == newStatusInfo.gachaId);
			if (statusInfo != null)
			{
				info.gachaStatuses.Remove(statusInfo);
			}
			info.gachaStatuses.Add(newStatusInfo);
			AfterUpdate();
		}
	}
}
