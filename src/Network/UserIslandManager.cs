/*
 * Wraps a UserIslandCall built from the shared client to send tile requests and return Futures.
 * Move, pick, sell and lock requests go out through CallSilently, the others through Call.
 * TileLock mirrors a successful lock into OwnedTilesCache via OnSuccess. The Enumerator methods at
 * the end apply the response's UpdateCache on success before passing the result to the caller's
 * callback, so the cache is already current when that callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Belretec.Common;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Cache;

using Elrezo.Concurrent;

namespace Belretec.Network
{
	public class UserIslandManager
	{

		private BelretecClient client;
		/// <summary>
		/// Created once in the constructor from client and shared by every request method here.
		/// </summary>
		private UserIslandCall userIslandCall;

		public UserIslandManager(BelretecClient client)
		{
			this.client = client;
			this.userIslandCall = new UserIslandCall(this.client);
		}

		/// <summary>
		/// 自身のタイル一覧を返す        
		/// </summary>
		public Future<OwnedTilesResponseInfo> OwnedTiles()
		{
			return this.userIslandCall.OwnedTiles().Call();
		}

		public Belretec.Network.API.Models.Requests.OwnedTilesRequestInfo makeOwnedTilesRequestInfo() {
			return this.userIslandCall.makeOwnedTilesRequestInfo();
		}

		/// <summary>
		/// タイル位置を変更します。タイルは重複した位置に設定することは出来ない。
		/// </summary>
		public Future<MoveOwnedTilesResponseInfo> MoveOwnedTiles(List<OwnedTilePositionInfo> positionInfos, DateTime clientDate)
		{
			// サイレント通信
			return this.userIslandCall.MoveOwnedTiles(positionInfos, clientDate).CallSilently();
		}

		/// <summary>
		/// タイルを回収する　
		/// </summary>
		public Future<PickFromOwnedTilesResponseInfo> PickFromOwnedTiles(List<long> pickOwnedTileIds, DateTime clientDate)
		{
			// サイレント通信
			return this.userIslandCall.PickFromOwnedTiles(pickOwnedTileIds, clientDate).CallSilently();
		}

		/// <summary>
		/// タイルを進化させる
		/// </summary>
		public Future<UpgradeOwnedTileResponseInfo> UpgradeOwnedTile(long baseOwnedTileId, List<long> consumeOwnedTileIds, DateTime clientDate)
		{
			// Unlike the neighbouring move, pick and sell requests, this one uses Call rather than
			// CallSilently, and no cache update for it appears in this class.
			return this.userIslandCall.UpgradeOwnedTile(baseOwnedTileId, consumeOwnedTileIds, clientDate).Call();
		}

		/// <summary>
		/// タイルを売却する
		/// </summary>
		public Future<TileSellResponseInfo> SellTile(List<long> ownedTileIds, DateTime clientDate)
		{
			// サイレント通信
			return this.userIslandCall.TileSell(ownedTileIds, clientDate).CallSilently();
		}

		/// <summary>
		/// 他プレイヤーからタイル一覧を取得する      
		/// </summary>
		/// <param name="userId">タイルを見たいプレイヤーのuserId</param>
		public Future<OtherUsersOwnedTilesResponseInfo> OtherUsersOwnedTiles(long userId)
		{
			return this.userIslandCall.OtherUsersOwnedTiles(userId).Call();
		}

		public Belretec.Network.API.Models.Requests.OtherUsersOwnedTilesRequestInfo makeOtherUsersOwnedTilesRequestInfo(long userId) {
			return this.userIslandCall.makeOtherUsersOwnedTilesRequestInfo(userId);
		}

		/// <summary>
		/// タイルをロックする
		/// </summary>
		/// <param name="lockOwnedTileIds">Lock owned tile identifiers.</param>
		/// <param name="unlockOwnedTileIds">Unlock owned tile identifiers.</param>
		public Future<TileLockResponseInfo> TileLock(List<long> lockOwnedTileIds, List<long> unlockOwnedTileIds)
		{
			// Sent through CallSilently, whereas the card lock in UserCardManager uses Call(true).
			Future<TileLockResponseInfo> result = this.userIslandCall.TileLock(lockOwnedTileIds, unlockOwnedTileIds).CallSilently();

			// The lists are copied so the caller may change them after this returns without
			// affecting the ids passed to ChangeLocks.
			List<long> copiedLockOwnedTileIds = new List<long>(lockOwnedTileIds);
			List<long> copiedUnlockOwnedTileIds = new List<long>(unlockOwnedTileIds);

			result.OnSuccess(delegate (TileLockResponseInfo info)
			{
				// Cacheにロック情報を反映
				OwnedTilesCache.Instance.ChangeLocks(copiedLockOwnedTileIds, copiedUnlockOwnedTileIds);
			});

			return result;
		}

		// =============================================================
		// コールバック付きメソッド群
		// =============================================================

		/// <summary>
		/// タイル位置移動切にAPIとキャッシュの同期を行う(コールバック付き)
		/// </summary>
		public IEnumerator MoveOwnedTilesEnumerator(List<OwnedTilePositionInfo> positionInfos, Action<Result<MoveOwnedTilesResponseInfo>> onComplete)
		{
			// The client date comes from TimeUtility.GetNowWithoutMillseconds here rather than
			// from a parameter, unlike the pick and sell enumerators; the request starts when this
			// method is called because it does not yield.
			return MoveOwnedTiles(positionInfos, TimeUtility.GetNowWithoutMillseconds()).CoComplete(result =>
			{
				// A failed result skips UpdateCache but is still passed to onComplete.
				if (result.Success)
				{
					// キャッシュの更新
					result.Result.UpdateCache();
				}

				// コールバックを呼ぶ
				onComplete.SafeCall(result);
			});
		}

		/// <summary>
		/// タイル回収に1APIとキャッシュの同期を行う(コールバック付き)
		/// </summary>
		public IEnumerator PickFromOwnedTilesEnumerator(List<long> pickOwnedTileIds, DateTime clientDate, Action<Result<PickFromOwnedTilesResponseInfo>> onComplete)
		{
			// Same flow as MoveOwnedTilesEnumerator, except that the caller supplies clientDate.
			return PickFromOwnedTiles(pickOwnedTileIds, clientDate).CoComplete(result =>
			{
				if (result.Success)
				{
					// キャッシュの更新
					result.Result.UpdateCache();
				}

				// コールバックを呼ぶ
				onComplete.SafeCall(result);
			});
		}

		/// <summary>
		/// タイル売却に1APIとキャッシュの同期を行う(コールバック付き)
		/// </summary>
		public IEnumerator SellTileEnumerator(List<long> ownedTileIds, DateTime clientDate, Action<Result<TileSellResponseInfo>> onComplete)
		{
			// Same flow as MoveOwnedTilesEnumerator, except that the caller supplies clientDate.
			return SellTile(ownedTileIds, clientDate).CoComplete(result =>
			{
				if (result.Success)
				{
					// キャッシュの更新
					result.Result.UpdateCache();
				}

				// コールバックを呼ぶ
				onComplete.SafeCall(result);
			});
		}
	}
}
