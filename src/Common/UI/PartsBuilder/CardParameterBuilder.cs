/*
 * Fills a card's parameter panel from an owned card. Level, HP, attack, rarity and next experience
 * come straight from the owned card, while the hero name, experience gauge and weapon thumbnail
 * also need its card and hero data. Build(long) looks the id up in OwnedCardsCache and hands the
 * result to Build(OwnedCardInfo). Every text write goes through SetText, so a Text field left
 * unassigned in the inspector is skipped. The gauge bar is created the first time it is needed and
 * reused by later builds.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Card.UI;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.UI.PartsBuilder
{
    public class CardParameterBuilder: BuilderBase
    {
        [SerializeField]
        protected Text heroNameText;
        [SerializeField]
        protected Text lvText;
        [SerializeField]
        protected Text hpText;
        [SerializeField]
        protected Text atkText;
        [SerializeField]
        protected Text costText;
        [SerializeField]
        protected Text expNextText;
        [SerializeField]
        protected Text rarityText;
        [SerializeField]
        protected Transform expGaugeParent;
        /// <summary>
        /// Not serialized: SetExpGauge creates it the first time it runs with expGaugeParent set,
        /// and keeps it for later calls.
        /// </summary>
        protected GrowthParameterBar growthParameterBar;
        [SerializeField]
        protected Image weaponImage;
        [SerializeField]
        private Sprite defaultWeaponImage;

        public override void Build(long ownedCardId)
        {
            Option<OwnedCardInfo> ownedCardInfoOption = OwnedCardsCache.Instance.GetById(ownedCardId);
            // A missing id only logs a warning, and the panel keeps whatever it showed before.
            if ( ownedCardInfoOption.IsEmpty )
            {
                Debug.LogWarning("not found owned card id " + ownedCardId);
                return;
            }
            var cardOwnedCardInfo = ownedCardInfoOption.Get();
            Build(cardOwnedCardInfo);
        }

        public void Build(OwnedCardInfo ownedCardInfo)
        {
            // OwnedCardInfoから取得
            SetText(lvText, "{0:#,0}".Fmt(ownedCardInfo.Level));
            SetText(hpText, "{0:#,0}".Fmt(ownedCardInfo.HP));
            SetText(atkText, "{0:#,0}".Fmt(ownedCardInfo.Attack));
            // Cost is written as a literal zero, not read from the card.
            SetText(costText, "0");
            SetText(rarityText, ownedCardInfo.RarityShortText);
            // SetExpGauge subtracts this same figure from the maximum to place the gauge.
            var expNext = ExperienceStorage.Instance.GetNextExperience(ownedCardInfo.exp);
            SetText(expNextText, expNext.ToString());
            Option<CardData> cardDataOption = ownedCardInfo.CardData;
            // The owned-card fields are written before this check, so they update even when card
            // or hero data is missing. The hero name, gauge and weapon image then keep their
            // previous state.
            if ( cardDataOption.IsEmpty )
            {
                return;
            }
            var cardData = cardDataOption.Get();
            // CardDataから取得
            Option<HeroData> heroOption = cardData.HeroData;
            if ( heroOption.IsEmpty )
            {
                return;
            }
            HeroData heroData = heroOption.Get();
            SetText(heroNameText, heroData.mainName);
            // 経験値パーセント
            SetExpGauge(ownedCardInfo);
            SetWeaponImage(cardData);
        }

        /// <summary>
        /// Blanks the text fields only. The experience gauge and the weapon sprite are left as they
        /// are.
        /// </summary>
        public void BuildEmpty()
        {
            SetText(lvText, string.Empty);
            SetText(hpText, string.Empty);
            SetText(atkText, string.Empty);
            SetText(costText, string.Empty);
            SetText(rarityText, string.Empty);
            SetText(expNextText, string.Empty);
            SetText(heroNameText, string.Empty);
        }

        protected void SetText(Text text, string str)
        {
            if ( text == null )
            {
                return;
            }
            text.text = str;
        }

        /// <summary>
        /// Does nothing without expGaugeParent. Otherwise it creates the bar once, then sets its
        /// target to the gained part of the current step out of the step's maximum.
        /// </summary>
        public void SetExpGauge(OwnedCardInfo ownedCardInfo)
        {
            if ( expGaugeParent == null )
            {
                return;
            }
            if ( growthParameterBar == null )
            {
                growthParameterBar = CommonUIInstantiater.ExperienceBar(expGaugeParent);
            }
            var maxExp = ExperienceStorage.Instance.GetMaxNextExperience(ownedCardInfo.exp);
            // Example: a maximum of 100 with a next value of 30 gives currentExp 70, so the bar
            // heads toward 70 of 100.
            var currentExp = maxExp - ExperienceStorage.Instance.GetNextExperience(ownedCardInfo.exp);
            growthParameterBar.current.SetDestination(currentExp, maxExp);
        }

        public void SetWeaponImage(CardData cardData)
        {
            if ( weaponImage == null )
            {
                return;
            }
            Option<WeaponData> weaponOption = cardData.WeaponData;
            if ( weaponOption.IsEmpty )
            {
                // Logs the card's weaponId and leaves the current sprite in place.
                Debug.LogError( "not found weapon data id " + cardData.weaponId );
                return;
            }
            WeaponData weaponData = weaponOption.Get();
            LoadImage(weaponImage, weaponData.ParameterWeaponThumbnailPath);
        }

        public override void ReleaseResources()
        {
            SetText(heroNameText, string.Empty);
            SetText(lvText, string.Empty);
            SetText(hpText, string.Empty);
            SetText(atkText, string.Empty);
            SetText(costText, string.Empty);
            SetText(expNextText, string.Empty);
            // Unlike BuildEmpty, this leaves rarityText alone and puts the inspector's default
            // weapon sprite back.
            weaponImage.sprite = defaultWeaponImage;
        }
    }
}
