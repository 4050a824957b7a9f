/*
 * Caches owned items from the item API as a dictionary keyed by itemType, so each item type holds
 * one entry. It also hands out the raw item list and the list of item types. Single-item patches
 * arrive through the extension's accessor: the item is replaced by itemType, AfterUpdate runs, and
 * then OnOverwrite is raised.
 */
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
	public class OwnedItemsCache : DictionaryCache<OwnedItemsCache, OwnedItemsResponseInfo, OwnedItemInfo>, OwnedItemUpdatableExtension.IUpdateAccessor
	{
		public delegate void OverwriteEventHandler();

		public event OverwriteEventHandler OnOverwrite;

		public override Future<OwnedItemsResponseInfo> GetAPI()
		{
			return NetworkMaster.Instance.ItemManager.OwnedItemsReceive();
		}

		protected override RequestInfoBase<OwnedItemsResponseInfo> MakeRequestInfo()
		{
			return NetworkMaster.Instance.ItemManager.makeOwnedItemsRequestInfo();
		}

		protected override long GetKey(OwnedItemInfo value)
		{
			return value.itemType;
		}

		protected override List<OwnedItemInfo> GetList(OwnedItemsResponseInfo data)
		{
			return data.ownedItems;
		}

		void OwnedItemUpdatableExtension.IUpdateAccessor.Overwrite(OwnedItemInfo newItemInfo)
		{
			Overwrite(newItemInfo);
			if (OnOverwrite != null)
			{
				OnOverwrite();
			}
		}

		/// <summary>
		/// Returns the cached list itself rather than a copy, so changes made by the caller alter
		/// the cache. A fresh empty list is returned when info is null.
		/// </summary>
		public List<OwnedItemInfo> GetAllInfos()
		{
			return (info != null) ? info.ownedItems : new List<OwnedItemInfo>();
		}

		/// <summary>
		/// Collects the itemType of each cached item in list order and returns an empty list when
		/// nothing is loaded.
		/// </summary>
		public List<long> GetAllIds()
		{
			List<long> list = new List<long>();
			if (info == null)
			{
				return list;
			}
			foreach (OwnedItemInfo item in info.ownedItems)
			{
				list.Add(item.itemType);
			}
			return list;
		}

		/// <summary>
		/// An unloaded cache starts from an empty response. The entry of the same itemType is
		/// removed and the new one appended, so updated items move to the end. Example: types [10,
		/// 20, 30] patched with type 10 give [20, 30, 10'].
		/// </summary>
		private void Overwrite(OwnedItemInfo newItemInfo)
		{
			if (IsInvalid())
			{
				info = new OwnedItemsResponseInfo(new List<OwnedItemInfo>());
			}

			OwnedItemInfo oldItemInfo = info.ownedItems.Find((OwnedItemInfo itemInfo) => itemInfo.itemType == newItemInfo.itemType);
			if (oldItemInfo != null)
			{
				info.ownedItems.Remove(oldItemInfo);
			}
			info.ownedItems.Add(newItemInfo);
			AfterUpdate();
		}
	}
}
