using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using System.Linq;

namespace Belretec.Common.Storage
{
	/// <summary>
	/// チュートリアルバトル勝利時の獲得済みカードストレージデータ
	/// </summary>
	public class TutorialBattleRewardCardData : BaseStorageData
	{
		/// <summary>
		/// ファーストキャプテン
		/// (0はダミー)
		/// </summary>
		public int firstCaptain;
		/// <summary>
		/// カードID
		/// </summary>
		public long cardId;
		/// <summary>
		/// 経験値
		/// </summary>
		public int exp;
		/// <summary>
		/// レアリティポイント
		/// </summary>
		public int rarityPoint;
	}

	/// <summary>
	/// チュートリアルバトル勝利時の獲得済みカードストレージ
	/// </summary>
	public class TutorialBattleRewardCardStorage : BaseStorage<TutorialBattleRewardCardStorage, TutorialBattleRewardCardData>
	{
		/// <summary>
		/// 指定したファーストキャプテンの獲得済みカード情報を取得する
		/// </summary>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		/// <returns>獲得済みカード情報</returns>
		public List<OwnedCardInfo> GetRewardCards(FirstCaptain firstCaptain)
		{
			int fc = (int)firstCaptain;
			// Gives an empty list when no row has this captain's number.
			return GetAll()
				.Where(a => a.firstCaptain == fc)
				.Select(a => ConvertToOwnedCardInfo(a))
				.ToList();
		}

		/// <summary>
		/// TutorialBattleRewardCardDataをOwnedCardInfoに変換
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="data">TutorialBattleRewardCardData</param>
		private OwnedCardInfo ConvertToOwnedCardInfo(TutorialBattleRewardCardData data)
		{
			// Every reward card gets the same _id of 1000, so callers cannot tell these cards
			// apart by _id; exp and rarity come straight from the row.
			return new OwnedCardInfo
			(
				// _id：チュートリアル勝利選択所持カードID
				1000,
				// card_id：カードID
				data.cardId,
				// 経験値
				data.exp,
				// レアリティ
				data.rarityPoint,
				// 前編成
				false,
				// パラメータ2(進化素材利用有無)
				0
			);
		}
	}
}
