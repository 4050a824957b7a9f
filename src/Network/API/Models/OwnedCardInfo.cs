/*
 * Models one card the player owns, as sent by the server, and works out its game stats by joining
 * the server fields with static master data. That master data is looked up by cardId and
 * limitLevelRarityId in the card, rarity, attribute and experience storages. Most derived values
 * are computed on first read and kept in nullable backing fields for the life of the instance.
 * Nothing here clears those fields, so changing exp or cardId after a read does not change a
 * result already stored. Level depends on MaxLevel, which depends on LimitBreak and the rarity
 * rank, so reading Level resolves that whole chain. Static helpers compare two owned cards fetched
 * from OwnedCardsCache for feeding and composition, and the later sections decide whether
 * evolution or a limit break applies and whether the experience and rarity points held are enough.
 */
using System;
using System.Linq;
using Belretec.Card;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("OwnedCardInfo")]
    public class OwnedCardInfo : InfoBase
    {
        /// <summary>
        /// Sentinel for an owned card id that points at nothing; IsValidId rejects it because it is
        /// negative.
        /// </summary>
        public static long UndefinedId = -1;

        /// <summary>
        /// Fallback label that RarityText and RarityShortText return when rarity data cannot be
        /// found; it is never cached, so the lookup is tried again on the next read.
        /// </summary>
        private static string undefinedRarityText = "レアリティ";

        /// <summary>
        /// Id of this owned instance, distinct from cardId, which is the key for the master card
        /// data.
        /// </summary>
        public long id;

        public long cardId;

        /// <summary>
        /// Accumulated experience; Level is derived from it and capped by MaxLevel.
        /// </summary>
        public long exp;

        /// <summary>
        /// Rarity points held, compared against what the next evolution or limit break requires.
        /// </summary>
        public int rarityPoint;

        public bool locked;

        /// <summary>
        /// Id of the rarity reached through limit breaks; its rank and maxLevel drive LimitBreak
        /// and MaxLevel.
        /// </summary>
        public long limitLevelRarityId;

        #region Cheched Constructor

        // ReSharper disable once UnusedMember.Global
        public OwnedCardInfo()
        {
        }

        /// <summary>
        /// Sets every server field as given; no derived value is computed until a property is read.
        /// </summary>
        public OwnedCardInfo(long id, long cardId, long exp, int rarityPoint, bool locked, long limitLevelRarityId)
        {
            this.id = id;
            this.cardId = cardId;
            this.exp = exp;
            this.rarityPoint = rarityPoint;
            this.locked = locked;
            this.limitLevelRarityId = limitLevelRarityId;
        }

        #endregion

        public override string ToString()
        {
            return $"OwnedCardInfo ( id: {id}, cardId: {cardId}, exp: {exp}, rarityPoint: {rarityPoint}, locked: {locked}, limitLevelRarityId: {limitLevelRarityId})";
        }

        #region CardData

        /// <summary>
        /// Looked up in CardStorage on every access and not cached; it is empty when cardId has no
        /// master entry, and each card-based property below handles that case.
        /// </summary>
        public Option<CardData> CardData
        {
            get { return CardStorage.Instance.GetDataById(cardId); }
        }

        /// <summary>
        /// Rarity of the base card definition; empty when either the card or its rarity is missing.
        /// </summary>
        public Option<RarityData> RarityData
        {
            get { return CardData.FlatMap(c => c.RarityData); }
        }

        /// <summary>
        /// Looked up directly by limitLevelRarityId, not through the card, so it can be present
        /// even when the card data is missing.
        /// </summary>
        public Option<RarityData> LimitLevelRarityData
        {
            get { return RarityStorage.Instance.GetDataById(limitLevelRarityId); }
        }

        public Option<CardAttributeData> CardAttributeData
        {
            get { return CardAttributeStorage.Instance.GetDataByCardId(cardId); }
        }

        #endregion

        #region Database Data

        /// <summary>
        /// Cached hero id; stays null until HeroId is first read.
        /// </summary>
        private long? heroId;

        public long HeroId
        {
            get
            {
                if (heroId != null)
                {
                    return heroId.Value;
                }

                // When card data is missing, the error is logged and -1 is cached, so later reads
                // return -1 without logging again.
                var cardData = CardData;
                if (cardData.IsEmpty)
                {
                    Debug.LogError(CardErrorMessage.CannotFindCardData(cardId));
                    heroId = -1;
                }
                else
                {
                    heroId = cardData.Get().heroId;
                }

                return heroId.Value;
            }
        }

        public static bool IsValidId(long? ownedCardId)
        {
            // A null id is invalid; otherwise the non-negative rule of the long overload applies.
            return ownedCardId != null && IsValidId(ownedCardId.Value);
        }

        /// <summary>
        /// Zero counts as valid; only negative ids such as UndefinedId are rejected.
        /// </summary>
        public static bool IsValidId(long ownedCardId)
        {
            return ownedCardId >= 0;
        }

        private long? maxLevel;

        /// <summary>
        /// カードのレベル上限
        /// </summary>
        public long MaxLevel
        {
            get
            {
                if (maxLevel != null)
                {
                    return maxLevel.Value;
                }

                // After at least one limit break, the level cap comes from the limit-level rarity
                // instead of the card's own rarity.
                if (LimitBreak > 0)
                {
                    maxLevel = LimitLevelRarityData.Map(r => r.maxLevel).Get();
                }
                else
                {
                    var rarityData = RarityData;
                    if (rarityData.IsEmpty)
                    {
                        Debug.LogError(CardErrorMessage.CannotFindRarityData(cardId));
                        // Returns 0 without caching it, so each later read repeats the lookup and
                        // logs again.
                        return 0;
                    }

                    maxLevel = rarityData.Get().maxLevel;
                }

                return maxLevel.Value;
            }
        }

        private long? limitBreak;

        /// <summary>
        /// カードのレアリティ突破回数
        /// </summary>
        public long LimitBreak
        {
            get
            {
                if (limitBreak != null)
                {
                    return limitBreak.Value;
                }

                // Counts how many rank steps the limit-level rarity sits above the card's own
                // rarity, floored at 0. With limit rank 4 and card rank 2 the result is 2, and a
                // missing limit rarity counts as rank 1.
                long maxRarity = LimitLevelRarityData.Map(r => r.rank).GetOrElse(1);
                limitBreak = Math.Max(maxRarity - RarityRank, 0);
                return limitBreak.Value;
            }
        }

        private long? level;

        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// カードのレベル
        /// </summary>
        public long Level
        {
            get
            {
                if (level != null)
                {
                    return level.Value;
                }

                // Level from experience, clamped to MaxLevel: if exp maps to level 45 and MaxLevel
                // is 40, Level is 40. When rarity data is missing, MaxLevel is 0, so Level becomes
                // 0 and that 0 is cached.
                level = Math.Min(ExperienceStorage.Instance.GetLevel(exp), MaxLevel);
                return level.Value;
            }
        }

        private int? attack;

        public int Attack
        {
            get
            {
                if (attack != null)
                {
                    return attack.Value;
                }

                // Missing card data yields 0 and nothing is cached; otherwise the card computes
                // attack at the current Level, so Level is resolved first.
                var card = CardData;
                if (card.IsEmpty)
                {
                    return 0;
                }

                attack = card.Get().GetAttack(Level);
                return attack.Value;
            }
        }

        private int? hp;

        public int HP
        {
            get
            {
                if (hp != null)
                {
                    return hp.Value;
                }

                // Same pattern as Attack: 0 without caching when the card is missing, otherwise
                // the value at the current Level.
                var card = CardData;
                if (card.IsEmpty)
                {
                    return 0;
                }

                hp = card.Get().GetHP(Level);
                return hp.Value;
            }
        }

        private int? speed;

        public int Speed
        {
            get
            {
                if (speed != null)
                {
                    return speed.Value;
                }

                // Same pattern as Attack and HP, using the card's speed at the current Level.
                var card = CardData;
                if (card.IsEmpty)
                {
                    return 0;
                }

                speed = card.Get().GetSpeed(Level);
                return speed.Value;
            }
        }

        private int? cardType;

        /// <summary>
        /// カードの種類
        /// </summary>
        public int CardType
        {
            get
            {
                if (cardType != null)
                {
                    return cardType.Value;
                }

                // Cards without attribute data are treated as Normal, and that default is cached.
                cardType = CardAttributeData.Map(a => a.cardType).GetOrElse((int) Belretec.Common.Enum.CardType.Normal);
                return cardType.Value;
            }
        }

        #endregion

        #region Static DataBase Data

        private string rarityText;

        /// <summary>
        /// カードのレアリティテキスト
        /// </summary>
        public string RarityText
        {
            get
            {
                if (rarityText != null)
                {
                    return rarityText;
                }

                // Only a name that was found is stored; the fallback label is returned without
                // caching.
                return RarityData
                    .Map(rarity =>
                    {
                        rarityText = rarity.GetName();
                        return rarityText;
                    }).GetOrElse(undefinedRarityText);
            }
        }

        private string rarityShortText;

        /// <summary>
        /// カードのレアリティテキスト
        /// </summary>
        public string RarityShortText
        {
            get
            {
                if (rarityShortText != null)
                {
                    return rarityShortText;
                }

                // Same caching rule as RarityText, using the short name.
                return RarityData
                    .Map(rarity =>
                    {
                        rarityShortText = rarity.GetShortName();
                        return rarityShortText;
                    }).GetOrElse(undefinedRarityText);
            }
        }

        private int? rarityRank;

        public int RarityRank
        {
            get
            {
                if (rarityRank != null)
                {
                    return rarityRank.Value;
                }

                // Rank defaults to 1 when rarity data is missing, the same default LimitBreak and
                // NextLimitBreakRarityData use for a missing limit-level rank.
                rarityRank = RarityData.Map(rarity => (int) rarity.rank).GetOrElse(1);
                return rarityRank.Value;
            }
        }

        /// <summary>
        /// True only when the bench card's type is Feed and both cards resolve to card data with
        /// the same weaponId. If either id is absent from OwnedCardsCache or lacks card data, the
        /// result is false, and only the bench card's type is checked.
        /// </summary>
        public static bool IsFeed(long solventOwnedCardId, long benchOwnedCardId)
        {
            var solvent = OwnedCardsCache.Instance.SafeGetById(solventOwnedCardId)
                .FlatMap(ownedCard => ownedCard.CardData).Map(card => card.weaponId);

            var bench = OwnedCardsCache.Instance.SafeGetById(benchOwnedCardId);

            var benchId = bench
                .FlatMap(ownedCard => ownedCard.CardData).Map(card => card.weaponId);

            var benchIsWeapon = bench.Map(o => o.CardType == (int) Belretec.Common.Enum.CardType.Feed).GetOrElse(false);

            var isSameWeaponId = solvent.IsDefined && benchId.IsDefined && solvent.Get() == benchId.Get();

            return benchIsWeapon && isSameWeaponId;
        }

        public static bool IsSameHeroId(long ownedCardId1, long ownedCardId2)
        {
            var heroId1 = OwnedCardsCache.Instance.SafeGetById(ownedCardId1)
                .FlatMap(ownedCard => ownedCard.CardData).Map(card => card.heroId);

            var heroId2 = OwnedCardsCache.Instance.SafeGetById(ownedCardId2)
                .FlatMap(ownedCard => ownedCard.CardData).Map(card => card.heroId);

            // Both hero ids must resolve, so two cards with unknown data never count as the same
            // hero.
            return heroId1.IsDefined && heroId2.IsDefined && heroId1.Get() == heroId2.Get();
        }

        /// <summary>
        /// カードが合成できるか
        /// </summary>
        /// <param name="ownedCardInfo1">Owned card info1.</param>
        /// <param name="ownedCardInfo2">Owned card info2.</param>
        public static bool CanComposit(OwnedCardInfo ownedCardInfo1, OwnedCardInfo ownedCardInfo2)
        {
            // If either card lacks master data, the result is false. Composition is allowed when
            // the first card is of Feed type and shares the second's weaponId; otherwise both must
            // share heroId and cardVersionId. Only the first card's type is checked, so swapping
            // the arguments can change the result.
            var card1 = ownedCardInfo1.CardData;
            var card2 = ownedCardInfo2.CardData;

            if (card1.IsEmpty || card2.IsEmpty)
            {
                return false;
            }

            if (ownedCardInfo1.CardType == (int) Belretec.Common.Enum.CardType.Feed && card1.Get().weaponId == card2.Get().weaponId)
            {
                return true;
            }

            return card1.Get().heroId == card2.Get().heroId && card1.Get().cardVersionId == card2.Get().cardVersionId;
        }

        #endregion

        #region ExpNecessaryForEvolutionOrLimitBreak

        private Option<long> MaxLevelExp
        {
            get
            {
                // Total experience recorded for the MaxLevel row, that is, the experience needed
                // to reach the cap; empty when the experience table has no row for that level.
                return ExperienceStorage.Instance
                    .GetDataByLevel(MaxLevel)
                    .Map(exp => exp.totalExperience)
                    .Map(exp => (long) exp);
            }
        }

        public Option<long> ExpNecessaryForEvolution
        {
            get
            {
                // Evolution needs the same cap experience as a limit break; the two differ only in
                // which upgrade exists.
                if (!EvolvedStateExists)
                {
                    return Option<long>.None();
                }

                return MaxLevelExp;
            }
        }

        public Option<long> ExpNecessaryForLimitBreak
        {
            get
            {
                // NextLimitBreakStateExists is false whenever an evolved state exists, so at most
                // one of these two requirements is ever defined.
                if (!NextLimitBreakStateExists)
                {
                    return Option<long>.None();
                }

                return MaxLevelExp;
            }
        }

        private Option<long> expNecessaryForEvolutionOrLimitBreak;

        public Option<long> ExpNecessaryForEvolutionOrLimitBreak
        {
            get
            {
                // A null field means the value is not yet computed; after the first read the
                // stored result is reused.
                if (expNecessaryForEvolutionOrLimitBreak != null)
                {
                    return expNecessaryForEvolutionOrLimitBreak;
                }

                // Evolution takes precedence; the limit-break requirement is used only when no
                // evolution requirement exists.
                expNecessaryForEvolutionOrLimitBreak = ExpNecessaryForEvolution.OrElse(ExpNecessaryForLimitBreak);
                return expNecessaryForEvolutionOrLimitBreak;
            }
        }

        /// <summary>
        /// 必要な経験値を満たしているか
        /// </summary>
        public bool HasExpNecessaryForEvolution
        {
            // False when no evolution exists; otherwise exp is compared with the cap experience,
            // and an exact match qualifies.
            get { return ExpNecessaryForEvolution.Map(necessaryExp => exp >= necessaryExp).GetOrElse(false); }
        }

        /// <summary>
        /// 必要な経験値を満たしているか
        /// </summary>
        public bool HasExpNecessaryForLimitBreak
        {
            get { return ExpNecessaryForLimitBreak.Map(necessaryExp => exp >= necessaryExp).GetOrElse(false); }
        }

        /// <summary>
        /// 必要な経験値を満たしているか
        /// </summary>
        public bool HasExpNecessaryForEvolutionOrLimitBreak
        {
            get { return HasExpNecessaryForEvolution || HasExpNecessaryForLimitBreak; }
        }

        #endregion

        #region RarityPointNecessaryForEvolutionOrLimitBreak

        public Option<int> RarityPointNecessaryForEvolution
        {
            get
            {
                // The rarity points needed to evolve are those of the evolved card's rarity; empty
                // when the card, its evolved form or that rarity is missing.
                return CardData
                    .FlatMap(card => card.EvolvedCardData)
                    .FlatMap(evolvedCard => evolvedCard.RarityData)
                    .Map(rarity => rarity.rarityPoint);
            }
        }

        public Option<int> RarityPointNecessaryForLimitBreak
        {
            get
            {
                if (!NextLimitBreakStateExists)
                {
                    return Option<int>.None();
                }

                // A limit break needs the rarity points of the rarity one rank above the current
                // cap.
                return NextLimitBreakRarityData.Map(r => r.rarityPoint);
            }
        }

        private Option<int> rarityPointNecessaryForEvolutionOrLimitBreak;

        public Option<int> RarityPointNecessaryForEvolutionOrLimitBreak
        {
            get
            {
                if (rarityPointNecessaryForEvolutionOrLimitBreak != null)
                {
                    return rarityPointNecessaryForEvolutionOrLimitBreak;
                }

                // Same precedence as the experience requirement: evolution first, limit break
                // otherwise.
                rarityPointNecessaryForEvolutionOrLimitBreak =
                    RarityPointNecessaryForEvolution.OrElse(RarityPointNecessaryForLimitBreak);

                return rarityPointNecessaryForEvolutionOrLimitBreak;
            }
        }

        /// <summary>
        /// 必要なレアリティ値を満たしているか
        /// </summary>
        public bool HasRarityPointNecessaryForEvolution
        {
            get
            {
                // Meeting the requirement exactly counts; when there is no requirement, the result
                // is false.
                return RarityPointNecessaryForEvolution.Map(necessaryRarityPoint => rarityPoint >= necessaryRarityPoint)
                    .GetOrElse(false);
            }
        }

        /// <summary>
        /// 必要なレアリティ値を満たしているか
        /// </summary>
        public bool HasRarityPointNecessaryForLimitBreak
        {
            get
            {
                return RarityPointNecessaryForLimitBreak.Map(necessaryRarityPoint => rarityPoint >= necessaryRarityPoint)
                    .GetOrElse(false);
            }
        }

        /// <summary>
        /// 必要なレアリティ値を満たしているか
        /// </summary>
        public bool HasRarityPointNecessaryForEvolutionOrLimitBreak
        {
            get { return HasRarityPointNecessaryForEvolution || HasRarityPointNecessaryForLimitBreak; }
        }

        #endregion

        /// <summary>
        /// 進化チェック
        /// </summary>
        /// <value><c>true</c> if this instance can evolve; otherwise, <c>false</c>.</value>
        public bool CanEvolveOrDoLimitBreak
        {
            // Because a limit-break state exists only when no evolved state does, at most one side
            // of this check can be true.
            get { return CanEvolve || CanDoLimitBreak; }
        }

        /// <summary>
        /// 進化チェック
        /// </summary>
        /// <value><c>true</c> if this instance can evolve; otherwise, <c>false</c>.</value>
        public bool CanEvolve
        {
            // An upgrade needs both enough experience and enough rarity points; a missing
            // requirement on either side makes it false.
            get { return HasExpNecessaryForEvolution && HasRarityPointNecessaryForEvolution; }
        }

        /// <summary>
        /// 上限解放チェック
        /// </summary>
        /// <value><c>true</c> if this instance can evolve; otherwise, <c>false</c>.</value>
        public bool CanDoLimitBreak
        {
            get { return HasExpNecessaryForLimitBreak && HasRarityPointNecessaryForLimitBreak; }
        }

        /// <summary>
        /// 次進化状態あr、上限開放のため次状態データを持つか
        /// </summary>
        public bool EvolvedStateOrDoneLimitBreakStateExists
        {
            get { return EvolvedStateExists || NextLimitBreakStateExists; }
        }

        /// <summary>
        /// 次進化状態が存在するか
        /// </summary>
        public bool EvolvedStateExists
        {
            // Computed on every read; true when the card's master data leads to an evolved card
            // that can be found.
            get { return CardData.FlatMap(card => card.EvolvedCardData).IsDefined; }
        }

        /// <summary>
        /// 上限解放のため次状態データが存在するか
        /// </summary>
        public bool NextLimitBreakStateExists
        {
            // A limit break is offered only when the card cannot evolve and a rarity one rank
            // above the higher of the current and limit ranks exists.
            get { return !EvolvedStateExists && NextLimitBreakRarityData.IsDefined; }
        }

        /// <summary>
        /// 上限開放した時のレアリティー
        /// </summary>
        public Option<RarityData> NextLimitBreakRarityData
        {
            get
            {
                // Recomputed on every read. Each rank defaults to 1, and the lookup asks for one
                // above the larger: with current rank 2 and limit rank 3 it looks up rank 4, and
                // an empty result means no further limit break.
                long current = RarityData.Map(r => r.rank).GetOrElse(1);
                long limitBreak = LimitLevelRarityData.Map(r => r.rank).GetOrElse(1);
                var next = Math.Max(current, limitBreak) + 1;
                return RarityStorage.Instance.GetDataByRank(next);
            }
        }
    }
}
