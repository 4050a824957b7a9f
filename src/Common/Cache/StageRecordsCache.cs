/*
 * Caches stage clear records from the quest API as a dictionary keyed by stageId. It also works
 * out from one of those records whether versus mode is open.
 */
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
	public class StageRecordsCache : DictionaryCache<StageRecordsCache, StageRecordsResponseInfo, StageRecordInfo>
	{
		public override Future<StageRecordsResponseInfo> GetAPI()
		{
			return NetworkMaster.Instance.QuestManager.StageRecords();
		}

		protected override RequestInfoBase<StageRecordsResponseInfo> MakeRequestInfo()
		{
			return NetworkMaster.Instance.QuestManager.makeStageRecordsRequestInfo();
		}

		protected override long GetKey(StageRecordInfo value)
		{
			return value.stageId;
		}

		protected override List<StageRecordInfo> GetList(StageRecordsResponseInfo data)
		{
			return data.records;
		}

		/// <summary>
		/// Returns true only when the record keyed 1031 exists and isClear is set. An unloaded
		/// cache or a missing record yields false.
		/// </summary>
		public bool IsVersusModeOpened()
		{
			return SafeGetById(1031L).Map(info => info.isClear).GetOrElse(false);
		}
	}
}
