/*
 * Caches present box data on the client and pages through it, fetching from the server only as
 * much as a requested page needs. Entries live in a PresentBoxInfoBank, and the total count
 * reported by the server is kept per group (unreceived or received), null until first fetched.
 * GetList is a coroutine that may first run GetListFromServer, which requests batches of up to 100
 * starting at the number already cached for the group. It then slices the filtered local data into
 * pages of 20 and hands the ids, the clamped page and the page count to a callback. Overwrite and
 * Clear keep the stored totals in step with local changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Home;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network;
using Belretec.Common;
using Belretec.Common.UI;
using Elrezo.Concurrent;
using Elrezo;

namespace Belretec.PresentBox {
	///<summary>プレゼントボックスのデータのキャッシュ</summary>
	public class PresentBoxCache : HomeSingletonMonoBehaviour<PresentBoxCache>, IAutoCreate
	{
		///<summary>プレゼントボックスのリスト要求での最大数</summary>
		const int PresentCountPerRequest = 100;
		///<summary>1ページに表示するプレゼントボックスの最大数</summary>
		const int PresentCountPerPage = 20;

		///<summary>クライアントに保存したプレゼント情報のデータベース</summary>
		PresentBoxInfoBank clientPresentBoxBank = new PresentBoxInfoBank();
		///<summary>サーバー上とクライアント内で同期取れたプレゼント情報の個数。2つに食い違いが見られた時はバグの可能性あり。反映しない場合はnull</summary>
		Dictionary<SelectingPresentBoxGroup,int?> serverPresentBoxCounts = new Dictionary<SelectingPresentBoxGroup,int?>()
		{ { SelectingPresentBoxGroup.BeforeReceive, null },
			{ SelectingPresentBoxGroup.Received, null}};

		///<summary>プレゼント情報をIDから取得する</summary>
		public Option<PresentBoxInfo> GetDataById(long id)
		{
			return clientPresentBoxBank.GetDataById(id);
		}

		///<summary>プレゼント情報を上書きし、高速にアクセスできるようにする</summary>
		public void Overwrite(IEnumerable<PresentBoxInfo> infos)
		{
			clientPresentBoxBank.Overwrite(infos);

			// The stored totals shift by the number of overwritten entries: with 30 unreceived and
			// 5 received, overwriting 3 leaves 27 and 8; a null total stays null.
			int serverPresentCountDiff = infos.Count();
			if (serverPresentBoxCounts[SelectingPresentBoxGroup.BeforeReceive] != null) {
				serverPresentBoxCounts[SelectingPresentBoxGroup.BeforeReceive] = serverPresentBoxCounts[SelectingPresentBoxGroup.BeforeReceive].Value - serverPresentCountDiff;
			}
			if (serverPresentBoxCounts[SelectingPresentBoxGroup.Received] != null) {
				serverPresentBoxCounts[SelectingPresentBoxGroup.Received] = serverPresentBoxCounts[SelectingPresentBoxGroup.Received].Value + serverPresentCountDiff;
			}
		}
		///<summary>すでに全て取得済みかどうか</summary>
		bool IsAllPresentListGotten(PresentBoxFilter filter)
		{
			var clientPresentCount = clientPresentBoxBank.FilteredCount(filter.GroupFilter);
			var serverPresentCount = serverPresentBoxCounts[filter.Group];
			// Lifted int? equality gives false when the server total is null, as well as when the
			// counts differ.
			return clientPresentCount == serverPresentCount
					&& serverPresentCount != null;
		}

		///<summary>最大ページ数を取得する</summary>
		int GetMaxPage(int count)
		{
			// Rounds up to whole pages of 20: 45 gives 3, 40 gives 2, 1 gives 1, and 0 or less
			// gives 0.
			return count > 0 ? (count - 1) / PresentCountPerPage + 1 : 0;
		}

		///<summary>プレゼント情報リストの結果取得用メソッド</summary>
		public IEnumerator GetList(
			int page,
			Action<GetListResult> onReceive,
			PresentBoxFilter filter)
		{
			if (NeedToGetListFromServer(page, filter))
			{
				yield return StartCoroutine(GetListFromServer(page, filter));
			}

			var filtered = filter == null ? clientPresentBoxBank.Enumerate() :
				clientPresentBoxBank.Enumerate().Where(filter.Filter);
			int maxPage = filter == null ? GetMaxPage(serverPresentBoxCounts[filter.Group] ?? 0) :
				GetMaxPage(filtered.Count());

			// Example: page 3 with maxPage 2 clamps to 2, skips 20 entries and takes up to 20;
			// with no entries both bounds are 0 and the page becomes 0.
			int minPage = maxPage <= 0 ? 0 : 1;
			int currentPage = Mathf.Clamp(page, minPage, maxPage);
			var skipped = currentPage < 2 ? filtered : filtered.Skip((currentPage - 1) * PresentCountPerPage);
			var presentBoxesOnPage = skipped.Take(PresentCountPerPage);
			int? nullableMaxPage = maxPage;
			// The page count is reported as null while the group is only partly cached, since the
			// true number of pages is not yet known.
			if (filter != null && !IsAllPresentListGotten(filter)) {
				nullableMaxPage = null;
			}
			onReceive(new GetListResult(presentBoxesOnPage.Select(a => a.id).ToList(), currentPage, nullableMaxPage));
		}

		///<summary>サーバーから取得するかどうか</summary>
		bool NeedToGetListFromServer(int page, PresentBoxFilter filter)
		{
			if (serverPresentBoxCounts[filter.Group] == null)
			{
				return true;
			}
			if (IsAllPresentListGotten(filter))
			{
				return false;
			}
			int localCount = filter != null ?
			clientPresentBoxBank.Enumerate().Where(filter.Filter).Count() :
			clientPresentBoxBank.Count;
			Debug.LogWarning($"{page} - {localCount}");
			// Fetch when the requested page reaches past what is cached: page 2 with 30 local
			// entries needs 40 > 30, so true; page 1 with 30 gives false.
			return page * PresentCountPerPage > localCount;
		}

		///<summary>サーバーからプレゼント情報をリストで取得して差分を追加するメソッド</summary>
		IEnumerator GetListFromServer(int page, PresentBoxFilter filter)
		{
			var controller = OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>.Instance;

			var info = controller.StartProcessing(this, string.Empty, true);
			bool shouldRepeat;
			do
			{
				// The number already cached for the group is the offset of the next request, so
				// each batch continues where the last one ended; after a Clear it restarts from 0.
				int start = clientPresentBoxBank.FilteredCount(filter.GroupFilter);
				IPresentBoxListResponseInfo response = null;
				if (filter.Group == SelectingPresentBoxGroup.BeforeReceive) {
					yield return StartCoroutine(NetworkMaster.Instance.PresentManager.UnopenBoxList(start, PresentCountPerRequest)
											.CoComplete((Result<UnopenBoxListResponseInfo> r) => {
												if (r.Success) {
													response = r.Result;
												}
											}));
				}
				else {
					yield return StartCoroutine(NetworkMaster.Instance.PresentManager.OpenBoxList(start, PresentCountPerRequest)
											.CoComplete((Result<OpenBoxListResponseInfo> r) => {
												if (r.Success) {
													response = r.Result;
												}
											}));
				}
				// On failure the indicator is closed and the loop stops without touching the
				// cache, so GetList then pages whatever is already cached.
				if (response == null)
				{
					Debug.LogError("cannot get present box info list");
					controller.FinishProcessing(info);
					yield break;
				}
				List<PresentBoxInfo> resultList = response.PresentBoxList;
				int totalCount = response.Count;
				// The first response sets the group total. A later, different total means the
				// server list changed, so the whole cache is cleared. Because continue jumps to
				// the loop condition with shouldRepeat true, fetching restarts from offset 0.
				if (serverPresentBoxCounts[filter.Group] == null)
				{
					serverPresentBoxCounts[filter.Group] = totalCount;
				}
				else if (serverPresentBoxCounts[filter.Group].Value != totalCount)
				{
					Debug.LogWarning("current server present box count is not same as past server present box count");
					Clear();
					shouldRepeat = true;
					continue;
				}
				// Ids already cached are skipped by AddRange rather than replaced.
				clientPresentBoxBank.AddRange(resultList);
				// Loops until the requested page is covered or the whole group is cached.
				shouldRepeat = NeedToGetListFromServer(page, filter);
			}while(shouldRepeat);
			controller.FinishProcessing(info);
		}

		///<summary>キャッシュをクリアする</summary>
		public void Clear()
		{
			clientPresentBoxBank.Clear();
			// Keys are copied to a list first so the dictionary is not changed while its key
			// collection is being enumerated.
			serverPresentBoxCounts.Keys.ToList().ForEach(a => serverPresentBoxCounts[a] = null);
		}
	}
}
