/*
 * Describes one card master row and derives everything else about the card from it. Its id fields
 * resolve to related rows through each storage's shared Instance on every read, and its file
 * fields become resource paths. HP and attack scale with level through the parameter growth table.
 * The evolution and rarity helpers walk the card's line, meaning every card with the same heroId
 * and cardVersionId, through CardStorage and RarityStorage. Only MaxRarityId keeps its result;
 * every other property queries the storages again each time it is read.
 */
using Belretec.Battle;
using System;
using System.Linq;
using Elrezo;
using UnityEngine;

namespace Belretec.Common.Storage {
public class CardData : BaseStorageDataWithSortingOrder {

    public long heroId;                            // ヒロインマスタID
    public long schoolId;                          // 学校マスタID
    public long rarityId;                          // レアリティマスタID
    public long weaponId;                          // 武器マスタID
    public long cardVersionId;                     // カードバーションID
    public long mainSkillId;                       // 能動スキルマスタID
    public long passiveSkillId;                    // 受動スキルマスタID
    public int baseHP;                             // 基礎体力値
    public int baseAttack;                         // 基礎攻撃値
    public long hpParameterPatternId;              // 体力値変化パターンマスタID
    public long attackParameterPatternId;          // 攻撃値変化パターンマスタID
    public int speed;                              // 移動速度
    public int cost;                               // スキル回転率
    public DateTime beginDate;                     // 利用開始日付
    public string file;                            // 画像ファイル名

    /// <summary>
    /// CardStorage.GetAllEnabledList returns only cards whose flag is set.
    /// </summary>
    public bool isCaptain;// 覚醒者カード

    // 覚醒者&アニマシリーズの「ノーマル」指示レアリティポイント
    public static long CaptainAnimaNormalRarityPoint = 5L;

    public static string imageDir = "Card/Card/";
    public static string cardFullDir = imageDir + "Full/{0}/{0}";
    public static string cardDetailDir = imageDir + "Detail/{0}/{0}";
    public static string cardHeroThumbnailDir = imageDir + "Thumbnail/Hero/{0}/{0}";
    public static string cardStudentThumbnailDir = imageDir + "Thumbnail/Student/{0}/{0}";
    public static string battlePrefabDir = "Prefabs/Battle/";

    /// <summary>
    /// These paths use the "{0}/{0}" form, so a file value X becomes "Card/Card/Full/X/X", with the
    /// folder and the asset both named after the file.
    /// </summary>
    public string CardFullImagePath { get { return cardFullDir.Fmt(file); } }
    public string CardDetailImagePath { get { return cardDetailDir.Fmt(file); } }
    public string CardHeroThumbnailImagePath { get { return cardHeroThumbnailDir.Fmt(file); } }
    /// <summary>
    /// This path is built from the hero's file rather than the card's, so every card of one heroine
    /// shares it, and the HeroData lookup must hold a value.
    /// </summary>
    public string CardStudentThumbnailImagePath { get { return cardStudentThumbnailDir.Fmt(HeroData.Value.file); } }

    public static string noBrowsableCardName = "NoBrowsable"; // 閲覧不能
    public static string noBrowsableCardDetailPath = "Textures/Card/Card/Detail/" + noBrowsableCardName;
    /// <summary>
    /// Same folder-and-asset form as a card's hero thumbnail: "Card/Card/Thumbnail/Hero/NoBrowsable/NoBrowsable".
    /// </summary>
    public static string noBrowsableCardThumbnailPath = cardHeroThumbnailDir.Fmt(noBrowsableCardName);

    /// <summary>
    /// Each of these lookups goes to the storage Instance again on every read, and nothing is kept
    /// on the card.
    /// </summary>
    public Option<HeroData> HeroData { get { return HeroStorage.Instance.GetDataById(heroId); } }
    public Option<SchoolData> SchoolData { get { return SchoolStorage.Instance.GetDataById(schoolId); } }
    public Option<RarityData> RarityData { get { return RarityStorage.Instance.GetDataById(rarityId); } }
    public Option<WeaponData> WeaponData { get { return WeaponStorage.Instance.GetDataById(weaponId); } }
    public Option<CardVersionData> CardVersionData { get { return CardVersionStorage.Instance.GetDataById(cardVersionId); } }
    public Option<MainSkillData> MainSkillData { get { return MainSkillStorage.Instance.GetDataById(mainSkillId); } }
    public Option<PassiveSkillData> PassiveSkillData { get { return PassiveSkillStorage.Instance.GetDataById(passiveSkillId); } }
    public Option<ParameterPatternData> HPParameterPatternData { get { return ParameterPatternStorage.Instance.GetDataById(hpParameterPatternId); } }
    public Option<ParameterPatternData> AttackParameterPatternData { get { return ParameterPatternStorage.Instance.GetDataById(attackParameterPatternId); } }
    /// <summary>
    /// This lookup is keyed by the card's own id rather than by a separate foreign-key field.
    /// </summary>
    public Option<CardAttributeData> AttributeDate { get { return CardAttributeStorage.Instance.GetDataByCardId(id); } }

