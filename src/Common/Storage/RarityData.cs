/*
 * Describes one rarity tier and answers rank and point questions over the whole rarity table. A
 * rank is reached when accumulated rarity points meet that tier's rarityPoint threshold. GetRank
 * picks the highest tier whose threshold is met, and GetRequisiteRarityPoint returns a tier's
 * threshold. The two next-point helpers subtract thresholds to measure progress toward the next
 * rank. Every query reads RarityStorage again, and nothing is cached.
 */
using Elrezo;
using System;
using System.Linq;
using Enum = Belretec.Common.Enum;

namespace Belretec.Common.Storage {
public class RarityData : BaseStorageDataWithSortingOrder {

    public string name;                            // レアリティ名
    public long rank;                              // ランク
    public int maxLevel;                           // レベルMAX値
    public int rarityPoint;                        // レアリティ獲得経験値
    public int evolutionGold;                      // 進化時消費ゴールド
    public int salePrice;                          // 売却値
    public int limitBreakCost;                     // 限界突破費用
    public int compositeExpBonus;                  // 同種合成時ボーナス経験値倍率
    public string file;                            // 画像ファイル名
    public string mnemonic;                        // レアリティ略称
    public static string cardFramePrefabDir = "Card/Frame/Detail/{0}/{0}";

    public string CardFrameDetailPrefabPath { get { return cardFramePrefabDir.Fmt(file); } }

    // Icons under Resources, named after the rarity's file.
    public static string cardDetailIconDir = "Textures/Card/Rarity/Detail/{0}";
    public static string rarityLimitBreakIconDir = "Textures/Card/Rarity/LimitBreak/{0}";

    public string CardDetailIconImagePath { get { return cardDetailIconDir.Fmt(file); } }
    public string RarityLimitBreakIconImagePath { get { return rarityLimitBreakIconDir.Fmt(file); } }

    public string GetName() {
        return name;
    }

    public string GetShortName() {
        return mnemonic;
    }

    /// <summary>
    /// Ranks 2, 3 and 4 map to Rare, Super and Ultra, and ranks 5 and 6 both map to Legend. Rank 1,
    /// and any rank outside 1 to 6, maps to Normal.
    /// </summary>
    public Enum.Rarity GetEnum() {
        var r = rank;
        if (1 <= r && r <= 6) {
            switch (r - 1L) {
                default:      return Enum.Rarity.Normal;
                case 1: return Enum.Rarity.Rare;
                case 2: return Enum.Rarity.Super;
                case 3: return Enum.Rarity.Ultra;
                case 4: return Enum.Rarity.Legend;
                case 5: return Enum.Rarity.Legend;
            }
        }
        return Enum.Rarity.Normal;
    }

    public Option<RarityData> NextRarityData {
        get {
            // This is None when no row has rank + 1, as happens at the top rank.
            var nextRank = rank + 1;
            return RarityStorage.Instance.GetAll()
                .FirstOpt(rarity => rarity.rank == nextRank);
        }
    }

    public Option<int> MaxLevelExp {
        get {
            // The total experience needed to reach maxLevel, read from the experience table; it is
            // None when that level has no row.
            return ExperienceStorage.Instance.GetDataByLevel(maxLevel)
                .Map(exp => exp.totalExperience);
        }
    }

    public static Option<long> GetMaxNextRarityPoint(long rarityPoint) {
        // This is the span between the current and next thresholds. With thresholds 0, 100 and 300
        // for ranks 1 to 3 and 150 points, the result is 300 - 100 = 200. It is None at the top
        // rank, or when the points fall below every threshold.
        var currentRank = GetRank(rarityPoint);
        var requisiteRarityPoint = currentRank
            .FlatMap(rank => GetRequisiteRarityPoint(rank));
        var nextRequisiteRarityPoint = currentRank
            .FlatMap(rank => GetRequisiteRarityPoint(rank + 1));
        if (requisiteRarityPoint.IsEmpty || nextRequisiteRarityPoint.IsEmpty) {
            return Option<long>.None();
        } else {
            return Option<long>.Some(nextRequisiteRarityPoint.Get() - requisiteRarityPoint.Get());
        }
    }

    public static Option<long> GetNextRarityPoint(long rarityPoint) {
        // This is the number of points still missing: the same thresholds with 150 points give 300
        // - 150 = 150.
        var currentRank = GetRank(rarityPoint);
        var nextRequisiteRarityPoint = currentRank
            .FlatMap(rank => GetRequisiteRarityPoint(rank + 1));
        return nextRequisiteRarityPoint
            .Map(next => next - rarityPoint);
    }

    public static Option<long> GetRank(long rarityPoint) {
        // Tiers are searched from the highest rank down, so the first tier whose threshold is at
        // or under the points is the current rank. For example, 150 points against 0, 100 and 300
        // yields rank 2.
        return RarityStorage.Instance.GetAll()
            .OrderByDescending(rarity => rarity.rank)
            .FirstOpt(rarity => rarity.rarityPoint <= rarityPoint)
            .Map(rarity => rarity.rank);
    }

    public static Option<long> GetRequisiteRarityPoint(long rank) {
        return RarityStorage.Instance.GetAll()
            .FirstOpt(rarity => rarity.rank == rank)
            .Map(rarity => (long)rarity.rarityPoint);
    }
}
}
