/*
 * Fills the card detail screen for one card: the whole-card visual, names, school badges on both
 * pages, profile, skills and parameters, plus the rarity tabs. Awake copies the serialized UI
 * references into the skill and profile parts holders and creates the card visual under
 * cardPosition, so it must run before any build. Start fills the rarity-to-tab-image map that
 * SetRarityTab reads. The base class's BuildCardDetailParts hook drives the per-card filling.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using System;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailBuilder : CardDetailUIBehaviour
    {
        [SerializeField] Belretec.Card.UI.Parts.Parameter.CardParameterUI parameterUI;

        public RectTransform cardPosition = null;

        #region 基本情報ページ
        public Text mainNameText = null;
        public Text subNameText = null;
        public Image schoolBadgeImage = null;

        public Text mainSkillNameText = null;
        public Text mainSkillExplanationText = null;
        public Text mainSkillCostText = null;
        public Image mainSkillInitChargeLabelImage = null;
        public Text mainSkillInitChargeText = null;
        public Image mainSkillAreaImage = null;

        public Text passiveSkillNameText = null;
        public Text passiveSkillExplanationText = null;
        public Image passiveSkillIcon = null;
        public Image passiveSkillShadow = null;
        public Text passiveSkillNotice = null;
        #endregion

        #region プロフィールページ

        public Image profileSchoolBadgeImage = null;

        public Text birthdayText = null;
        public Text ageText = null;
        public Text heightText = null;
        public Text weightText = null;
        public Text schoolText = null;
        public Text specialtyText = null;
        public Text favoriteText = null;
        public Text unfavoriteText = null;
        public Text historyText = null;
        public Text characterVoiceText = null;
        public Image speakIcon;
        #endregion

        #region レアリティ
        public Image legendTabImage = null;
        public Image epicTabImage = null;
        public Image superRareTabImage = null;
        public Image rareTabImage = null;
        public Image heroTabImage = null;
        /// <summary>
        /// Keyed by the RarityState ids 1 to 5 and filled once in Init; SetRarityTab indexes it
        /// directly, so a rarity without an entry throws KeyNotFoundException.
        /// </summary>
        public Dictionary<long, Image> rarityTabImageDictionary;
        #endregion

        /// <summary>
        /// Holds the main skill UI references copied in Awake and is passed to SetSkill on every
        /// build.
        /// </summary>
        private CardDetailMainSkillParts mainSkillParts;

        private CardDetailPassiveSkillParts passiveSkillParts;

        private CardDetailProfileParts profileParts;

        /// <summary>
        /// Last card shown; it is replaced on every SetFrontPageFixed call.
        /// </summary>
        private CardData cardData;

        /// <summary>
        /// Created once in Awake and reused, so each new card rebuilds the same visual rather than
        /// creating another one.
        /// </summary>
        private WholeCardBuilder cardBuilder;

        private bool isInitialized = false;
        #region Unity methods

        /// <summary>
        /// Copies the inspector references into the parts holders, because SetSkill and SetProfile
        /// take the holders rather than reading the individual fields.
        /// </summary>
        private void Awake()
        {
            mainSkillParts.mainSkillNameText = this.mainSkillNameText;
            mainSkillParts.mainSkillExplanationText = this.mainSkillExplanationText;
            mainSkillParts.mainSkillCostText = this.mainSkillCostText;
            mainSkillParts.mainSkillInitChargeLabelImage = this.mainSkillInitChargeLabelImage;
            mainSkillParts.mainSkillInitChargeText = this.mainSkillInitChargeText;
            mainSkillParts.mainSkillAreaImage = this.mainSkillAreaImage;

            passiveSkillParts.passiveSkillNameText = this.passiveSkillNameText;
            passiveSkillParts.passiveSkillExplanationText = this.passiveSkillExplanationText;
            passiveSkillParts.passiveSkillIcon = this.passiveSkillIcon;
            passiveSkillParts.passiveSkillShadow = this.passiveSkillShadow;
            passiveSkillParts.passiveSkillNotice = this.passiveSkillNotice;

            profileParts.birthdayText = this.birthdayText;
            profileParts.ageText = this.ageText;
            profileParts.heightText = this.heightText;
            profileParts.weightText = this.weightText;
            profileParts.schoolText = this.schoolText;
            profileParts.specialtyText = this.specialtyText;
            profileParts.favoriteText = this.favoriteText;
            profileParts.unfavoriteText = this.unfavoriteText;
            profileParts.historyText = this.historyText;
            profileParts.characterVoiceText = this.characterVoiceText;

            // The card visual is placed under cardPosition, and the flag is set before any Build
            // runs.
            this.cardBuilder = CardPartsInstantiater.WholeCard(this.cardPosition);
            this.cardBuilder.ShowNoBrowsable = false;
        }

        void Start()
        {
            this.Init();
        }

        /// <summary>
        /// Guarded so that repeated calls do not add duplicate keys, which would make
        /// Dictionary.Add throw.
        /// </summary>
        private void Init()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;

            this.rarityTabImageDictionary = new Dictionary<long, Image>();
            this.rarityTabImageDictionary.Add(RarityState.Hero, this.heroTabImage);
            this.rarityTabImageDictionary.Add(RarityState.Rare, this.rareTabImage);
            this.rarityTabImageDictionary.Add(RarityState.SuperRare, this.superRareTabImage);
            this.rarityTabImageDictionary.Add(RarityState.Epic, this.epicTabImage);
            this.rarityTabImageDictionary.Add(RarityState.Legend, this.legendTabImage);
        }

        #endregion
        #region セット内容

        /// <summary>
        /// Order is front page, then skills, then parameters; all three read the same card option,
        /// and the parameter UI also gets experience, rarity point, max level and limit break.
        /// </summary>
        protected override void BuildCardDetailParts(Elrezo.Option<CardData> cardOption, long? experience, long? rarityPoint, long? maxLevel, long? limitBreak)
        {
            this.SetFrontPageFixed(cardOption, limitBreak);
            this.SetSkill(cardOption, experience, this.mainSkillParts, this.passiveSkillParts);

            parameterUI.Set(cardOption, experience, rarityPoint, maxLevel, limitBreak);
        }

        private void SetFrontPageFixed(Elrezo.Option<CardData> cardOption, long? limitBreak)
        {
            // The card id used to rebuild the visual comes from this cached data, together with
            // the limit-break value, before the text parts are set.
            this.cardData = cardOption.Get();
            this.cardBuilder.Build(this.cardData.id, limitBreak);

            this.SetName(cardOption, this.mainNameText, this.subNameText);
            // The same badge is set on both the basic info page and the profile page.
            this.SetSchoolBadge(cardOption, this.schoolBadgeImage);
            this.SetSchoolBadge(cardOption, this.profileSchoolBadgeImage);

            this.SetProfile(cardOption, this.profileParts);
        }

        /// <summary>
        /// 取得済みカード、ガチャ一覧や交換所に並んでいるカード一覧のレアリティタブを作成する
        /// </summary>
        public void SetRarityTab(Dictionary<long, bool> rarityTabCanOpenDictionary, Dictionary<long, long> rarityTabCardIdDictionary, bool isShowDisableTab)
        {
            // For each rarity, the tab is hidden when no card id exists for it. A tab with a card
            // but no open flag is either greyed or has its image disabled. Example: if the card id
            // for rarity 3 is -1, tab 3 is deactivated. If it is 500 and its open flag is false,
            // tab 3 stays active and turns gray when isShowDisableTab is true; otherwise its Image
            // is disabled.
            foreach (Belretec.Common.Enum.Rarity rarity in Enum.GetValues(typeof(Belretec.Common.Enum.Rarity)))
            {
                // A card id of -1 marks a rarity that has no card; both dictionaries must hold a
                // key for every rarity enumerated.
                bool isRarityExist = rarityTabCardIdDictionary[(long)rarity] != -1L;
                this.rarityTabImageDictionary[(long)rarity].gameObject.SetActive(isRarityExist);

                if (isRarityExist == false)
                {
                    continue;
                }

                // Only reached for rarities that have a card; open tabs are left with whatever
                // color and enabled state they already have.
                bool canOpen = rarityTabCanOpenDictionary[(long)rarity];
                if (canOpen == false)
                {
                    // グレースケールに変更する
                    if (isShowDisableTab)
                    {
                        this.rarityTabImageDictionary[(long)rarity].color = Color.gray;
                    }
                    // タブ非表示
                    else
                    {
                        // Only the Image component is disabled; the GameObject stays active,
                        // unlike the case of a missing rarity.
                        this.rarityTabImageDictionary[(long)rarity].enabled = false;
                    }
                }
            }
        }
        #endregion
    }
}
