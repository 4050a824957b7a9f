/*
 * Serves as the base for the island scene's state classes: each input and UI handler is virtual
 * and does nothing unless a subclass overrides it. Map swipes and pinches go straight to
 * CameraDirector. The currency plus buttons run the shop's default action under
 * IslandUtility.WaitAPIResult, then copy the user status and owned items caches into the client
 * repositories. Shared helpers check warehouse place and withdraw requests against
 * ClientTileRepository, pick one random card per hero for the marionettes, and find the nearest
 * free placable hex for a tile by searching outward ring by ring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Multi;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Island.UI;
using Belretec.Island.UI.TileCommand;
using Belretec.Island.UI.TileWarehouse;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Belretec.Island
{
	public class IslandChildRoot : MonoBehaviour
	{
		/// <summary>
		/// Marionette limit used when the user's castle data cannot be resolved through the rate,
		/// league and castle lookups.
		/// </summary>
		private const int MarionetteCountWhenError = 3;

		/// <summary>
		/// Logs the scene root's current state together with the concrete state type, then yields
		/// once so the coroutine finishes on the next frame.
		/// </summary>
		public virtual IEnumerator StartEnumerator()
		{
			Debug.Log("###" + IslandSceneRoot.Instance.CurrentState + this.GetType().Name);
			yield return null;
		}

		/// <summary>SingletonMonoBehaviour.Updateの中で呼ぶことを想定.</summary>
		public virtual void DoLateUpdateTask()
		{
		}

		#region tile operations

		/// <summary>タイルに対する左ボタン押下.</summary>
		public virtual void PointerDownTile(long ownedTileId, PointerEventData eventData)
		{
		}

		public virtual void PointerUpTile(long ownedTileId, PointerEventData eventData)
		{
		}

		/// <summary>タイルの左ドラッグ開始.</summary>
		public virtual void BeginDragTile(long ownedTileId, PointerEventData eventData)
		{
		}

		/// <summary>タイルの左ドラッグ.</summary>
		public virtual void DragTile(long ownedTileId, PointerEventData eventData)
		{
		}

		public virtual void PointerClickTile(long ownedTileId, PointerEventData eventData)
		{
		}

		public virtual void LongPressTile(long ownedTileId)
		{
		}

		public virtual void PointerEnterTile(long ownedTileId, PointerEventData eventData)
		{
		}

		public virtual void PointerDownTileStockpile(long ownedTileId)
		{
		}

		public virtual void PointerUpTileStockpile(long ownedTileId)
		{
		}

		public virtual void PointerEnterTileStockpile(long ownedTileId)
		{
		}

		public virtual void DragTileStockpile(PointerEventData eventData)
		{
		}

		#endregion tile operations

		#region neutral

		public virtual void PointerClickBlankPlane(PointerEventData eventData)
		{
		}

		#endregion neutral

		#region Map drag & pinching

		/// <summary>マップのスワイプ（マウスで左ドラッグ開始時から右指が離れるまで）.</summary>
		public virtual void MultiSwipeMap(SwipeSet eventSet)
		{
			// States that don't override this pan the camera with the swipe unchanged.
			CameraDirector.Instance.Swipe(eventSet);
		}

		/// <summary>マップのピンチ（左指と右指でピンチするとき）.</summary>
		public virtual void PinchSwirlMap(PinchSwirlSet eventSet)
		{
			CameraDirector.Instance.PinchSwirl(eventSet);
		}

		#endregion Map drag & pinching

		#region marionettes

		public virtual void ClickMarionette(long marionetteId)
		{
		}

		#endregion marionettes

		#region tile command

		public virtual void ClickTileCommand(TileCommandEnum tileCommandId)
		{
		}

		public virtual void ClickCancelOwnedTileLevelUpButton()
		{
		}

		public virtual void ClickCompleteOwnedTileLevelUpButton()
		{
		}

		#endregion tile command

		#region UI

		public virtual void ClickShowWarehouseButton()
		{
		}

		protected void ShowWarehousButton()
		{
			// Returns while another UI switch is in progress, so a second warehouse UI is not
			// pushed on top.
			if (PlaneParentUIRoot.GetInstance(this.gameObject.scene).Switcher.IsUIOpening)
			{
				return;
			}

			// Pushes the warehouse UI into the UI root of the scene this object belongs to.
			PlaneParentUIRoot.GetInstance(this.gameObject.scene).PushUI(
				PlaneUIName.TileWarehouse,
				new TileWarehouseUIArgument(new TileWarehouseUICallerInIslandScene()));
		}

		public virtual void ClickBackButtonOnIslandBasicUI()
		{
		}

		public virtual void ClickHomeButtonOnIslandBasicUI()
		{
		}

		#region editing mode

		public virtual void ClickTransitionToEditingStateButton()
		{
		}

		public virtual void ClickTransitionToHiddenUIStateButton()
		{
		}

		/// <summary>タイルの配置場所変更を更新して、編集モードを終了する.</summary>
		public virtual void ClickSaveEditingButton()
		{
		}

		public virtual void ClickSaveEditingButtonDisabled()
		{
		}

		public virtual void ClickCancelEditingButton()
		{
		}

		public virtual void ClickUndoEditingButton()
		{
		}

		public virtual void ClickRemoveOneToWarehouseButton(long ownedTileId)
		{
		}

		public virtual void ClickRemoveAllToWarehouseButton()
		{
		}

		public virtual void ClickConfirmMovingButton()
		{
		}

		public virtual void ClickCancelMovingButton()
		{
		}

		#endregion editing mode

		#region level up

		public virtual void ClickStartOwnedTileLevelUpButton()
		{
		}

		public virtual void ClickUpgradeOwnedTileButton(long solventOwnedTileId, List<long> benchOwnedTileIds)
		{
		}

		#endregion level up

		#region Currency Plus Button

		public virtual void ClickShowGoldShopButton(UserStatusUIExtensionForIslandScene uiExtention)
		{
			this.ShowShop(uiExtention,
				uiExtention.UserStatusUI.GoldPlusButton.DefaultAction);
		}

		public virtual void ClickShowRationShopButton(UserStatusUIExtensionForIslandScene uiExtention)
		{
			this.ShowShop(uiExtention,
				uiExtention.UserStatusUI.RationPlusButton.DefaultAction);
		}

		public virtual void ClickShowGemShopButton(UserStatusUIExtensionForIslandScene uiExtention)
		{
			this.ShowShop(uiExtention,
				uiExtention.UserStatusUI.GemPlusButton.DefaultAction);
		}

		private void ShowShop(UserStatusUIExtensionForIslandScene uiExtension, Action<Scene, Action> defaultFunc)
		{
			// The wait runs on CoroutineRunner rather than on this component. Once
			// IslandUtility.WaitAPIResult invokes the lambda, the plus button's default action is
			// called with this scene and a callback that refreshes client treasure and items.
			CoroutineRunner.Instance.SafeStartCoroutine(
				IslandUtility.WaitAPIResult(() =>
				{
					defaultFunc(this.gameObject.scene,
						() =>
						{
							this.UpdateClientRepositories();
						});
				}));
		}

		private void UpdateClientRepositories()
		{
			// Both values are read from caches, so the client repositories reflect whatever the
			// user status and owned items caches hold when the callback runs.
			IslandUtility.SetClientTreasureFromUserStatusCache();
			IslandUtility.SetClientItemsFromOwnedItemsCache();
		}

		#endregion

		#region tile warehouse

		public virtual void ClickAcceptOwnedTileLevelUpButton(long ownedTileId)
		{
		}

		public virtual void ClickUpgradeTileButoon(IEnumerable<long> ownedTileIds)
		{
		}

		public virtual void ClickPlaceTilesButoon(IEnumerable<long> ownedTileIds)
		{
		}

		public virtual void ClickWithdrawTilesButoon(IEnumerable<long> ownedTileIds)
		{
		}

		public virtual void ClickSellTilesButoon(IEnumerable<long> ownedTileIds)
		{
		}

		public virtual bool CanUpgradeTileFromTileWarehouseUI(IEnumerable<long> ownedTileIds)
		{
			return false;
		}

		public virtual bool CanPlaceTilesFromTileWarehouseUI(IEnumerable<long> ownedTileIds)
		{
			// Counts the requested tiles that are not on the island yet; a duplicated id is
			// counted once for each occurrence.
			var plusCount = ownedTileIds
				.Where(ownedTileId => !ClientTileRepository.Instance.ExistsInDisplay(ownedTileId))
				.Count();

			// Nothing new to place, for example when every selected tile is already displayed, so
			// placing is refused.
			if (plusCount <= 0)
			{
				return false;
			}

			var placableCount = this.GetPlacableTileCount();
			// The castle does not count toward the limit. With the default limit of 20, 18
			// displayed tiles plus 3 new ones gives 21 and is refused, while 18 plus 2 gives 20
			// and is allowed.
			if (placableCount < ClientTileRepository.Instance.GetDisplayingClientTilesCountWithoutCastle() + plusCount)
			{
				return false;
			}

			return true;
		}

		public virtual bool CanWithdrawTilesFromTileWarehouseUI(IEnumerable<long> ownedTileIds)
		{
			// Withdrawing is allowed when at least one requested tile is currently displayed;
			// tiles already in the warehouse are ignored.
			var plusCount = ownedTileIds
				.Where(ownedTileId => ClientTileRepository.Instance.ExistsInDisplay(ownedTileId))
				.Count();

			if (plusCount <= 0)
			{
				return false;
			}

			return true;
		}

		protected virtual int GetPlacableTileCount()
		{
			// Default limit on displayed non-castle tiles, read by
			// CanPlaceTilesFromTileWarehouseUI; subclasses may override it.
			return 20;
		}

		public virtual bool CanSellTilesFromTileWarehouseUI(IEnumerable<long> ownedTileIds)
		{
			return false;
		}

		#endregion tile warehouse

		#endregion UI

		protected virtual Option<int> GetUserRate()
		{
			// Gives an empty Option when the user info cache yields nothing; otherwise gives the
			// user's rate.
			return UserInfoCache.Instance
				.SafeGet()
				.Map((user) => { return user.userInfo.rate; });
		}

		public Option<CastleData> GetUserCastleData()
		{
			// The rate selects a league and the league's castleId selects the castle; an empty
			// result at any step makes the whole result empty.
			return this.GetUserRate()
				.FlatMap((rate) => { return LeagueStorage.Instance.GetLeagueDataOpt(rate); })
				.FlatMap((league) => { return CastleStorage.Instance.GetDataById(league.castleId); });
		}

		public List<long> GetFlauntCardIds()
		{
			// The result feeds the island's marionettes: at most one card id per hero, capped by
			// the castle's marionette count.
			return this.TakeCardIds(this.GetCardIdsForMarionettes());
		}

		protected virtual List<long> GetCardIdsForMarionettes()
		{
			// Flaunt cards are preferred; when they resolve to no ids, all owned cards are used
			// instead.
			var cardIds = GetCardIdsFromFlauntCardsCache();
			if (cardIds.IsNullOrEmpty())
			{
				cardIds = GetCardIdsFromOwnedCardsCache();
			}

			return cardIds;
		}

		private List<long> GetCardIdsFromFlauntCardsCache()
		{
			var flauntsOption = FlauntCardsCache.Instance.SafeGetAll();

			if (flauntsOption.IsEmpty)
			{
				Debug.LogError("cannot load flaunt cards cache");
				return new List<long>();
			}

			var flaunts = flauntsOption.Get();
			// Each flaunt points to an owned card. SelectMany over the Option drops flaunts whose
			// owned card is missing from the cache, and each remaining owned card supplies its
			// card id.
			return flaunts
				.Select(flaunt => flaunt.ownedCardId)
				.Select(ownedCardId => OwnedCardsCache.Instance.SafeGetById(ownedCardId))
				.SelectMany(ownedCardOption => ownedCardOption.ToList())
				.Select(ownedCardInfo => ownedCardInfo.cardId)
				.ToList();
		}

		private List<long> GetCardIdsFromOwnedCardsCache()
		{
			// Gives an empty list when the cache can't be read; if the flaunt list was empty too,
			// there are no marionette cards.
			var ownedCardsOption = OwnedCardsCache.Instance.SafeGetAll();

			if (ownedCardsOption.IsEmpty)
			{
				Debug.LogError("cannot load flaunt cards cache");
				return new List<long>();
			}

			var ownedCards = ownedCardsOption.Get();
			return ownedCards
				.Select(ownedCardInfo => ownedCardInfo.cardId)
				.ToList();
		}

		private List<long> TakeCardIds(List<long> cardIds)
		{
			// Card ids missing from CardStorage are dropped, then cards are grouped by hero so
			// each hero appears at most once. Example: cards of heroes A, A, B and C with a limit
			// of 2 give two of the three heroes in random order; if A is picked, one of its two
			// cards is chosen at random.
			return cardIds
				.Select(cardId => CardStorage.Instance.GetDataById(cardId))
				.Where(option => option.IsDefined)
				.Select(cardOption => cardOption.Get())
				.GroupBy(cardData => cardData.heroId)
				.Where(grouping => grouping.Key != -1) // 不明はスキップするようにしました
				.OrderBy(_ => GetRandom(int.MaxValue)) // ここでシャッフル
				.Take(this.GetMaxMarionetteCount())
				.Select(cardDataGroup => cardDataGroup.ElementAt(GetRandom(cardDataGroup.Count())).id)
				.ToList();
		}

		/// <summary>
		/// Random.Range with int bounds excludes the maximum, so GetRandom(count) is always a valid
		/// index for ElementAt on a non-empty group.
		/// </summary>
		private static int GetRandom(int exclusiveMax)
		{
			return UnityEngine.Random.Range(0, exclusiveMax);
		}

		private int GetMaxMarionetteCount()
		{
			// Falls back to 3 when the castle data is empty.
			return this.GetUserCastleData()
				.Map((castleData) => { return castleData.marionetteCount; })
				.GetOrElse(MarionetteCountWhenError);
		}

		/// <summary>
		/// The tile goes to the free placable hex nearest the pointer position last stored by
		/// UpdatePointerPosition.
		/// </summary>
		protected void PlaceLiftingTile(long ownedTileId)
		{
			// 離している間に座標が変わっているかもしれないので計算しなおす
			var gotCoordinates = this.SearchEmptyCoordinatesFromClientTileRepository(IslandVariables.Instance.PointerPositionOnPlate);
			ClientTileRepository.Instance.Place(ownedTileId, gotCoordinates);
		}

		protected HexagonalCoordinates SearchEmptyCoordinatesFromClientTileRepository(Vector3 currentPosition)
		{
			// Copies the occupied coordinates into a HashSet for fast Contains checks during the
			// search.
			return this.SearchEmptyCoordinates(
				new HashSet<HexagonalCoordinates>(ClientTileRepository.Instance.GetPlacingCoordinatesSet()),
				currentPosition);
		}

		private HexagonalCoordinates SearchEmptyCoordinates(HashSet<HexagonalCoordinates> occupied, Vector3 referencePosition)
		{
			// Only hexes in IslandUtility.PlacableArea count as candidates.
			HashSet<HexagonalCoordinates> placableAreaForUniqueCheck = IslandUtility.PlacableArea;

			// The search starts from the hex nearest the reference position and grows outward one
			// ring of neighbours at a time.
			HashSet<HexagonalCoordinates> currentSearchArea = new HashSet<HexagonalCoordinates>();
			currentSearchArea.Add(HexagonalCoordinates.GetNearestCoordinates(referencePosition));   // 自分が居た床も空いていそうなので含める

			HashSet<HexagonalCoordinates> checkedCoordinates = new HashSet<HexagonalCoordinates>();

			// Squared distances avoid square roots and keep the same ordering.
			float closeSqrDistance = float.MaxValue;
			HexagonalCoordinates? closeCoordinates = null;

			// The loop ends only by returning. Within a ring, the free placable hex nearest in
			// world space wins, and the first ring holding any candidate ends the search. Example:
			// if the start hex is occupied but two of its neighbours are free, the one whose
			// WorldPosition is closer to referencePosition is returned.
			while (true)
			{
				foreach (var currentHex in currentSearchArea)
				{
					if (occupied.Contains(currentHex))
					{
						continue;
					}

					if (!placableAreaForUniqueCheck.Contains(currentHex))
					{
						continue;
					}

					var sqrDistance = (currentHex.WorldPosition - referencePosition).sqrMagnitude;
					if (closeSqrDistance > sqrDistance)
					{
						closeSqrDistance = sqrDistance;
						closeCoordinates = currentHex;
					}
				}

				// 現在の検索領域で埋まっていない最も近い座標を返す.
				if (closeCoordinates != null)
				{
					return closeCoordinates.Value;
				}

				// 検索領域を拡張
				HashSet<HexagonalCoordinates> nextSearchArea = new HashSet<HexagonalCoordinates>();
				// The next ring is the set of all neighbours of the current hexes; the HashSet
				// keeps each hex only once.
				foreach (var currentHex in currentSearchArea)
				{
					foreach (var candidateWorldAxis in currentHex.Neighbors)
					{
						if (!nextSearchArea.Contains(candidateWorldAxis))
						{
							nextSearchArea.Add(candidateWorldAxis);
						}
					}
				}

				// 新たな領域を作らないように、checkedCoordinatesに入れる.
				foreach (var checkedHex in currentSearchArea)
				{
					checkedCoordinates.Add(checkedHex);
				}

				currentSearchArea = nextSearchArea;
			}
		}

		protected void PrepareAudioClips()
		{
			// 共通SE
			foreach (ISoundPlayable soundPlayable in SoundConst.CommonSEArray)
			{
				// Prepares each sound in both arrays, common sounds first and island sounds
				// second.
				soundPlayable.Prepare();
			}

			// 島SE
			foreach (ISoundPlayable sound in IslandConstants.SEArray)
			{
				sound.Prepare();
			}
		}

		protected void UpdatePointerPosition(PointerEventData eventData)
		{
			// Stores the pointer position that PlaceLiftingTile later reads from IslandVariables.
			IslandVariables.Instance.SetPointerPosition(eventData);
		}

		protected void PlaceTileFromNoDisplay(long ownedTileId)
		{
			// Does nothing when the tile is unknown to the repository or is already on the island.
			var gotClientTile = ClientTileRepository.Instance.Get(ownedTileId);
			if (gotClientTile.IsEmpty)
			{
				return;
			}

			var clientTile = gotClientTile.Get();
			if (clientTile.IsDisplaying)
			{
				return;
			}

			// Projects the screen centre onto the plate at height 0, so a newly placed tile lands
			// on the free hex nearest the middle of the view.
			var center = CameraDirector.Instance.ScreenToCoordinateOnPlate(
				new Vector2(Screen.width / 2f, Screen.height / 2f), 0f);
			var gotCoordinates = this.SearchEmptyCoordinatesFromClientTileRepository(center);

			// 初配置.
			ClientTileRepository.Instance.Place(ownedTileId, gotCoordinates);
		}

		public static void RemoveClientTile(long ownedTileId, Action<long> funcToRemove)
		{
			// Static, so callers pass their own removal action; unknown tiles are logged and
			// skipped.
			Option<ClientTile> clientTileOpt = ClientTileRepository.Instance.Get(ownedTileId);
			if (clientTileOpt.IsEmpty)
			{
				Debug.Log("cannot find client tile");
				return;
			}

			ClientTile clientTile = clientTileOpt.Get();
			// Tiles marked as fixing are left untouched, and funcToRemove is not called for them.
			if (clientTile.IsFixing)
			{
				return;
			}

			funcToRemove(ownedTileId);
		}
	}
}
