/*
 * Supplies the tutorial's preset cards for one first captain. Every stored row is filtered by the
 * captain's integer value and converted into DeckCardInfo or OwnedCardInfo for each tutorial
 * stage: before and after battle, reward, composition and evolution. The captain's own card is the
 * row whose color equals TutorialBattleColorStorage.GetFirstCaptainColor. Getters that return one
 * card take the first such row and throw through First() when none exists. Battle stages read the
 * battle* fields, while evolution and uncomposited cards read cardId, exp and rarityPoint.
 */
using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Elrezo;
using System.Linq;

namespace Belretec.Common.Storage
{
	/// <summary>
	/// チュートリアルデッキカードストレージデータ
	/// </summary>
	public class TutorialDeckCardData : BaseStorageData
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
		/// カードの色
		/// </summary>
		public int color;
		/// <summary>
		/// ショップ表示専用経験値
		/// </summary>
		public int exp;
		/// <summary>
		/// ショップ表示専用レアリティ
		/// </summary>
		public int rarityPoint;
		/// <summary>
		/// バトル情報カードID
		/// </summary>
		public long battleCardId;
		/// <summary>
		/// バトル情報経験値
		/// </summary>
		public int battleExp;
		/// <summary>
		/// バトル情報レアリティ
		/// </summary>
		public int battleRarityPoint;
	}

	/// <summary>
	/// チュートリアルデッキカードストレージ
	/// </summary>
	public class TutorialDeckCardStorage : BaseStorage<TutorialDeckCardStorage, TutorialDeckCardData>
	{
		/// <summary>
		/// 指定したファーストキャプテンのデッキカード情報を返す
		/// </summary>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		/// <returns>デッキカード情報</returns>
		public List<DeckCardInfo> GetDeckCardInfo(FirstCaptain firstCaptain)
		{
			// Returns an empty list when no row matches; each matching row is converted with its
			// color possibly remapped.
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Select(data => ConvertToDeckCardInfo(firstCaptain, data))
				.ToList();
		}

		/// <summary>
		/// TutorialDeckCardDataをDeckCardInfoに変換する
		/// </summary>
		/// <returns>DeckCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		/// <param name="data">TutorialDeckCardData</param>
		private DeckCardInfo ConvertToDeckCardInfo(FirstCaptain firstCaptain, TutorialDeckCardData data)
		{
			// Rescans every color row for each card converted, keeping only rows of the same first
			// captain whose originalColor equals this card's color.
			var w = TutorialBattleColorStorage.Instance.GetAll()
				.Where(a => a.firstCaptain == (int) firstCaptain)
				.Where(a => a.originalColor == data.color);

			var opt = w.FirstOpt();
			if (opt.IsDefined)
			{
				// 初期色と同じカードは色号を変換する
				return new DeckCardInfo(opt.Value.tutorialColor, data.id);
			}
			else
			{
				// With no mapping row the card keeps its stored color, so colors absent from the
				// color table pass through unchanged.
				return new DeckCardInfo(data.color, data.id);
			}
		}

		/// <summary>
		/// バトル直前の指定したファーストキャプテンのOwnedCardInfoを取得する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public OwnedCardInfo GetCaptainOwnedCardInfoBeforeBattle(FirstCaptain firstCaptain)
		{
			return GetCaptainOwnedCard(firstCaptain, false);
		}

		/// <summary>
		/// バトル後の指定したファーストキャプテンのOwnedCardInfoを取得する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public OwnedCardInfo GetCaptainOwnedCardInfoAfterBattle(FirstCaptain firstCaptain)
		{
			return GetCaptainOwnedCard(firstCaptain, true);
		}

		/// <summary>
		/// 指定したファーストキャプテンのキャプテンOwnedCardInfoを取得する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		/// <param name="afterBattle">true:バトル後の状態にする false:バトル前の状態のままにする</param>
		private OwnedCardInfo GetCaptainOwnedCard(FirstCaptain firstCaptain, bool afterBattle)
		{
			// The captain card is identified by color alone, so the row whose color equals the
			// captain's color decides the result; if several rows share it, the earliest in GetAll
			// order wins.
			int captainOriginalColor = TutorialBattleColorStorage.Instance.GetFirstCaptainColor(firstCaptain);

			// First() throws InvalidOperationException when no row of this captain has that color.
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Where(data => data.color == captainOriginalColor)
				.Select(data => ConvertToOwnedCardInfo(data, afterBattle))
				.First();
		}

		/// <summary>
		/// 指定したファーストキャプテンのデッキカードを所持カードに変換する
		/// </summary>
		/// <returns>所持カード情報</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public List<OwnedCardInfo> GetOwnedCardsInDeck(FirstCaptain firstCaptain)
		{
			// Every deck row of the captain, not just the captain card, gets pre-battle values.
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Select(data => ConvertToOwnedCardInfo(data, false))
				.ToList();
		}

		/// <summary>
		/// バトル終了後の指定したファーストキャプテンのカード情報取得
		/// </summary>
		/// <returns>所持カード情報</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public List<OwnedCardInfo> GetOwnedCardsAfterBattle(FirstCaptain firstCaptain)
		{
			// Every row gets the 100-exp bonus, unlike GetOwnedCardsAfterComposition, which boosts
			// only the captain-colored row.
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Select(data => ConvertToOwnedCardInfo(data, true))
				.ToList();
		}

		/// <summary>
		/// TutorialDeckCardDataをOwnedCardInfoに変換する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="data">TutorialDeckCardData</param>
		/// <param name="afterBattle">バトル後ならばtrue</param>
		private OwnedCardInfo ConvertToOwnedCardInfo(TutorialDeckCardData data, bool afterBattle)
		{
			// All values come from the battle* fields; cardId, exp and rarityPoint are ignored
			// here. Example: battleExp 250 gives exp 250 before battle and 350 after.
			return new OwnedCardInfo
			(
				data.id,
				data.battleCardId,
				data.battleExp + ( afterBattle ? 100 : 0 ),
				data.battleRarityPoint,
				// 前編成
				false,
				// パラメータ2(進化素材利用有無)
				0
			);
		}

		/// <summary>
		/// 指定したファーストキャプテンの獲得済みカード情報を取得する
		/// （デッキカードの先頭から3つ分の情報を所持カード情報として返す）
		/// </summary>
		/// <returns>獲得済みカード情報</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public List<OwnedCardInfo> GetRewardCards(FirstCaptain firstCaptain)
		{
			int originalColor = TutorialBattleColorStorage.Instance.GetFirstCaptainColor(firstCaptain);
			// Throws via First() if the captain has no row in its own color; that single row is
			// the source of all three rewards.
			TutorialDeckCardData firstData = GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Where(data => data.color == originalColor)
				.First();

			// Repeats the same row three times and passes the zero-based index as the offset, so a
			// row with id 7 yields owned IDs 1007, 1008 and 1009, keeping the three entries
			// distinct.
			return Enumerable.Repeat(firstData, 3).Select((data, no) => ConvertToRewardCardInfo(data, no)).ToList();
		}

		/// <summary>
		/// TutorialDeckCardDataを獲得済みカード情報に変換する
		/// </summary>
		/// <returns>獲得済みカード情報</returns>
		/// <param name="data">TutorialDeckCardData</param>
		/// <param name="idOffset">ID_OFFSET</param>
		public OwnedCardInfo ConvertToRewardCardInfo(TutorialDeckCardData data, long idOffset)
		{
			// Rewards use battleCardId and battleRarityPoint but start at exp 0; the ID is 1000
			// plus the offset plus the row id, so equal offsets for the same row give equal IDs.
			return new OwnedCardInfo
			(
				1000 + idOffset + data.id,
				data.battleCardId,
				0,
				data.battleRarityPoint,
				// 前編成
				false,
				// パラメータ2(進化素材利用有無)
				0
			);
		}

		/// <summary>
		/// 合成直後の指定したファーストキャプテンのキャプテンOwnedCardInfoを取得する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public OwnedCardInfo GetCaptainOwnedCardInfoAfterComposition(FirstCaptain firstCaptain)
		{
			// Always passes true, so the captain card comes back in its composited form; throws
			// via First() when no captain-colored row exists.
			int originalColor = TutorialBattleColorStorage.Instance.GetFirstCaptainColor(firstCaptain);
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Where(data => data.color == originalColor)
				.Select(data => ConvertToOwnedCardInfoAfterComposition(data, true))
				.First();
		}

		/// <summary>
		/// 合成後の指定したファーストキャプテンのキャプテンOwnedCardInfoを取得する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public List<OwnedCardInfo> GetOwnedCardsAfterComposition(FirstCaptain firstCaptain)
		{
			int originalColor = TutorialBattleColorStorage.Instance.GetFirstCaptainColor(firstCaptain);
			// Only the row whose color equals the captain's color is treated as composited; every
			// other row keeps its cardId, exp and rarityPoint.
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Select(data => ConvertToOwnedCardInfoAfterComposition(data, data.color == originalColor))
				.ToList();
		}

		/// <summary>
		/// TutorialDeckCardDataを合成完了後のOwnedCardInfoに変換する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="data">TutorialDeckCardData</param>
		/// <param name="compositioned">合成済みの場合はtrue、合成直前の場合はfalse</param>
		private OwnedCardInfo ConvertToOwnedCardInfoAfterComposition(TutorialDeckCardData data, bool compositioned)
		{
			if (!compositioned)
			{
				// バトル情報カードの色が違う場合は、合成されていないデッキ構成時の所持カード情報になる
				return new OwnedCardInfo
				(
					data.id,
					data.cardId,
					data.exp,
					data.rarityPoint,
					// 前編成
					false,
					// パラメータ2(進化素材利用有無)
					0
				);
			}

			// バトル情報カードの色が合成元カードと同じ色の場合は、合成が完了したデッキ構成時の所持カードが返る
			int compositeExpBonus = RarityStorage.Instance.GetDataById(1)
				.Map(a => a.compositeExpBonus)
				.GetOrElse(90);

			// compositeExpBonus falls back to 90 when rarity row 1 is missing. The exp adds 100
			// plus three times that bonus, and rarity is multiplied by 4; for example battleExp
			// 200 with bonus 90 gives 570 exp, and battleRarityPoint 2 gives 8.
			return new OwnedCardInfo
			(
				// _id：デッキカードID
				data.id,
				// card_id：行動核と合成完了済みカードID
				data.battleCardId,
				// exp：経験値 + 合成増加経験値
				data.battleExp + 100 + (compositeExpBonus * 3),
				// レアリティ
				data.battleRarityPoint * 4,
				// 前編成
				false,
				// パラメータ2(進化素材利用有無)
				0
			);
		}

		/// <summary>
		/// 進化直後の指定したファーストキャプテンのキャプテンOwnedCardInfoを取得する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public OwnedCardInfo GetCaptainOwnedCardInfoAfterEvolution(FirstCaptain firstCaptain)
		{
			// Throws via First() when no captain-colored row exists; otherwise converts that row
			// with evolution values.
			int originalColor = TutorialBattleColorStorage.Instance.GetFirstCaptainColor(firstCaptain);
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Where(data => data.color == originalColor)
				.Select(data => ConvertToOwnedCardInfoAfterEvolution(data))
				.First();
		}

		/// <summary>
		/// 進化後の指定したファーストキャプテンのキャプテンOwnedCardInfoを取得する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public List<OwnedCardInfo> GetOwnedCardsAfterEvolution(FirstCaptain firstCaptain)
		{
			// Unlike the composition list, every row is converted the same way, with no
			// captain-specific boost.
			return GetAll()
				.Where(data => data.firstCaptain == (int) firstCaptain)
				.Select(data => ConvertToOwnedCardInfoAfterEvolution(data))
				.ToList();
		}
		/// <summary>
		/// TutorialDeckCardDataを進化完了後のOwnedCardInfoに変換する
		/// </summary>
		/// <returns>OwnedCardInfo</returns>
		/// <param name="data">TutorialDeckCardData</param>
		private OwnedCardInfo ConvertToOwnedCardInfoAfterEvolution(TutorialDeckCardData data)
		{
			// After evolution the card uses cardId, exp and rarityPoint, so the result equals the
			// uncomposited branch of ConvertToOwnedCardInfoAfterComposition.
			return new OwnedCardInfo
			(
				// _id：デッキカードID
				data.id,
				// card_id：合成前の所持カードID
				data.cardId,
				// exp：経験値
				data.exp,
				// 合成前の所持カードレアリティ
				data.rarityPoint,
				// 前編成
				false,
				// パラメータ2(進化素材利用有無)
				0
			);
		}
	}
}
