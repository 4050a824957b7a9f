/*
 * Fills the result repository with locally built dummy data instead of contacting the server, then
 * sets isSync at once so the queued reports can preload. The result is a fixed win with AddedExp
 * as exp and AddedRate as epiLensCount. The normal reward and the bonus reward each hold one card,
 * one tile and one coin entry, and every owned card gains AddedExp.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Common.Cache;

namespace Belretec.Battle
{
	public class DebugBattleResultController : BattleResultController
	{
		protected void Awake() {
			// The callback is empty, so finishing the reports leaves the scene as it is.
			resultCallback = () => {
			};
		}

		protected override void ShowResult(BattleResultType resultType, bool sendResign, Action callback)
		{
			var captainStatuses = GetCaptainStatuses(Singletons.players.SelfPlayer);

			BattleResultRepository.Instance.ResultModel = CreateDummyData();
			BattleResultRepository.Instance.CaptainStatusList = captainStatuses;
			BattleResultRepository.Instance.SetBeforeCaptains(selfOwnedCards);
			// Before holds the cards as they were, and after holds the same cards with AddedExp
			// added to exp.
			BattleResultRepository.Instance.UpdateAfterCaptain(GetAfterCaptainList(selfOwnedCards));

			// There is no failure path here, so callback is never called.
			isSync = true;
		}

		private List<CaptainStatusInfo> GetCaptainStatuses(Player player)
		{
			// Statuses cover all of the player's captains, each given by color number and marked
			// alive unless dead.
			return player.camp.GetAllCaptains().Select(captain => new CaptainStatusInfo(((int)captain.Color), !captain.IsDead)).ToList();
		}

		private List<OwnedCardInfo> GetAfterCaptainList(Dictionary<UnitColor, OwnedCardInfo> selfOwnedCards)
		{
			var list = new List<OwnedCardInfo>();
			foreach (var card in selfOwnedCards.Values)
			{
				// Each card is copied with only exp changed; for example, exp 1200 becomes 1500
				// with the default AddedExp of 300.
				list.Add(new OwnedCardInfo(card.id, card.cardId, card.exp + AddedExp, card.rarityPoint, card.locked, card.limitLevelRarityId));
			}
			return list;
		}

		[SerializeField]
		private int AddedRate = 1;
		[SerializeField]
		private int AddedExp = 300;

		private BattleResultModel CreateDummyData()
		{
			var battleReward = CreateReward();
			// A second, separate call builds the bonus reward, so the two lists hold distinct
			// objects.
			var battleBonusReward = Option.Some(CreateReward());

			return new BattleResultModel(
				BattleResultType.Win,
				exp: AddedExp,
				epiLensCount: AddedRate,
				battleReward: battleReward,
				battleBonusReward: battleBonusReward,
				battleEventRecords: new List<BattleEventRecordInfo>(),
				true
			);
		}

		private BattleRewardModel CreateReward()
		{
			// Each block builds one reward entry, setting typeId together with whichever payload
			// it fills: a card, a tile, or none for the coin amount of 10.
			List<RewardTreasureInfo> list = new List<RewardTreasureInfo>();

			//情報登録
			{
				var reward = new RewardTreasureInfo();
				list.Add(reward);

				reward.reward = new TreasureInfo(
					typeId: 3,
					itemOwnTypeId: 0,
					amount: 1,
					treasureCard: new TreasureCardInfo(
						cardId: 1011L,
						limitLevelId: 0,
						level: 0
					),
					treasureTile: null,
					treasureItem: null
				);
				reward.inPresent = false;
				reward.ownedTileAppendInfo = null;
				reward.ownedCardInfo = new OwnedCardInfo(
					id: 99999L,
					cardId: 1011L,
					exp: 0L,
					rarityPoint: 0,
					locked: false,
					limitLevelRarityId: 5L
				);
			}

			//タイル
			{
				var reward = new RewardTreasureInfo();
				list.Add(reward);

				reward.reward = new TreasureInfo(
					typeId: 4,
					itemOwnTypeId: 0,
					amount: 1,
					treasureCard: null,
					treasureTile: new TreasureTileInfo(
    					tileId: 101L
					),
					treasureItem: null
				);
				reward.inPresent = false;
				reward.ownedTileAppendInfo = new OwnedTileAppendInfo(
    				ownedTile: new OwnedTileInfo(
    					id: 99999L,
    					tileId: 101L,
    					ownedTileGroupId: 99999L,
    					limitDate: new DateTime(),
    					placingNum: 0L,
    					locked: false
    				),
    				ownedTilePositions: new List<OwnedTilePositionInfo>()
				);
				reward.ownedCardInfo = null;
			}

			//コイン
			{
				var reward = new RewardTreasureInfo();
				list.Add(reward);

				reward.reward = new TreasureInfo(
					typeId: 10,
					itemOwnTypeId: 0,
					amount: 10,
					treasureCard: null,
					treasureTile: null,
					treasureItem: null
				);
				reward.inPresent = false;
				reward.ownedTileAppendInfo = null;
				reward.ownedCardInfo = null;
			}
			return new BattleRewardModel(list);
		}
	}
}
