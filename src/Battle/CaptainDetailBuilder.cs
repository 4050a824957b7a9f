/*
 * Fills the captain detail window. SetCaptain draws the card face, name, fixed parameters and
 * skills. UpdateParameter and UpdateStatus keep HP, attack and status-effect icons current, and
 * CaptainDetail calls them every frame. A ValueCache remembers what is on screen, so unchanged
 * values are not redrawn and icons are only created or destroyed when effects start or end. The
 * icon sprite mapping loads asynchronously in Start, and until it arrives no status icons are
 * created.
 */
using Belretec.Battle.StatusEffects;
using Belretec.Card;
using Belretec.Card.UI;
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class CaptainDetailBuilder : CardDetailUIBehaviour
    {
        const string statusEffectMappingPath = "Battle/StatusEffects/Settings/StatusEffectMapping";

        public RectTransform window;
        public Image windowFrame;
        public CaptainGUIColors windowFrameColors;

        public RectTransform cardPosition;
        public Image weaponImage;
        public Text mainNameText;
        public Text levelText;
        public Text hpText;
        public Text attackText;
        public Text speedText;
        public Text mainSkillNameText;
        public Text mainSkillExplanationText;
        public Text mainSkillCostText;
        public Image mainSkillAreaImage;
        public Text passiveSkillNameText;
        public Text passiveSkillExplanationText;
        public Image passiveSkillShadow;
        public Text passiveSkillNotice;
        public Image passiveSkillIcon;

        public StatusEffectEnchanted hpEffect;
        public StatusEffectEnchanted atkEffect;

        WholeCardBuilder cardBuilder;
        CardDetailParameterParts parameterParts;
        CardDetailMainSkillParts mainSkillParts;
        CardDetailPassiveSkillParts passiveSkillParts;
        StatusEffectMapping statusEffectMapping;
        public CaptainUnitStatusDetails captainUnitStatusDetails;

        /// <summary>
        /// Never replaced between captains. SetCaptain therefore passes isForce so that HP and
        /// attack are redrawn even when a new captain shows the same numbers as the previous one.
        /// </summary>
        ValueCache valueCache = new ValueCache();

        /// <summary>
        /// Rich-text colour codes, resolved once when the class is initialised. They mark a value
        /// above (Up) or below (Down) its base value.
        /// </summary>
        static string DefaultColorCode = TextColorConst.ColorDictinoary[TextColorEnum.NormalBlack].Hexadecimal;
        static string UpColorCode = TextColorConst.ColorDictinoary[TextColorEnum.ParameterUpWhiteBack].Hexadecimal;
        static string DownColorCode = TextColorConst.ColorDictinoary[TextColorEnum.ParameterDown].Hexadecimal;
        const string ParameterFormat = "<color={0}>{1:#,0}</color>";

        /// <summary>
        /// Copies the serialized references into the parameter, main-skill and passive-skill parts
        /// used by SetParameterWithoutHPAndAttack and SetSkill. It also creates the card renderer
        /// under cardPosition.
        /// </summary>
        void Awake()
        {
            parameterParts.weaponImage = weaponImage;
            parameterParts.levelText = levelText;
            parameterParts.speedText = speedText;

            mainSkillParts.mainSkillNameText = mainSkillNameText;
            mainSkillParts.mainSkillExplanationText = mainSkillExplanationText;
            mainSkillParts.mainSkillCostText = mainSkillCostText;
            mainSkillParts.mainSkillAreaImage = mainSkillAreaImage;

            passiveSkillParts.passiveSkillNameText = passiveSkillNameText;
            passiveSkillParts.passiveSkillExplanationText = passiveSkillExplanationText;
            passiveSkillParts.passiveSkillShadow = passiveSkillShadow;
            passiveSkillParts.passiveSkillNotice = passiveSkillNotice;
            passiveSkillParts.passiveSkillIcon = passiveSkillIcon;
            cardBuilder = CardPartsInstantiater.WholeCard(cardPosition);
        }

        /// <summary>
        /// Loads the status-effect mapping through the scene's download manager. If the result is
        /// not defined, the mapping stays null and UpdateStatus keeps skipping icons.
        /// </summary>
        void Start()
        {
            StartCoroutine(OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<StatusEffectMapping>(statusEffectMappingPath, mappingOpt =>
            {
                if (mappingOpt.IsDefined)
                {
                    statusEffectMapping = mappingOpt.Get();
                }
            }));
        }

        public void SetCaptain(Captain captain, Sprite cardSprite, GameObject cardFramePrefab)
        {
            // If the option is empty, only an error is logged and the card face, name, level,
            // speed and skills keep whatever they showed before. The frame colour, HP, attack and
            // status icons are still updated below.
            var cardOption = Option.Some(captain.CardData);
            if (cardOption.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindCardData(captain.Id));
            }
            else
            {
                SetFrontPageFixed(cardOption, cardSprite, cardFramePrefab);
                this.SetParameterWithoutHPAndAttack(cardOption, captain.Level, captain.Exp, parameterParts);
                this.SetSkill(cardOption, captain.Exp, mainSkillParts, passiveSkillParts);
            }

            // Recolours the frame only when windowFrameColors has a colour for the captain's
            // colour. Otherwise the frame keeps its current colour.
            windowFrameColors.GetColorOpt(captain.Color).Foreach(s => windowFrame.color = s);

            UpdateParameter(captain, true);
            UpdateStatus(captain);
        }

        private void SetFrontPageFixed(Option<CardData> cardOption)
        {
            cardBuilder.Build(cardOption.Get().id);
            this.SetName(cardOption, mainNameText);
        }

        private void SetFrontPageFixed(Option<CardData> cardOption, Sprite cardSprite, GameObject cardFrame)
        {
            cardBuilder.Build(cardOption.Get().id, cardSprite, cardFrame);
            this.SetName(cardOption, mainNameText);
        }

        /// <summary>
        /// Compares effective values with base values. With base HP 1000, a max HP of 1200 marks a
        /// buff, 800 marks a debuff, and 1000 clears the marker. isForce bypasses the cache
        /// comparison.
        /// </summary>
        public void UpdateParameter(Captain captain, bool isForce = false)
        {
            var hp = captain.VisibleHealth;
            var maxHp = captain.VisibleCalculateMaxHealth();
            // HP is redrawn when either the current or the maximum value changed, because the buff
            // marker depends on the maximum.
            if (isForce || hp != valueCache.currentHealth || maxHp != valueCache.maxHealth)
            {
                valueCache.currentHealth = hp;
                valueCache.maxHealth = maxHp;
                var baseHp = captain.BaseHealth;
                var colorCode = DefaultColorCode;
                if (hpEffect != null)
                {
                    if (baseHp < maxHp)
                    {
                        hpEffect.Buff();
                        colorCode = UpColorCode;
                    }
                    else if (baseHp > maxHp)
                    {
                        hpEffect.DeBuff();
                        colorCode = DownColorCode;
                    }
                    else
                    {
                        hpEffect.None();
                    }
                }
                if (hpText != null)
                {
                    // The #,0 format adds group separators and drops decimals, so 12345 is shown
                    // as 12,345.
                    hpText.text = $"{hp:#,0}";
                }
            }

            var atk = captain.VisibleCalculateMeanAttackDamage();
            if (isForce || valueCache.currentAttack != atk)
            {
                valueCache.currentAttack = atk;
                var baseAtk = captain.BaseMeanAttackDamage;
                var colorCode = DefaultColorCode;
                // When no attack indicator is assigned, the comparison is skipped and the text
                // keeps the default colour.
                if (atkEffect != null)
                {
                    if (baseAtk < atk)
                    {
                        atkEffect.Buff();
                        colorCode = UpColorCode;
                    }
                    else if (baseAtk > atk)
                    {
                        atkEffect.DeBuff();
                        colorCode = DownColorCode;
                    }
                    else
                    {
                        atkEffect.None();
                    }
                }
                if (attackText != null)
                {
                    // Wraps the number in a rich-text colour tag. For example, a buffed 1234
                    // becomes 1,234 inside a tag carrying the up colour code.
                    attackText.text = $"<color={colorCode}>{atk:#,0}</color>";
                }
            }
        }

        /// <summary>
        /// Reconciles the icons on screen with the captain's visible effects. Icons for effects
        /// that ended are removed from the details view and destroyed, and icons are created for
        /// newly present effects.
        /// </summary>
        public void UpdateStatus(Captain captain)
        {
            var statusEffects = captain.GetAllVisibleStatusEffects();

            // Iterates over a copy because entries are removed from the cache inside the loop,
            // which would break enumeration over the live dictionary.
            foreach (var pair in new Dictionary<StatusEffectGeneric, StatusIcon>(valueCache.statusEffects))
            {
                if (!statusEffects.Contains(pair.Key))
                {
                    valueCache.statusEffects.Remove(pair.Key);
                    captainUnitStatusDetails.RemoveStatusIcon(pair.Value);
                    Destroy(pair.Value.gameObject);
                }
            }

            foreach (var se in statusEffects)
            {
                if (valueCache.statusEffects.ContainsKey(se))
                    continue;

                // Effects skipped here, or whose sprite has no mapping entry, are not cached. They
                // are tried again on every later call, so they get an icon once the mapping has
                // loaded.
                if (statusEffectMapping == null || statusEffectMapping.MapDic.IsNullOrEmpty())
                    continue;

                statusEffectMapping.MapDic.GetValueOpt(se.StatusSprite).Foreach(sp =>
                {
                    var statusIcon = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.StatusIcon(sp);
                    // The icon is created with its duration display turned off and placed
                    // according to the effect's sorting order and permanence.
                    statusIcon.SetShowDuration(false);
                    valueCache.statusEffects.Add(se, statusIcon);
                    captainUnitStatusDetails.AddStatusIcon(se.SortingOrder, se.IsPermanent, statusIcon);
                });
            }
        }

        /// <summary>
        /// The -1 starting values serve as markers for 'nothing drawn yet'. statusEffects maps each
        /// displayed effect to its icon, so an icon can be found and removed when its effect ends.
        /// </summary>
        private class ValueCache
        {
            public int currentHealth = -1;
            public int maxHealth = -1;
            public int currentAttack = -1;
            public Dictionary<StatusEffectGeneric, StatusIcon> statusEffects = new Dictionary<StatusEffectGeneric, StatusIcon>();
        }
    }
}