    /// <summary>
    /// The check compares against the local DateTime.Now on each read, so a card can become enabled
    /// while the game is running. EvolvedCardData and the CardStorage queries filter on this value.
    /// </summary>
    public bool Enabled { get { return beginDate.Before(DateTime.Now); } }

    /// <summary>
    /// When a card has no attribute row, it counts as Normal but not as Feed.
    /// </summary>
    public bool IsNormalCardType { get { return AttributeDate.Map(a => a.cardType == (int)Common.Enum.CardType.Normal).GetOrElse(true); } }
    public bool IsFeedCardType { get { return AttributeDate.Map(a => a.cardType == (int)Common.Enum.CardType.Feed).GetOrElse(false); } }
    /// <summary>
    /// This is true only for the three ids written here, and no master field is consulted.
    /// </summary>
    public bool IsCaptainAnima { get { return id == 1001011L || id == 1002011L || id == 1003011L; } }

    /// <summary>
    /// Scales baseHP by the per-mille ratio for this pattern and level, then floors it, so baseHP
    /// 2000 with ratioPermill 1250 gives 2500. If the growth row is missing, it logs an error and
    /// returns baseHP unscaled, ignoring the level.
    /// </summary>
    public int GetHP(long level) {
        var growthData = ParameterGrowthStorage.Instance.GetDataByPatternIdAndLevel(hpParameterPatternId, level);
        if (growthData.IsEmpty) {
            Debug.LogError("growthData is not defined! patternId: {0}, level: {1}".Fmt(hpParameterPatternId, level));
            return Mathf.FloorToInt(baseHP);
        }
        return Mathf.FloorToInt(baseHP * growthData.Value.ratioPermill / 1000f);
    }

    /// <summary>
    /// Uses the same scheme as GetHP, with attackParameterPatternId and baseAttack.
    /// </summary>
    public int GetAttack(long level) {
        var growthData = ParameterGrowthStorage.Instance.GetDataByPatternIdAndLevel(attackParameterPatternId, level);
        if (growthData.IsEmpty) {
            Debug.LogError("growthData is not defined! patternId: {0}, level: {1}".Fmt(attackParameterPatternId, level));
            return Mathf.FloorToInt(baseAttack);
        }
        return Mathf.FloorToInt(baseAttack * growthData.Value.ratioPermill / 1000f);
    }

    /// <summary>
    /// The level argument is not used, so speed is the same at every level.
    /// </summary>
    public int GetSpeed(long level) {
        return speed;
    }

    public Option<CardData> EvolvedCardData {
        get {
            // Follows the evolution row for this card id to the evolved card. Yields None if
            // either lookup fails or if the evolved card is not yet Enabled.
            return CardEvolutionStorage.Instance
                .GetDataByCardId(id)
                .FlatMap(evolved => CardStorage.Instance.GetDataById(evolved.evolvedCardId))
                .Where(card => card.Enabled);
        }
    }

    // 進化先を考慮したカードの中で最大のレアリティの方
    private long? maxRarityId;
    public long MaxRarityId {
         get { 
            if (!maxRarityId.HasValue) {
                // The value is computed once per instance and then reused; it is -1 when
                // MaxRarityCard is None.
                maxRarityId = MaxRarityCard.Map(card => card.rarityId).GetOrElse(-1);
            }
            return maxRarityId.Value;
        }
    }

    // 進化先を考慮したカードの中で最大のレアリティのカードデータ
    public Option<CardData> MaxRarityCard {
        get {
            // The card's line can include this card itself, so a card already at the top rarity
            // returns itself when it is Enabled.
            return CardStorage.Instance.GetMaxRarityCard(this);
        }
    }

    //  最大でリミットブレイクが何回可能か
    // 最大レアリティのカードのレアリティランクと今のカードのレアリティランクの差
    public long MaxLimitBreak{
        get{
            var rarityList = RarityStorage.Instance.GetAll();
            var maxRarity = rarityList.Select(r => r.rank).Max();
            // Subtracts the max-rarity card's rank from the highest rank in the whole rarity
            // table, so ranks 1 to 6 with a top card of rank 4 give 2. Returns 0 when there is no
            // such card or its rarity row is missing. An empty rarity table makes Max throw.
            return MaxRarityCard.FlatMap(card => card.RarityData.Map(r => maxRarity - r.rank)).GetOrElse(0L);
        }
    }
}

}
