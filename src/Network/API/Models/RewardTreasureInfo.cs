/*
 * Describes one reward: a TreasureInfo plus an inPresent flag and the owned tile or card record
 * the reward produced. Every icon-owner property forwards to reward, so reward must be non-null
 * before any of them is read. Rank is the only property that adds logic; it looks up card rarity
 * in CardStorage.
 */
using Belretec.Common.Storage;
using Belretec.Treasure;
using Elrezo;

namespace Belretec.Network.API.Models
{
	[InfoType("RewardTreasureInfo")]
	public class RewardTreasureInfo : InfoBase, ITreasureIconOwner, IQuantifiableTreasureIconOwner
	{
		public TreasureInfo reward;
		public bool inPresent;
		/// <summary>
		/// Either of these two fields may be null. StageRewardInfo.UpdateCache skips entries where
		/// they are null.
		/// </summary>
		public OwnedTileAppendInfo ownedTileAppendInfo;
		public OwnedCardInfo ownedCardInfo;

		public RewardTreasureInfo() {}

		public RewardTreasureInfo(
			TreasureInfo reward,
			bool inPresent,
			OwnedTileAppendInfo ownedTileAppendInfo,
			OwnedCardInfo ownedCardInfo
		)
		{
			this.reward = reward;
			this.inPresent = inPresent;
			this.ownedTileAppendInfo = ownedTileAppendInfo;
			this.ownedCardInfo = ownedCardInfo;
		}

		public override string ToString()
		{
			var item = "RewardTreasureInfo"
				+ " ( "
				+ "reward: " + reward
				+ ", inPresent: " + inPresent
				+ ", ownedTileAppendInfo: " + ownedTileAppendInfo
				+ ", ownedCardInfo: " + ownedCardInfo
				+ ")";
			return item;
		}

		/**********************/
		/* ITreasureIconOwner */
		/**********************/

		public bool IsCard {
			get { return reward.IsCard; }
		}

		public bool IsIsland {
			get { return reward.IsIsland; }
		}

		public bool IsItem {
			get { return reward.IsItem; }
		}

		public bool IsRation {
			get { return reward.IsRation; }
		}

		public bool IsGold {
			get { return reward.IsGold; }
		}

		public bool IsGem {
			get { return reward.IsGem; }
		}

		public int Rank
		{
			get
			{
				// The checks run in this order, and the first true flag wins. Every non-card
				// category ranks 1, and a treasure type matching none of them gives -1. For
				// example, a gold reward returns 1.
				if (IsCard)
				{
					// Looks up the card by TreasureCardId, follows its rarity data and casts the
					// rank to int. GetOrElse(1) yields 1 when the card or its rarity data is
					// absent.
					return BaseStorage<CardStorage, CardData>.Instance.GetDataById(TreasureCardId).FlatMap(card => card.RarityData).Map(rarity => (int)rarity.rank).GetOrElse(1);
				}
				if (IsIsland)
				{
					return 1;
				}
				if (IsItem)
				{
					return 1;
				}
				if (IsRation)
				{
					return 1;
				}
				if (IsGold)
				{
					return 1;
				}
				if (IsGem)
				{
					return 1;
				}
				return -1;
			}
		}

		public int TreasureType
		{
			get { return reward.treasureType; }
		}

		public int TreasureItemType
		{
			get { return reward.TreasureItemType; }
		}

		public long TreasureCardId
		{
			get { return reward.TreasureCardId; }
		}

		public long TreasureTileId
		{
			get { return reward.TreasureTileId; }
		}

		/****************************/
		/* IQuantifiableTreasureIconOwner */
		/****************************/

		public int? Quantity
		{
			get { return reward.Quantity; }
		}
	}
}
