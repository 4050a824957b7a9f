/*
 * Transaction codes from Buy 1 to ShopCost 33, skipping 11, plus Other at 99.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum TransactionType
	{
		Buy = 1,
		BattleReward,
		StageReward,
		PresentCampaign,
		BuyBonus,
		ShopProduct,
		StageCost,
		GachaReward,
		Rollback,
		SystemAdd,
		CancelTileLevelUp = 12,
		CompleteTileLevelUp,
		TestPayment,
		MissionReward,
		ExtendOwnedCard,
		StageFirstReward,
		PickFromTile,
		ItemUse,
		LimitBreak,
		Evolution,
		SellCard,
		SellTile,
		/// <summary>
		/// Pinned at 24, the value the member after SellTile would get anyway; a member inserted
		/// above would leave two members at 24.
		/// </summary>
		LoginBonus = 24,
		GachaCost,
		PaymentAdditionCampaign,
		TileLevelUpCost,
		BattleResultReward,
		StageResultReward,
		BattleEventReward,
		Initialization,
		SerialCode,
		ShopCost,
		Other = 99
	}
}
