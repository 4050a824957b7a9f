/*
 * Chooses which owned cards appear as marionettes, preferring the cards in the flaunt list and
 * falling back to all owned cards when that list yields nothing. Either way, the candidates are
 * resolved through OwnedCardsCache, grouped by hero, shuffled and cut to the castle's marionette
 * count. One random card is then taken per hero.
 */
using System.Collections.Generic;
using Belretec.Common.UI;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Storage;

namespace Belretec.Island.Marionettes
{
    public static class MarionetteOwnedCardUtility
    {
        /// <summary>
        /// Count used when the current castle data is unavailable.
        /// </summary>
        private const int MarionetteCountWhenError = 3;

        /// <summary>
        /// Cards whose HeroId equals this value are never chosen.
        /// </summary>
        private const long ExcludedHeroId = -1L;

        /// <summary>
        /// 衣装のオーナーであるキャラのOwnedCardid一覧の取得
        /// </summary>
        public static List<long> GetMarionetteOwnedCardIdList()
        {
            var marionetteOwnedCardId = GetMarionetteOwnedCardIdListFromFlauntCardsCache();
            // An empty result covers both a failed cache read and a flaunt list with no usable
            // heroes.
            if (!marionetteOwnedCardId.Empty())
            {
                return marionetteOwnedCardId;
            }
            Debug.LogWarning("empty flaunt card list");
            marionetteOwnedCardId = GetMarionetteOwnedCardIdListFromOwnedCardsCache();
            return marionetteOwnedCardId;
        }

        private static List<long> GetMarionetteOwnedCardIdListFromFlauntCardsCache()
        {
            var flauntCardsCache = FlauntCardsCache.Instance.SafeGetAll();
            if (flauntCardsCache.IsEmpty)
            {
                Debug.LogError("cannot load flaunt cards cache");
                return new List<long>();
            }
            var flauntCards = flauntCardsCache.Get();

            return SelectAndEliminateDuplicateHero(
                flauntCards.Select(deckCardInfo => deckCardInfo.ownedCardId).ToList(),
                GetMaxMarionetteCount()
            );
        }

        private static List<long> GetMarionetteOwnedCardIdListFromOwnedCardsCache()
        {
            var ownedCardsCacheOption = OwnedCardsCache.Instance.SafeGetAll();
            if (ownedCardsCacheOption.IsEmpty)
            {
                Debug.LogError("cannot load flaunt cards cache");
                return new List<long>();
            }
            var ownedCards = ownedCardsCacheOption.Get();

            return SelectAndEliminateDuplicateHero(
                ownedCards.Select(ownedCardInfo => ownedCardInfo.id).ToList(),
                GetMaxMarionetteCount()
            );
        }

        /// <summary>
        /// Drops ids that the cache can't resolve, removes the excluded hero's group, and shuffles
        /// groups by a random key computed once per group. It keeps the first choiceCount groups
        /// and picks one random card id from each. For example, ids A and B (hero 1), C (hero 2)
        /// and D (hero -1) with choiceCount 3 give two ids: C and one of A or B, in random order.
        /// </summary>
        private static List<long> SelectAndEliminateDuplicateHero(
            List<long> ownedCardIds, int choiceCount)
        {
            var list =
                (from ownedCardId in ownedCardIds
                    select OwnedCardsCache.Instance.SafeGetById(ownedCardId)
                    into option
                    where option.IsDefined
                    select option.Get()
                    into ownedCardInfo
                    group ownedCardInfo by ownedCardInfo.HeroId
                    into grouping
                    where grouping.Key != ExcludedHeroId
                    orderby GetRandom(int.MaxValue)
                    select grouping)
                .Take(choiceCount).Select(ownedCardInfos =>
                    ownedCardInfos.ElementAt(GetRandom(ownedCardInfos.Count())).id).ToList();
            return list;
        }

        /// <summary>
        /// Integer Random.Range excludes the upper bound, so the result lies in [0, exclusiveMax)
        /// and is a valid index for ElementAt.
        /// </summary>
        private static int GetRandom(int exclusiveMax)
        {
            return UnityEngine.Random.Range(0, exclusiveMax);
        }

        /// <summary>
        /// Reads marionetteCount from the current child's castle data and falls back to
        /// MarionetteCountWhenError when that data is missing.
        /// </summary>
        private static int GetMaxMarionetteCount()
        {
            return IslandSceneRoot.Instance.CurrentChild.GetUserCastleData()
                .Map(castleData => castleData.marionetteCount)
                .GetOrElse(MarionetteCountWhenError);
        }
    }
}
