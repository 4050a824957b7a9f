/*
 * Holds a card's current state and, optionally, its state after growth, and derives display data
 * for level, HP, attack, speed, rarity and cost from both. SetBaseCardData fills the old side and
 * SetNewCardData fills the new side. Each Source getter returns null when neither card is set.
 * Stats come from the new card when present and otherwise repeat the old value, giving a zero
 * diff; with no old card, the old value counts as zero. Levels are computed from experience
 * through ExperienceStorage and cached until the matching setter runs again.
 */
using System;
using Belretec.Card.UI;
using Belretec.Constants;
using Belretec.Common;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Card.UI.Parts
{
	/// <summary>現状（更新後）の状態と、これから発生するカードの成長をまとめて保持するための資料となるクラス </summary>
	public class CardParameterBuilderSource
	{
		/// <summary>元々のカードデータ </summary>
		CardData oldCardData;

		/// <summary>現状の経験値</summary>
		long? oldExperience;

		/// <summary> 現状のレアリティポイント </summary>
		long? oldRarityPoint;

		/// <summary> 現状のレベル上限 </summary>
		long? oldMaxLevel;

		/// <summary> 突破回数 </summary>
		long? oldLimitBreak;


		/// <summary>新しく（これから発生する）のカードデータ </summary>
		CardData newCardData;

		/// <summary>新しく（これから発生する）経験値 </summary>
		long? newExperience;

		/// <summary> 新しいレアリティポイント </summary>
		long? newRarityPoint;

		/// <summary> 新しいレベル上限 </summary>
		long? newMaxLevel;

		/// <summary> 新しい限界突破回数 </summary>
		long? newLimitBreak;

		/// <summary>
		/// Cached results of NewLevel and OldLevel. The setters reset them to null so the next read
		/// recomputes from the new input.
		/// </summary>
		long? newLevel;
		long? oldLevel;

		public CardParameterBuilderSource()
		{
		}

		/// <summary> 基礎データの入力　最初に呼ぶこと。 </summary>
		public void SetBaseCardData( 
			Elrezo.Option<CardData> cardOption,
			long? experience, long? rarityPoint, long? maxLevel, long? limitBreak)
		{
			// An empty option returns at once and leaves every field, including earlier values,
			// unchanged.
			if(cardOption.IsEmpty){
				return;
			}

			this.oldCardData = cardOption.Get();
			this.oldExperience = experience;
			this.oldRarityPoint = rarityPoint;
			this.oldLevel = null;
			this.oldMaxLevel = maxLevel;
			this.oldLimitBreak = limitBreak;
		}

		/// <summary> 新規データの入力。育成結果の場合に呼ばれる。</summary>
		public void SetNewCardData( 
			Elrezo.Option<CardData> cardOption,
			long? experience, long? rarityPoint, long? maxLevel, long? limitBreak)
		{
			if(cardOption.IsEmpty){
				return;
			}

			this.newCardData = cardOption.Get();
			this.newExperience = experience;
			this.newRarityPoint = rarityPoint;
			this.newLevel = null;
			this.newMaxLevel = maxLevel;
			this.newLimitBreak = limitBreak;
		}

		/// <summary> 更新があった場合はnewCardDataを、無い場合はoldCardDataを返す。何も無い場合はNoneを返す </summary>
		public Elrezo.Option<CardData> CardData(){
			if(newCardData != null){
				return Elrezo.Option<CardData>.Some(newCardData);
			}
			else if(oldCardData != null){
				return Elrezo.Option<CardData>.Some(oldCardData);
			}
			return Elrezo.Option<CardData>.None();
		}

		static long Level(long? experience, long? maxLevel)
		{
			// Missing experience falls back to ExperienceData.undefinedExperinece before the
			// lookup, and the level is then capped at maxLevel. Example: if GetLevel gives 45 and
			// maxLevel is 40, the result is 40; with maxLevel null it is 45.
			long exp = experience == null ? ExperienceData.undefinedExperinece : experience.Value;
			long lv = ExperienceStorage.Instance.GetLevel(exp);
			if(maxLevel != null){
				long max = maxLevel.Value;
				if (lv >= max) {
					lv = max;
				}
			}
			return lv;
		}


		/// <summary>新しいレベルの取得 </summary>
		long NewLevel
		{
			get{
				if(newLevel != null){ return newLevel.Value; }
				newLevel = Level(newExperience, newMaxLevel);
				return newLevel.Value;
			}
		}

		/// <summary>古いレベルの取得 </summary>
		long OldLevel
		{
			get{
				if(oldLevel != null){ return oldLevel.Value; }
				oldLevel = Level(oldExperience, oldMaxLevel);
				return oldLevel.Value;
			}
		}

		/// <summary>各種レベルに関するレベル情報を保持したLevelSourceを返す「レベル限界は自動算出」 </summary>
		public LevelSource LevelSource()
		{
			if(oldCardData == null && newCardData == null){
				return null;
			}

			// The old values form the baseline for every diff. The level cap falls back to the
			// rarity's maxLevel when no explicit cap was given.
			long baseExperience = oldExperience == null ? 0 : oldExperience.Value;
			long baseLevel = OldLevel;
			long maxLv = baseLevel;

			if(oldCardData != null)
			{
				var odc = oldCardData.RarityData;
				if(odc.IsEmpty){
					Debug.LogError(CardErrorMessage.CannotFindRarityData(oldCardData.rarityId));
					return null;
				}
				maxLv = oldMaxLevel == null ? odc.Get().maxLevel : oldMaxLevel.Value;
			}

			long experience = baseExperience;
			long level = baseLevel;
			long lvMax = maxLv;

			// The new side is used only when new experience is set. Otherwise the old level and
			// cap are kept, so their diffs are zero.
			if(newExperience != null)
			{
				experience = newExperience.Value;
				level = NewLevel;
				var odc = newCardData.RarityData;
				if(odc.IsEmpty){
					Debug.LogError(CardErrorMessage.CannotFindRarityData(newCardData.rarityId));
					return null;
				}
				lvMax = newMaxLevel == null ? odc.Get().maxLevel : newMaxLevel.Value;
			}

			// The bar spans from the total experience of the current level to that of the next
			// level, capped at lvMax. Example: at level 10 with lvMax 10, both lookups use level
			// 10, so both ends match and NextExperience is zero.
			int minExperienceOnCurrentLevel = ExperienceStorage.Instance.SafeGetDataByLevel(level).totalExperience;
			int maxExperienceOnCurrentLevel = ExperienceStorage.Instance.SafeGetDataByLevel(
				Math.Min(level + 1, lvMax)
			).totalExperience;

			// 表示用ケア
			experience = Math.Min(experience, maxExperienceOnCurrentLevel);

			return new LevelSource(
				level, level - baseLevel,
				lvMax, lvMax - maxLv,
				minExperienceOnCurrentLevel, experience, experience-baseExperience, maxExperienceOnCurrentLevel
			);
		}

		/// <summary>各種Hpに関する情報を保持したHpSourceを返す </summary>
		public HpSource HpSource()
		{
			if(newCardData == null && oldCardData == null){
				return null;
			}

			// Without an old card the old HP counts as 0, so the diff is the full new HP. Without
			// a new card the new HP repeats the old one, so the diff is 0. Example: 100 before and
			// 120 after gives HpSource(120, 20).
			int old = oldCardData == null ? 0 : oldCardData.GetHP(OldLevel);
			int new_ = newCardData == null ? old : newCardData.GetHP(NewLevel);

			return new HpSource(new_, new_ - old);
		}
		/// <summary>各種Attackに関する情報を保持したAttackSourceを返す </summary>
		public AttackSource AttackSource()
		{
			if(newCardData == null && oldCardData == null){
				return null;
			}

			int old = oldCardData == null ? 0 : oldCardData.GetAttack(OldLevel);
			int new_ = newCardData == null ? old : newCardData.GetAttack(NewLevel);

			return new AttackSource(new_, new_ - old);
		}

		/// <summary>各種Speedに関する情報を保持したSpeedSourceを返す </summary>
		public SpeedSource SpeedSource()
		{
			if(newCardData == null && oldCardData == null){
				return null;
			}

			int old = oldCardData == null ? 0 : oldCardData.GetSpeed(OldLevel);
			int new_ = newCardData == null ? old : newCardData.GetSpeed(NewLevel);

			return new SpeedSource(new_, new_ - old);
		}

		/// <summary>レアリティに関する情報を保持したRaritySourceを返す </summary>
		public RaritySource RaritySource()
		{
			if(newCardData == null && oldCardData == null){
				return null;
			}

			long rarity = 0;
			RarityData rarityData = null;
			long rarityPoint = 0;
			long rank = 0;
			if(oldCardData != null)
			{
				var ord = oldCardData.RarityData;
				if(ord.IsEmpty){
					Debug.LogError(CardErrorMessage.CannotFindRarityData(oldCardData.rarityId));
					return null;
				}
				rarityData = ord.Get();
				// The limit break count adds to the rarity's base rank, and stays 0 when none is
				// given. The rarity point falls back to the rarity's own value.
				rarity = oldLimitBreak == null ? rarity : oldLimitBreak.Value;
				rarityPoint = oldRarityPoint == null ? rarityData.rarityPoint : oldRarityPoint.Value;
				rank = rarityData.rank + rarity;
			}

			long rp = rarityPoint;
			long newRank = rank;
			if(newCardData != null)
			{
				var nrd = newCardData.RarityData;
				if(nrd.IsEmpty){
					Debug.LogError(CardErrorMessage.CannotFindRarityData(newCardData.rarityId));
					return null;
				}
				rarityData = nrd.Get();
				// The new side inherits the old limit break and rarity point when no new value is
				// given. So the rank changes only through a different rarity or a new count.
				rarity = newLimitBreak == null ? rarity : newLimitBreak.Value;
				rp = newRarityPoint == null ? rp : newRarityPoint.Value;
				newRank = rarityData.rank + rarity;
			}

			// The bar runs from the points needed for the reached rank to those needed for the
			// next rank. When no next rank is defined, the maximum equals the current points.
			// Example: 80 current points with the next rank needing 50 are clamped to 50.
			long minrp = GetRequisiteRarityPoint(newRank, newCardData ?? oldCardData);
			long maxrp = RarityData.GetRequisiteRarityPoint(newRank + 1).GetOrElse(rp);
			rp = Math.Min(rp, maxrp);
			return new RaritySource(rarityData, newRank != rank, minrp, rp, rp-rarityPoint, maxrp, rarity);
		}

		long GetRequisiteRarityPoint(long newRank, CardData cardData)
		{
			// Captain anima cards use a fixed minimum instead of the rank table.
			if(cardData.IsCaptainAnima) return Belretec.Common.Storage.CardData.CaptainAnimaNormalRarityPoint;
			return RarityData.GetRequisiteRarityPoint(newRank).GetOrElse(0);
		}

		/// <summary> レアリティポイントが定義されているかどうか </summary>
		public bool IsRarityPointDefined()
		{
			// With a new card only the new rarity point counts. Otherwise both the old card and
			// its point must be set.
			if(newCardData != null){ return newRarityPoint != null; }
			return oldCardData != null && oldRarityPoint != null;
		}

		/// <summary>コストに関する情報を保持したCostSourceを返す </summary>
		public CostSource CostSource()
		{
			if(newCardData == null && oldCardData == null){
				return null;
			}

			int old = oldCardData == null ? 0 : oldCardData.cost;
			int new_ = newCardData == null ? old : newCardData.cost;
			return new CostSource(new_, new_ - old);
		}
		

	}
}
