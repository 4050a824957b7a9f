/*
 * Keeps the battle event records from the event API as a list cache and lets later server
 * responses patch it in place. Entries are matched by record id through GetId, while
 * SafeGetByEventId searches by event id instead. The private Overwrite is reachable from outside
 * only through the IUpdateAccessor interface, which the extension method uses. A patch on a loaded
 * cache ends with AfterUpdate.
 */
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
	public class BattleEventRecordsCache : ListCache<BattleEventRecordsCache, BattleEventRecordsResponseInfo, BattleEventRecordInfo>, BattleEventRecordsUpdatableExtension.IUpdateAccessor
	{
		public override Future<BattleEventRecordsResponseInfo> GetAPI()
		{
			return NetworkMaster.Instance.EventManager.BattleEventRecords();
		}

		protected override RequestInfoBase<BattleEventRecordsResponseInfo> MakeRequestInfo()
		{
			return NetworkMaster.Instance.EventManager.makeBattleEventRecordsRequestInfo();
		}

		protected override long GetId(BattleEventRecordInfo value)
		{
			return value.id;
		}

		protected override List<BattleEventRecordInfo> GetList(BattleEventRecordsResponseInfo data)
		{
			return data.recordInfo;
		}

		void BattleEventRecordsUpdatableExtension.IUpdateAccessor.Overwrite(List<BattleEventRecordInfo> battleEventRecords) => Overwrite(battleEventRecords);

		/// <summary>
		/// When nothing is loaded, the incoming list becomes the whole cached response through Set.
		/// Otherwise each incoming record replaces the entry with the same id or is appended.
		/// Example: cached ids [3, 5] patched with ids [5, 9] give [3, 5', 9].
		/// </summary>
		private void Overwrite(List<BattleEventRecordInfo> battleEventRecords)
		{
			if (IsInvalid())
			{
				Set(new BattleEventRecordsResponseInfo(battleEventRecords));
				return;
			}

			// Each record triggers a full scan in GetIndex, so the cost grows with incoming count
			// times cached count.
			for (var i = 0; i < battleEventRecords.Count; ++i)
			{
				var battleEventRecord = battleEventRecords[i];
				var index = GetIndex(battleEventRecord);
				if (index.IsDefined)
				{
					List[index.Get()] = battleEventRecord;
				}
				else
				{
					List.Add(battleEventRecord);
				}
			}

			AfterUpdate();
		}

		/// <summary>
		/// Compares ids through GetId and returns the position of the first match. It returns None
		/// when the cache is unloaded or no entry matches.
		/// </summary>
		private Option<int> GetIndex(BattleEventRecordInfo battleEventRecordInfo)
		{
			if (IsInvalid())
			{
				return Option<int>.None();
			}

			for (var i = 0; i < List.Count; ++i)
			{
				if (GetId(List[i]) == battleEventRecordInfo.id)
				{
					return Option<int>.Some(i);
				}
			}

			return Option<int>.None();
		}

		/// <summary>
		/// The list is keyed by record id, so finding a record by event id is a linear scan that
		/// returns the first match.
		/// </summary>
		public Option<BattleEventRecordInfo> SafeGetByEventId(long eventId)
		{
			if (IsInvalid()) // 未ロードはnull扱い
			{
				return Option<BattleEventRecordInfo>.None();
			}

			for (var i = 0; i < List.Count; ++i)
			{
				if (List[i].eventId == eventId)
				{
					return Option<BattleEventRecordInfo>.Some(List[i]);
				}
			}

			return Option<BattleEventRecordInfo>.None();
		}

		/// <summary>
		/// This returns null, not an empty list, while nothing is loaded.
		/// </summary>
		public List<BattleEventRecordInfo> GetAll()
		{
			return IsInvalid() ? null : new List<BattleEventRecordInfo>(List); // 参照渡しだとListをいじる際にリークするため
		}
	}
}
