/*
 * Draws a card's rarity, level, HP, attack, cost, speed and weapon image onto whichever UI parts
 * are present. SetParameter runs one setter per area. Each setter asks the builder source for its
 * own sub-source. When that sub-source is null, or when no weapon data is found, a matching
 * Undefined method shows question-mark placeholders, turns off icons, hides gauges, or loads the
 * undefined weapon image. Every part is null-checked, so a layout may leave out any element.
 * Changes are shown by colour from the shared text colour table and by up or down triangle sprites
 * loaded from Resources. Number slots use the #,0 pattern, which groups 12345 as 12,345.
 */
using Belretec.Common.Storage;
using Belretec.Constants;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Parts.Parameter
{
    /// <summary>
    /// 各表示部分をどのようにビルドするか
    /// </summary>
    public static class CardParameterUIExtention
    {
        /// <summary>
        /// Resources paths of the triangle sprites that mark a rise or a fall.
        /// </summary>
        private static readonly string UpSpritePath = "Textures/Card/Parameter/Triangle";
        private static readonly string DownSpritePath = "Textures/Card/Parameter/TriangleDown";

        private const string SpriteDir = "Textures/Card/Parameter/";

        /// <summary>
        /// Colour codes are read from the colour table once, when the class is first used; a key
        /// missing from the table would make that first use fail.
        /// </summary>
        private static readonly string DefaultColorCode = TextColorConst.ColorDictinoary[TextColorEnum.NormalBlack].Hexadecimal;
        private static readonly string UpColorCode = TextColorConst.ColorDictinoary[TextColorEnum.ParameterUpWhiteBack].Hexadecimal;
        private static readonly string DownColorCode = TextColorConst.ColorDictinoary[TextColorEnum.ParameterDown].Hexadecimal;
        private static readonly string MaxColorCode = TextColorConst.ColorDictinoary[TextColorEnum.HighlightingWhiteBack].Hexadecimal;

        /// <summary>
        /// Builds the prefix shown before the level, for example "(+3) " for a gain of three
        /// levels.
        /// </summary>
        private const string DiffFormat = "(+{0:#,0}) ";
        private const string CurrentAndMaxFormat = "{0:#,0}/{1:#,0}";
        private const string ColoredCurrentAndMaxFormat = "<color={0}>{1:#,0}/{2:#,0}</color>";
        /// <summary>
        /// The prefix goes in front of the value: an empty prefix gives just the number, and "(+3)
        /// " with 50 gives "(+3) 50".
        /// </summary>
        private const string ParameterFormart = "{0}{1:#,0}";
        private const string ColoredParameterFormat = "<color={0}>{1}{2:#,0}</color>";

        private const string MaxText = "Max";

        /// <summary>
        /// Each setter writes only its own parts, and every area is redrawn on each call, either
        /// with values or with placeholders.
        /// </summary>
        public static void SetParameter(
            this CardParameterUIBehaviour mb,
            CardParameterBuilderSource source,
            CardParameterUIParts parameterParts)
        {
            //  ここで具体的に各表示部分をどのようにビルドするか書いていく
            SetRarity(source, parameterParts);
            SetLevel(source, parameterParts);

            SetHP(source, parameterParts);
            SetAttack(source, parameterParts);

            SetCost(source, parameterParts);
            SetSpeed(source, parameterParts);
            SetWeaponImage(source, parameterParts);
        }

        //  差分によるカラーコードの取得
        private static string GetColorCode(long diff) =>
            diff > 0 ? UpColorCode
            : diff < 0 ? DownColorCode
            : DefaultColorCode;

        /// <summary>
        /// The gauge and texts show progress within the band of the current rarity, not the total
        /// rarity points.
        /// </summary>
        private static void SetRarity(CardParameterBuilderSource source, CardParameterUIParts parameterParts)
        {
            RaritySource raritySource = source.RaritySource();

            if (raritySource == null)
            {
                SetRarityUndefined(parameterParts);
                return;
            }

            if (parameterParts.rarityNameText != null)
                parameterParts.rarityNameText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, raritySource.RarityData.GetName());
            
            if (parameterParts.rarityLimitBreakIcon != null)
                parameterParts.rarityLimitBreakIcon.gameObject.SetActive(false);

            if (parameterParts.rarityPointGauge != null)
                parameterParts.rarityPointGauge.SetDestination(
                    raritySource.CurrentRarityPoint - raritySource.MinRarityPointOnCurrentRarity,
                    raritySource.MaxRarityPointOnCurrentRarity - raritySource.MinRarityPointOnCurrentRarity,
                    raritySource.RarityData.rank);
            
            if (parameterParts.currentAndMaxRarityPointText != null)
            {
                var colorCode = DefaultColorCode;
                // The current points switch to the up colour once they reach or pass the band's
                // maximum.
                if (raritySource.CurrentRarityPoint >= raritySource.MaxRarityPointOnCurrentRarity)
                {
                    colorCode = UpColorCode;
                }

                var current = ColoredParameterFormat.Fmt(colorCode, string.Empty, raritySource.CurrentRarityPoint);
                parameterParts.currentAndMaxRarityPointText.text = CurrentAndMaxFormat.Fmt(current, raritySource.MaxRarityPointOnCurrentRarity);
            }

            if (parameterParts.rarityUpIcon != null)
                parameterParts.rarityUpIcon.enabled = raritySource.IsRankUp;

            if (parameterParts.nextRarityLabel != null)
            {
                // A LimitBreak above zero switches both the label and the colour of the next-point
                // value to the limit-break style.
                var labelText = raritySource.LimitBreak <= 0 ? "次のレアまで：" : "限界突破：";
                parameterParts.nextRarityLabel.text = labelText;
            }

            if (parameterParts.nextRarityPoint != null)
            {
                var pointText = raritySource.LimitBreak <= 0 ? DefaultColorCode : UpColorCode;
                parameterParts.nextRarityPoint.text = ColoredParameterFormat.Fmt(pointText, string.Empty, raritySource.NextRarityPoint);
            }
        }

        /// <summary>
        /// Placeholder rarity view used when the source has no rarity data; the gauge is hidden
        /// rather than emptied.
        /// </summary>
        private static void SetRarityUndefined(CardParameterUIParts parameterParts)
        {
            if (parameterParts.rarityNameText != null)
                parameterParts.rarityNameText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？？？");
            
            if (parameterParts.rarityLimitBreakIcon != null)
                parameterParts.rarityLimitBreakIcon.gameObject.SetActive(false);

            if (parameterParts.rarityPointGauge != null)
                parameterParts.rarityPointGauge.HideGauge();

            if (parameterParts.currentAndMaxRarityPointText != null)
                parameterParts.currentAndMaxRarityPointText.text = CurrentAndMaxFormat.Fmt("？？？？", "？？？？");

            if (parameterParts.rarityUpIcon != null)
                parameterParts.rarityUpIcon.enabled = false;

            if (parameterParts.nextRarityLabel != null)
                parameterParts.nextRarityLabel.text = "次のレアまで：";

            if (parameterParts.nextRarityPoint != null)
                parameterParts.nextRarityPoint.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？");
        }
        
        /// <summary>
        /// Draws level and experience. Several parts treat Level equal to MaxLevel as the capped
        /// state and show it in the highlight colour.
        /// </summary>
        private static void SetLevel(CardParameterBuilderSource source, CardParameterUIParts parameterParts)
        {
            LevelSource levelSource = source.LevelSource();

            if (levelSource == null)
            {
                SetLevelUndefined(parameterParts);
                return;
            }

            if (parameterParts.nextExperienceText != null)
            {
                // At the cap there is no next amount, so the word Max is shown instead.
                if (levelSource.MaxLevel == levelSource.Level)
                {
                    parameterParts.nextExperienceText.text = ColoredParameterFormat.Fmt(MaxColorCode, string.Empty, MaxText);
                }
                else
                {
                    parameterParts.nextExperienceText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, levelSource.NextExperience);
                }
            }
            
            if (parameterParts.experienceGauge != null)
            {
                long currentDest = levelSource.CurrentExperience - levelSource.MinExperienceOnCurrentLevel;
                long maxDest = levelSource.MaxExperienceOnCurrentLevel - levelSource.MinExperienceOnCurrentLevel;
                
                // At the cap the gauge is forced to 1 of 1 so it shows full. Otherwise, with a
                // band from 1000 to 1500 and 1200 experience, it shows 200 of 500.
                if (levelSource.Level == levelSource.MaxLevel)
                {
                    currentDest = 1;
                    maxDest = 1;
                }
                
                parameterParts.experienceGauge.SetDestination(
                    currentDest,
                    maxDest,
                    levelSource.Level);
            }

            if (parameterParts.levelUpIcon != null)
            {
                // The sprite is chosen only while the icon is on, so a LevelDiff of zero only
                // hides it. The down sprite is used only for a negative diff.
                parameterParts.levelUpIcon.enabled = levelSource.LevelDiff != 0;

                if (parameterParts.levelUpIcon.enabled)
                    parameterParts.levelUpIcon.LoadOrBlankFromResources(
                        levelSource.LevelDiff <= 0 ? DownSpritePath : UpSpritePath);
            }
            
            if (parameterParts.currentOrMaxLevelUpIcon != null)
            {
                parameterParts.currentOrMaxLevelUpIcon.enabled = levelSource.LevelDiff != 0 || levelSource.MaxLevelDiff != 0;

                if (parameterParts.currentOrMaxLevelUpIcon.enabled)
                {
                    var iconSpritePath = string.Empty;

                    // The direction starts from the max-level change, and a nonzero level change
                    // overrides it. A LevelDiff of 0 with a MaxLevelDiff of +5 gives up; a
                    // LevelDiff of -2 with a MaxLevelDiff of +5 gives down.
                    iconSpritePath = levelSource.MaxLevelDiff <= 0 ? DownSpritePath : UpSpritePath;

                    if (levelSource.LevelDiff > 0)
                    {
                        iconSpritePath = UpSpritePath;
                    }
                    
                    if (levelSource.LevelDiff < 0)
                    {
                        iconSpritePath = DownSpritePath;
                    }
                    
                    parameterParts.currentOrMaxLevelUpIcon.LoadOrBlankFromResources(iconSpritePath);
                }
            }

            if (parameterParts.currentAndMaxLevelText != null)
            {
                // At the cap the whole "current/max" text takes the highlight colour. Otherwise
                // each half is coloured on its own: the current level by the sign of LevelDiff,
                // and the max level only when it rose.
                if (levelSource.Level == levelSource.MaxLevel)
                {
                    parameterParts.currentAndMaxLevelText.text = ColoredCurrentAndMaxFormat.Fmt(MaxColorCode, levelSource.Level, levelSource.MaxLevel);
                }
                else
                {
                    var colorCode = levelSource.LevelDiff > 0
                    ? UpColorCode
                    : levelSource.LevelDiff < 0
                    ? DownColorCode
                    : DefaultColorCode;
                    
                    var current = ColoredParameterFormat.Fmt(colorCode, string.Empty, levelSource.Level);

                    colorCode = levelSource.MaxLevelDiff > 0
                    ? UpColorCode
                    : DefaultColorCode;

                    var max = ColoredParameterFormat.Fmt(colorCode, string.Empty, levelSource.MaxLevel);

                    parameterParts.currentAndMaxLevelText.text = CurrentAndMaxFormat.Fmt(current, max);
                }
            }

            if (parameterParts.currentAndMaxLevelWithDiffText != null)
            {
                // At the cap a level gain still shows its prefix inside the highlight colour: a
                // gain of 3 to a level of 50 with a max of 50 reads "(+3) 50/50".
                if (levelSource.Level == levelSource.MaxLevel)
                {
                    var diffText = string.Empty;
                    if (levelSource.LevelDiff > 0)
                    {
                        diffText = DiffFormat.Fmt(levelSource.LevelDiff);
                    }
                    
                    var current = ParameterFormart.Fmt(diffText, levelSource.Level);
                    parameterParts.currentAndMaxLevelWithDiffText.text = ColoredCurrentAndMaxFormat.Fmt(MaxColorCode, current, levelSource.MaxLevel);
                }
                else
                {
                    // Below the cap only a rise adds the prefix and the up colour; a fall is shown
                    // in the default colour with no prefix.
                    var diffText = string.Empty;
                    var colorCode = DefaultColorCode;
                    if(levelSource.LevelDiff > 0)
                    {
                        diffText = DiffFormat.Fmt(levelSource.LevelDiff);
                        colorCode = UpColorCode;
                    }
                    
                    var current = ColoredParameterFormat.Fmt(colorCode, diffText, levelSource.Level);

                    colorCode = levelSource.MaxLevel != levelSource.Level
                    ? levelSource.MaxLevelDiff > 0
                    ? UpColorCode
                    : DefaultColorCode
                    : MaxColorCode
                    ;
                    
                    var max = ColoredParameterFormat.Fmt(colorCode, string.Empty, levelSource.MaxLevel);

                    parameterParts.currentAndMaxLevelWithDiffText.text = CurrentAndMaxFormat.Fmt(current, max);
                }
            }

            if (parameterParts.currentLevelText != null)
            {
                // Highlight at the cap, up colour for a rise, otherwise default; a drop in level
                // is not given the down colour here.
                var colorCode = levelSource.MaxLevel != levelSource.Level
                ? levelSource.LevelDiff > 0
                ? UpColorCode
                : DefaultColorCode
                : MaxColorCode
                ;
                
                parameterParts.currentLevelText.text = ColoredParameterFormat.Fmt(colorCode, string.Empty, levelSource.Level);
            }

            if (parameterParts.currentAndMaxExperienceText != null)
            {
                var colorCode = DefaultColorCode;
                // The current experience switches to the up colour once it reaches the band's
                // maximum.
                if (levelSource.CurrentExperience >= levelSource.MaxExperienceOnCurrentLevel)
                {
                    colorCode = UpColorCode;
                }
                var current = ColoredParameterFormat.Fmt(colorCode, string.Empty, levelSource.CurrentExperience);
                
                parameterParts.currentAndMaxExperienceText.text = CurrentAndMaxFormat.Fmt(current, levelSource.MaxExperienceOnCurrentLevel);
            }
        }

        /// <summary>
        /// Placeholder level view: the gauge is hidden, both level icons are turned off, and every
        /// text shows question marks.
        /// </summary>
        private static void SetLevelUndefined(CardParameterUIParts parameterParts)
        {
            if (parameterParts.nextExperienceText != null)
                parameterParts.nextExperienceText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？");
            
            if (parameterParts.experienceGauge != null)
                parameterParts.experienceGauge.HideGauge();

            if (parameterParts.levelUpIcon != null)
                parameterParts.levelUpIcon.enabled = false;
            
            if (parameterParts.currentOrMaxLevelUpIcon != null)
                parameterParts.currentOrMaxLevelUpIcon.enabled = false;

            if (parameterParts.currentAndMaxLevelText != null)
                parameterParts.currentAndMaxLevelText.text = CurrentAndMaxFormat.Fmt("？？", "？？");
            
            if (parameterParts.currentAndMaxLevelWithDiffText != null)
                parameterParts.currentAndMaxLevelWithDiffText.text = CurrentAndMaxFormat.Fmt("？？", "？？");

            if (parameterParts.currentLevelText != null)
                parameterParts.currentLevelText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？");
            
            if (parameterParts.currentAndMaxExperienceText != null)
                parameterParts.currentAndMaxExperienceText.text = CurrentAndMaxFormat.Fmt("？？？？", "？？？？");
        }
        
        private static void SetHP(CardParameterBuilderSource source, CardParameterUIParts parameterParts)
        {
            HpSource hpSource = source.HpSource();

            //  先にnull確認
            if (hpSource == null)
            {
                SetHPUndefined(parameterParts);
                return;
            }

            if (parameterParts.hpUpIcon != null)
            {
                // The icon is on only when HP changed; the up or down sprite follows the sign of
                // Diff.
                parameterParts.hpUpIcon.enabled = hpSource.Diff != 0;

                if (parameterParts.hpUpIcon.enabled)
                    parameterParts.hpUpIcon.LoadOrBlankFromResources(
                        hpSource.Diff <= 0 ? CardParameterUIExtention.DownSpritePath : CardParameterUIExtention.UpSpritePath);
            }

            
            if (parameterParts.currentHpText != null)
            {
                // The HP value takes the colour given by the sign of its change.
                var colorCode = GetColorCode(hpSource.Diff);
                parameterParts.currentHpText.text = ColoredParameterFormat.Fmt(colorCode, string.Empty, hpSource.Hp);
            }
            
        }

        private static void SetHPUndefined(CardParameterUIParts parameterParts)
        {
            if (parameterParts.hpUpIcon != null)
                parameterParts.hpUpIcon.enabled = false;

            if (parameterParts.currentHpText != null)
                parameterParts.currentHpText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？？");
        }

        private static void SetAttack(
            CardParameterBuilderSource source,
            CardParameterUIParts parameterParts)
        {
            var attackSource = source.AttackSource();

            if (attackSource == null)
            {
                SetAttackUndefined(parameterParts);
                return;
            }

            if (parameterParts.attackUpIcon != null)
            {
                // Same rule as HP: the icon is on only for a nonzero Diff, and the text colour
                // follows its sign.
                parameterParts.attackUpIcon.enabled = attackSource.Diff != 0;

                if (parameterParts.attackUpIcon.enabled)
                    parameterParts.attackUpIcon.LoadOrBlankFromResources(
                        attackSource.Diff <= 0 ? CardParameterUIExtention.DownSpritePath : CardParameterUIExtention.UpSpritePath);
            }

            if (parameterParts.currentAttackText != null)
            {
                var colorCode = GetColorCode(attackSource.Diff);
                parameterParts.currentAttackText.text = ColoredParameterFormat.Fmt(colorCode, string.Empty, attackSource.Attack);
            }
        }

        private static void SetAttackUndefined(CardParameterUIParts parameterParts)
        {
            
            if (parameterParts.attackUpIcon != null)
                parameterParts.attackUpIcon.enabled = false;

            if (parameterParts.currentAttackText != null)
                parameterParts.currentAttackText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？？");
        }
        
        private static void SetSpeed(
            CardParameterBuilderSource source,
            CardParameterUIParts parameterParts)
        {
            var speedSource = source.SpeedSource();

            if (speedSource == null)
            {
                SetSpeedUndefined(parameterParts);
                return;
            }

            if (parameterParts.speedUpIcon != null)
            {
                // Same rule as HP and attack, applied to speed.
                parameterParts.speedUpIcon.enabled = speedSource.Diff != 0;

                if (parameterParts.speedUpIcon.enabled)
                    parameterParts.speedUpIcon.LoadOrBlankFromResources(
                        speedSource.Diff <= 0 ? CardParameterUIExtention.DownSpritePath : CardParameterUIExtention.UpSpritePath);
            }

            if (parameterParts.currentSpeedText != null)
            {
                var colorCode = GetColorCode(speedSource.Diff);
                parameterParts.currentSpeedText.text = ColoredParameterFormat.Fmt(colorCode, string.Empty, speedSource.Speed);
            }
            
        }

        private static void SetSpeedUndefined(CardParameterUIParts parameterParts)
        {
            if (parameterParts.speedUpIcon != null)
                parameterParts.speedUpIcon.enabled = false;
            
            if (parameterParts.currentSpeedText != null)
                parameterParts.currentSpeedText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？？");
        }

        private static void SetCost(
            CardParameterBuilderSource source,
            CardParameterUIParts parameterParts)
        {
            var costSource = source.CostSource();

            if (costSource == null)
            {
                SetCostUndefined(parameterParts);
                return;
            }

            // Cost always uses the default colour, and its icon shows only for an increase. A
            // decrease shows no icon.
            if (parameterParts.costText != null)
                parameterParts.costText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, costSource.Cost);

            if (parameterParts.costUpIcon != null)
                parameterParts.costUpIcon.enabled = costSource.Diff > 0;
        }

        /// <summary>
        /// Only the cost text is reset here; costUpIcon keeps whatever state it had.
        /// </summary>
        private static void SetCostUndefined(CardParameterUIParts parameterParts)
        {
            if (parameterParts.costText != null)
                parameterParts.costText.text = ColoredParameterFormat.Fmt(DefaultColorCode, string.Empty, "？？");
        }

        private static void SetWeaponImage(
            CardParameterBuilderSource source,
            CardParameterUIParts parameterParts)
        {
            var cardDataOption = source.CardData();

            // FlatMap yields an empty option both when there is no card data and when the card has
            // no weapon data, so both cases take the undefined image.
            var weaponDataOption = cardDataOption.FlatMap(cardData => cardData.WeaponData);

            if (weaponDataOption.IsEmpty)
            {
                SetWeaponImageUndefined(parameterParts);
                return;
            }

            if (parameterParts.weaponImage != null)
                parameterParts.weaponImage.LoadOrBlankFromResources(weaponDataOption.Get().WeaponDetailImagePath);
        }

        /// <summary>
        /// Loads the shared undefined weapon image instead of clearing the image.
        /// </summary>
        private static void SetWeaponImageUndefined(CardParameterUIParts parameterParts)
        {
            if (parameterParts.weaponImage != null)
                parameterParts.weaponImage.LoadOrBlankFromResources(WeaponData.undefinedWeaponImageFullPath);
        }
    }
}
