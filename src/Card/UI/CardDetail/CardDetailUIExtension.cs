/*
 * Fills the card detail screen's widgets from an optional card record: hero names, card image,
 * cost, weapon, level and stats, rarity progress, school badge, main and passive skills, and
 * profile. Each public extension method on CardDetailUIBehaviour checks whether the card and the
 * related record it needs are present. It then routes to a Defined helper that writes real values,
 * or to an Undefined helper that writes question-mark placeholders. Most widgets are null-checked,
 * so callers may pass parts with only some fields assigned. Main-skill text and passive-skill
 * icons arrive through callbacks, so those widgets are blanked or hidden first and filled later;
 * the only state kept between calls is mb.currentPassiveSkillIconPath.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AssetFileLoaders;
using Elrezo;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;

namespace Belretec.Card.UI.CardDetail
{
	public static class CardDetailUIExtension
	{
		/// <summary>
		/// SetProfileDefined puts this in front of the voice field, but SetProfileUndefined writes
		/// the literal "CV." itself, so changing this constant leaves the placeholder unchanged.
		/// </summary>
		public	const		string					CharacterVoicePrefix	= "CV.";
		/// <summary>
		/// Placed between the school name and the school year in the profile, so a school named A
		/// with year 2 shows as "A・2".
		/// </summary>
		private	const		string					SchoolTextConnecter	= "・";

		#region 名前

		/// <summary>
		/// The hero record is looked up only when the card is present; a missing card and a missing
		/// hero both end in the placeholder names. mainNameText is required, while subNameText may
		/// be null.
		/// </summary>
		public static void SetName(this CardDetailUIBehaviour mb, Option<CardData> cardOption, Text mainNameText, Text subNameText = null)
		{
			Option<HeroData>	heroDataOpt	= cardOption.IsDefined ? cardOption.Get().HeroData : new None<HeroData>();

			if (heroDataOpt.IsDefined)
			{
				SetNameDefined(heroDataOpt.Get(), mainNameText, subNameText);
			}
			else
			{
				// The id -1 in the warning marks the case where the card itself was missing, not
				// just its hero.
				Debug.LogWarning(CardErrorMessage.CannotFindHeroData(cardOption.IsDefined ? cardOption.Get().heroId : -1));
				SetNameUndefined(mainNameText, subNameText);
			}
		}

		private static void SetNameDefined(HeroData heroData, Text mainNameText, Text subNameText = null)
		{
			// Unlike subNameText, mainNameText is written without a null check.
			mainNameText.text	= heroData.mainName;
			if(subNameText != null)	subNameText.text = heroData.subName;
		}

		private static void SetNameUndefined(Text mainNameText, Text subNameText = null)
		{
			mainNameText.text	= "？？？";
			if(subNameText != null)	subNameText.text = "？？？";
		}

		#endregion

		#region スプライト

		/// <summary>
		/// A null sprite leaves the current image in place rather than clearing it.
		/// </summary>
		public static void SetSprite(this CardDetailUIBehaviour mb, Sprite sprite, Image cardImage)
		{
			if (sprite != null && cardImage != null) cardImage.sprite = sprite;
		}

		#endregion

		#region パラメーター

		/// <summary>
		/// Writes cost, weapon, level and speed, but not HP, attack or rarity; the level is taken
		/// from the caller, not derived from experience, so the two arguments must agree. With a
		/// card the experience widgets are always shown. Without one, SetParameterUndefined also
		/// writes HP, attack and rarity placeholders.
		/// </summary>
		public static void SetParameterWithoutHPAndAttack(this CardDetailUIBehaviour mb, Option<CardData> cardOption, long level, long experience, CardDetailParameterParts parameterParts)
		{
			if (cardOption.IsDefined)
			{
				CardData cardData = cardOption.Get();
				SetParameterFixed(cardData, parameterParts);
				// SetLevel takes experience before level, which is the reverse of this method's
				// parameter order.
				SetLevel(experience, level, parameterParts);
				SetSpeed(cardData, level, parameterParts);
				SetParameterActiveByExperience(true, parameterParts);
			}
			else
			{
				SetParameterUndefined(parameterParts);
			}
		}

		/// <summary>
		/// The cost text is written even when the weapon record is missing; in that case the error
		/// is logged with weaponId and the fallback weapon image is loaded.
		/// </summary>
		private static void SetParameterFixed(CardData cardData, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.costText != null) parameterParts.costText.text = cardData.cost.ToString();

			Option<WeaponData>	weaponDataOption	= cardData.WeaponData;
			if (weaponDataOption.IsEmpty)
			{
				Debug.LogError(CardErrorMessage.CannotFindCardData(cardData.weaponId));
				SetWeaponImageUndefined(parameterParts);
			}
			else
			{
				SetWeaponImageDefined(weaponDataOption.Get(), parameterParts);
			}
		}

		private static void SetWeaponImageDefined(WeaponData weaponData, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.weaponImage != null) parameterParts.weaponImage.LoadOrBlankFromResources(weaponData.WeaponDetailImagePath);
		}

		/// <summary>
		/// A null experience still yields a level, through ExperienceData.undefinedExperinece, so
		/// HP, attack and speed are shown for that level, but the experience progress widgets are
		/// hidden.
		/// </summary>
		private static void SetParameterByExperience(CardData cardData, long? experience, CardDetailParameterParts parameterParts)
		{
			long	exp		= experience ?? ExperienceData.undefinedExperinece;
			long	lv		= ExperienceStorage.Instance.GetLevel(exp);

			SetLevel(exp, lv, parameterParts);
			SetHP(cardData, lv, parameterParts);
			SetAttack(cardData, lv, parameterParts);
			SetSpeed(cardData, lv, parameterParts);
			SetParameterActiveByExperience(experience.HasValue, parameterParts);
		}

		private static void SetLevel(long experience, long level, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.levelText != null) parameterParts.levelText.text	= "{0:#,0}".Fmt(level);

			// nextExp is treated as the amount still needed. The bar and gauge fill to maxNextExp
			// minus it; for example, with maxNextExp 1000 and nextExp 250 they show 750 of 1000.
			long	nextExp	= ExperienceStorage.Instance.GetNextExperience(experience, 1);
			if (parameterParts.nextExperienceText != null) parameterParts.nextExperienceText.text	= "{0:#,0}".Fmt(nextExp);

			if (parameterParts.experienceBar != null)
			{
				long	maxNextExp	= ExperienceStorage.Instance.GetMaxNextExperience(experience, 1);
				parameterParts.experienceBar.SetValue(maxNextExp - nextExp, maxNextExp);
			}

			if (parameterParts.experienceGauge != null)
			{
				long	maxNextExp	= ExperienceStorage.Instance.GetMaxNextExperience(experience, 1);
				parameterParts.experienceGauge.SetDestination(maxNextExp - nextExp, maxNextExp, 0);
			}
		}

		private static void SetHP(CardData cardData, long level, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.hpText != null) parameterParts.hpText.text = "{0:#,0}".Fmt(cardData.GetHP(level));
		}

		private static void SetAttack(CardData cardData, long level, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.attackText != null) parameterParts.attackText.text = "{0:#,0}".Fmt(cardData.GetAttack(level));
		}

		private static void SetSpeed(CardData cardData, long level, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.speedText != null) parameterParts.speedText.text = "{0:#,0}".Fmt(cardData.GetSpeed(level));
		}

		/// <summary>
		/// The bar and gauge are set to 0 of 1, which is empty. The speed text is not touched here.
		/// </summary>
		private static void SetParameterByExperienceUndefined(CardDetailParameterParts parameterParts)
		{
			if (parameterParts.levelText != null) parameterParts.levelText.text				= "？？";
			if (parameterParts.nextExperienceText != null) parameterParts.nextExperienceText.text	= "？？？？";

			if (parameterParts.hpText != null) parameterParts.hpText.text						= "？？？";
			if (parameterParts.attackText != null) parameterParts.attackText.text					= "？？？";

			if (parameterParts.experienceBar != null) parameterParts.experienceBar.SetValue(0, 1);

			if (parameterParts.experienceGauge != null) parameterParts.experienceGauge.SetDestination(0, 1, 0);

			SetParameterActiveByExperience(false, parameterParts);
		}

		/// <summary>
		/// Only the progress widgets are toggled; the level, HP, attack and speed texts stay
		/// visible either way.
		/// </summary>
		private static void SetParameterActiveByExperience(bool active, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.nextExperienceText != null) parameterParts.nextExperienceText.gameObject.SetActive(active);

			if (parameterParts.experienceBar != null) parameterParts.experienceBar.gameObject.SetActive(active);

			if (parameterParts.experienceGauge != null) parameterParts.experienceGauge.gameObject.SetActive(active);
		}

		/// <summary>
		/// A null rarityPoint falls back to the points required for the card's own rank, or 0 if
		/// none is defined, so the rarity name and bar still render. The progress widgets are then
		/// hidden.
		/// </summary>
		private static void SetParameterByRarityPoint(CardData cardData, long? rarityPoint, CardDetailParameterParts parameterParts)
		{
			Option<RarityData>	rarityDataOpt	= cardData.RarityData;
			if (rarityDataOpt.IsEmpty)
			{
				Debug.LogError(CardErrorMessage.CannotFindCardData(cardData.rarityId));
				SetParameterByRarityPointUndefined(parameterParts);
			}
			else
			{
				RarityData	rarityData	= rarityDataOpt.Get();
				long rarityPointResolved	= rarityPoint ?? RarityData.GetRequisiteRarityPoint(rarityData.rank).GetOrElse(0);

				SetParameterByRarityPointDefined(rarityDataOpt.Get(), rarityPointResolved, parameterParts);
			}

			// This runs after either branch, so a non-null rarityPoint reactivates the widgets
			// even when the undefined branch has just hidden them.
			SetParameterActiveByRarityPoint(rarityPoint.HasValue, parameterParts);
		}

		/// <summary>
		/// When there is no next rarity step, the text shows "---". The bar then uses defaults of 0
		/// remaining and 1 maximum, giving SetValue(1, 1), which is full.
		/// </summary>
		private static void SetParameterByRarityPointDefined(RarityData rarityData, long rarityPoint, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.rarityText != null) parameterParts.rarityText.text = rarityData.GetName();

			Option<long>	nextRarityPointOpt	= RarityData.GetNextRarityPoint(rarityPoint);
			if (parameterParts.nextRarityPointText != null) parameterParts.nextRarityPointText.text	= nextRarityPointOpt.Map(r => "{0:#,0}".Fmt(r)).GetOrElse("---");

			Option<long>	maxNextRarityPointOpt	= RarityData.GetMaxNextRarityPoint(rarityPoint);
			long			nextRarityPoint			= nextRarityPointOpt.GetOrElse(0);
			long			maxNextRarityPoint		= maxNextRarityPointOpt.GetOrElse(1);

			if (parameterParts.rarityPointBar != null) parameterParts.rarityPointBar.SetValue(maxNextRarityPoint - nextRarityPoint, maxNextRarityPoint);

			if (parameterParts.rarityPointGauge != null) parameterParts.rarityPointGauge.SetDestination(maxNextRarityPoint - nextRarityPoint, maxNextRarityPoint, 0);
		}

		private static void SetParameterByRarityPointUndefined(CardDetailParameterParts parameterParts)
		{
			if (parameterParts.rarityText != null) parameterParts.rarityText.text					= "？？？";
			if (parameterParts.nextRarityPointText != null) parameterParts.nextRarityPointText.text	= "？？";

			if (parameterParts.rarityPointBar != null) parameterParts.rarityPointBar.SetValue(0, 1);

			if (parameterParts.rarityPointGauge != null) parameterParts.rarityPointGauge.SetCurrent(0, 1, 0);

			SetParameterActiveByRarityPoint(false, parameterParts);
		}

		private static void SetParameterActiveByRarityPoint(bool active, CardDetailParameterParts parameterParts)
		{
			if (parameterParts.nextRarityPointText != null) parameterParts.nextRarityPointText.gameObject.SetActive(active);

			if (parameterParts.rarityPointBar != null) parameterParts.rarityPointBar.gameObject.SetActive(active);

			if (parameterParts.rarityPointGauge != null) parameterParts.rarityPointGauge.gameObject.SetActive(active);
		}

		/// <summary>
		/// Used when the card is missing; covers every parameter group, including the fallback
		/// weapon image.
		/// </summary>
		private static void SetParameterUndefined(CardDetailParameterParts parameterParts)
		{
			if (parameterParts.costText != null) parameterParts.costText.text	= "？？";

			SetWeaponImageUndefined(parameterParts);
			SetParameterByExperienceUndefined(parameterParts);
			SetParameterByRarityPointUndefined(parameterParts);
		}

		private static void SetWeaponImageUndefined(CardDetailParameterParts parameterParts)
		{
			if (parameterParts.weaponImage != null) parameterParts.weaponImage.LoadOrBlankFromResources(WeaponData.undefinedWeaponImageFullPath);
		}

		#endregion

		#region 属性

		/// <summary>
		/// A missing card or school logs an error (id -1 when the card is missing) and leaves the
		/// badge with no sprite.
		/// </summary>
		public static void SetSchoolBadge(this CardDetailUIBehaviour mb, Option<CardData> cardOption, Image schoolBadgeImage)
		{
			Option<SchoolData>	schoolDataOpt	= cardOption.IsDefined ? cardOption.Get().SchoolData : new None<SchoolData>();

			if (schoolDataOpt.IsDefined)
			{
				SetSchoolBadgeDefined(schoolDataOpt.Get(), schoolBadgeImage);
			}
			else
			{
				Debug.LogError(CardErrorMessage.CannotFindSchoolData(cardOption.IsDefined ? cardOption.Get().schoolId : -1));
				SetSchoolBadgeUndefined(schoolBadgeImage);
			}
		}

		private static void SetSchoolBadgeDefined(SchoolData schoolData, Image schoolBadgeImage)
		{
			if (schoolBadgeImage != null) schoolBadgeImage.LoadOrBlankFromResources(schoolData.ImagePath);
		}

		private static void SetSchoolBadgeUndefined(Image schoolBadgeImage)
		{
			// The badge is cleared rather than loaded with a fallback image, unlike the weapon and
			// skill-area images.
			if (schoolBadgeImage != null) schoolBadgeImage.sprite = null;
		}

		#endregion

		#region スキル

		/// <summary>
		/// Either skill group can be skipped by passing null for its parts.
		/// </summary>
		public static void SetSkill(this CardDetailUIBehaviour mb, Option<CardData> cardOption, long? experience, CardDetailMainSkillParts? mainSkillParts, CardDetailPassiveSkillParts? passiveSkillParts)
		{
			if(mainSkillParts != null) mb.SetMainSkill(cardOption, experience, (CardDetailMainSkillParts)mainSkillParts);
			if(passiveSkillParts != null) mb.SetPassiveSkill(cardOption, (CardDetailPassiveSkillParts)passiveSkillParts);
		}

		private static void SetMainSkill(this CardDetailUIBehaviour mb, Option<CardData> cardOption, long? experience, CardDetailMainSkillParts mainSkillParts)
		{
			Option<MainSkillData>	mainSkillOption	= cardOption.IsDefined ? cardOption.Get().MainSkillData : new None<MainSkillData>();
			if (mainSkillOption.IsDefined)
			{
				mb.SetMainSkillDefined(mainSkillOption.Get(), experience, mainSkillParts);
			}
			else
			{
				mb.SetMainSkillUndefined(mainSkillParts);
			}
		}

		/// <summary>
		/// SkillHandler.Load reports through a callback, so the fields are blanked first and stay
		/// blank until it runs. A null handler switches them to placeholders.
		/// </summary>
		private static void SetMainSkillDefined(this CardDetailUIBehaviour mb, MainSkillData mainSkillData, long? experience, CardDetailMainSkillParts mainSkillParts)
		{
			mb.SetMainSkillEmpty(mainSkillParts);

			SkillHandler.Load(mb, mainSkillData,
				skillHandler =>
				{
					if (skillHandler == null)
					{
						Debug.LogError("Could not load SkillHandler!");
						mb.SetMainSkillUndefined(mainSkillParts);
						return;
					}
					// Without experience the explanation is built for level 1, not for the level
					// of ExperienceData.undefinedExperinece used in SetParameterByExperience.
					long	lv	= experience != null ? ExperienceStorage.Instance.GetLevel((long)experience) : 1;

					if (mainSkillParts.mainSkillNameText != null) mainSkillParts.mainSkillNameText.SetOmittedText(skillHandler.Data.name);

					// Turns literal backslash-n sequences in the explanation text into real line
					// breaks before hyphenation.
					if (mainSkillParts.mainSkillExplanationText != null) mainSkillParts.mainSkillExplanationText.SetTextWithHyphenationJpn(skillHandler.GetExplanation(lv).Replace("\\n", "\n"));

					// For a no-skill handler the cost and initial charge are blank and the
					// initial-charge label image is disabled.
					if (mainSkillParts.mainSkillCostText != null) mainSkillParts.mainSkillCostText.text = (!skillHandler.IsNoSkill) ? skillHandler.Cost.ToString() : string.Empty;

					if (mainSkillParts.mainSkillInitChargeLabelImage != null) mainSkillParts.mainSkillInitChargeLabelImage.enabled = !skillHandler.IsNoSkill;

					if (mainSkillParts.mainSkillInitChargeText != null) mainSkillParts.mainSkillInitChargeText.text = (!skillHandler.IsNoSkill) ? skillHandler.Data.initCharge.ToString() : string.Empty;

					SetSkillArea(skillHandler, mainSkillParts);
				});
		}

		/// <summary>
		/// Also disables the area image; the loaded and placeholder states both re-enable it.
		/// </summary>
		private static void SetMainSkillEmpty(this CardDetailUIBehaviour mb, CardDetailMainSkillParts mainSkillParts)
		{
			if (mainSkillParts.mainSkillNameText != null) mainSkillParts.mainSkillNameText.text					= string.Empty;

			if (mainSkillParts.mainSkillExplanationText != null) mainSkillParts.mainSkillExplanationText.text		= string.Empty;

			if (mainSkillParts.mainSkillCostText != null) mainSkillParts.mainSkillCostText.text					= string.Empty;

			if (mainSkillParts.mainSkillInitChargeLabelImage != null) mainSkillParts.mainSkillInitChargeLabelImage.enabled	= false;

			if (mainSkillParts.mainSkillInitChargeText != null) mainSkillParts.mainSkillInitChargeText.text		= string.Empty;

			if (mainSkillParts.mainSkillAreaImage != null) mainSkillParts.mainSkillAreaImage.enabled				= false;
		}

		private static void SetMainSkillUndefined(this CardDetailUIBehaviour mb, CardDetailMainSkillParts mainSkillParts)
		{
			if (mainSkillParts.mainSkillNameText != null) mainSkillParts.mainSkillNameText.text						= "？？？";

			if (mainSkillParts.mainSkillExplanationText != null) mainSkillParts.mainSkillExplanationText.text			= "？？？";

			if (mainSkillParts.mainSkillCostText != null) mainSkillParts.mainSkillCostText.text						= "？";

			if (mainSkillParts.mainSkillInitChargeLabelImage != null) mainSkillParts.mainSkillInitChargeLabelImage.enabled	= false;

			if (mainSkillParts.mainSkillInitChargeText != null) mainSkillParts.mainSkillInitChargeText.text				= "？";

			SetSkillAreaUndefined(mainSkillParts);
		}

		private static void SetSkillArea(SkillHandler skillHandler, CardDetailMainSkillParts mainSkillParts)
		{
			Option<SkillAreaData>	skillAreaDataOption	= skillHandler.Data.SkillAreaData;
			if (skillAreaDataOption.IsDefined)
			{
				SetSkillAreaDefined(skillAreaDataOption.Get(), mainSkillParts);
			}
			else
			{
				SetSkillAreaUndefined(mainSkillParts);
			}
		}

		private static void SetSkillAreaDefined(SkillAreaData skillAreaData, CardDetailMainSkillParts mainSkillParts)
		{
			if (mainSkillParts.mainSkillAreaImage != null)
			{
				mainSkillParts.mainSkillAreaImage.enabled = true;
				mainSkillParts.mainSkillAreaImage.LoadOrBlankFromResources(skillAreaData.AreaImagePath);
			}
		}

		/// <summary>
		/// The area image stays visible here, showing the fallback image, whereas SetMainSkillEmpty
		/// disables it.
		/// </summary>
		private static void SetSkillAreaUndefined(CardDetailMainSkillParts mainSkillParts)
		{
			if (mainSkillParts.mainSkillAreaImage != null)
			{
				mainSkillParts.mainSkillAreaImage.enabled = true;
				mainSkillParts.mainSkillAreaImage.LoadOrBlankFromResources(SkillAreaData.undefinedAreaImageFullPath);
			}
		}

		/// <summary>
		/// Rich-text notice shown under a locked passive skill; {0} becomes the short name of the
		/// rarity at which the skill becomes usable, coloured blue.
		/// </summary>
		private static readonly string	PassiveSkillNoticeFormat	= "<color=#0095FFFF>{0}以上</color>になると使用することができます";
		private static readonly Color	EnableIconColor				= Color.white;
		/// <summary>
		/// About 0.59 on each colour channel with alpha 1, used to grey out the icon of a locked
		/// skill.
		/// </summary>
		private static readonly Color	DisableIconColor			= new Color(150f / 255f, 150f / 255f, 150f / 255f);

		/// <summary>
		/// By default the card's own passive skill is shown as enabled, with its own rarity; the
		/// loop may replace this with a skill from another rarity of the same card. The card's
		/// rarity record is read with Get() and no IsDefined check, so this path expects it to
		/// exist.
		/// </summary>
		private static void SetPassiveSkill(this CardDetailUIBehaviour mb, Option<CardData> cardOption, CardDetailPassiveSkillParts passiveSkillParts)
		{
			if (cardOption.IsEmpty)
			{
				SetPassiveSkillUndefined(passiveSkillParts);
				return;
			}

			CardData							cardData			= cardOption.Get();
			bool								isSkillEnable		= true;
			Option<PassiveSkillData>			passiveSkillOption	= cardData.PassiveSkillData;
			RarityData							exceptionRarityData	= cardData.RarityData.Get();
			// Enum.GetValues returns the rarity values in ascending order, so rarities are tried
			// from lowest to highest. The first missing variant ends the search, and the first
			// variant whose passiveSkillId is not 1 supplies the skill.
			foreach(int rarityIndex in System.Enum.GetValues(typeof(Belretec.Common.Enum.Rarity)))
			{
				Option<CardData>			anotherRarityCard	= CardStorage.Instance.GetAnotherRarityCardOpt(cardData, rarityIndex);
				if (anotherRarityCard.IsEmpty)
				{
					break;
				}

				if (anotherRarityCard.Get().passiveSkillId != 1)
				{
					passiveSkillOption	= anotherRarityCard.Get().PassiveSkillData;
					// The skill is enabled only if this card's rarity is at least the variant's
					// rarity. For example, a card with rarityId 1 whose first qualifying variant
					// is at rarity 2 gets 1 >= 2, which is false, so the skill shows as locked
					// with rarity 2's short name in the notice.
					isSkillEnable		= cardData.rarityId >= rarityIndex;

					exceptionRarityData = anotherRarityCard.Get().RarityData.Get();
					break;
				}
			}
			
			if (passiveSkillOption.IsDefined)
			{
				mb.SetPassiveSkillDefined(passiveSkillOption.Get(), isSkillEnable, exceptionRarityData, passiveSkillParts);
			}
			else
			{
				// Logged at info level, with the card's own passiveSkillId even when the skill
				// came from another rarity.
				Debug.Log(CardErrorMessage.CannotFindMainSkillData(cardOption.IsDefined ? cardOption.Get().passiveSkillId : -1));
				SetPassiveSkillUndefined(passiveSkillParts);
			}
		}

		private static void SetPassiveSkillDefined(this CardDetailUIBehaviour mb, PassiveSkillData passiveSkillData, bool isSkillEnable, RarityData rarityData, CardDetailPassiveSkillParts passiveSkillParts)
		{
			// This uses Unity's object truth test, which is also false for a destroyed component,
			// not only for a null one.
			if (passiveSkillParts.passiveSkillNameText)
				passiveSkillParts.passiveSkillNameText.text = passiveSkillData.name;

			// A locked skill shows an empty explanation; the shadow and the notice below tell the
			// player the requirement instead.
			if (passiveSkillParts.passiveSkillExplanationText != null) passiveSkillParts.passiveSkillExplanationText.SetTextWithHyphenationJpn(isSkillEnable ? passiveSkillData.explanation : string.Empty);

			if (passiveSkillParts.passiveSkillShadow)
				passiveSkillParts.passiveSkillShadow.enabled = !isSkillEnable;

			if (passiveSkillParts.passiveSkillNotice != null) passiveSkillParts.passiveSkillNotice.text = isSkillEnable ? string.Empty : PassiveSkillNoticeFormat.Fmt(rarityData.GetShortName());

			if (passiveSkillParts.passiveSkillIcon != null)
			{
				// If the icon for this path is already loaded, it is reused and only recoloured,
				// with no new download.
				if(mb.currentPassiveSkillIconPath == passiveSkillData.IconPath)
				{
					passiveSkillParts.passiveSkillIcon.gameObject.SetActive(true);
					passiveSkillParts.passiveSkillIcon.color = isSkillEnable ? EnableIconColor : DisableIconColor;
				}
				else
				{
					// The icon is hidden until the download finishes. When the skill id is 1,
					// nothing is loaded and the icon stays hidden.
					passiveSkillParts.passiveSkillIcon.gameObject.SetActive(false);
					if (passiveSkillData.id != 1)
					{
						// The coroutine runs on mb. A failed load leaves the icon hidden and the
						// cached path unchanged, so the next call tries again.
						mb.StartCoroutine
						(
							AssetDownloadManager.Instance.LoadAsync<Sprite>
							(
								passiveSkillData.IconPath,
								objOption =>
								{
									if (objOption.IsDefined)
									{
										passiveSkillParts.passiveSkillIcon.sprite = objOption.Get();
										passiveSkillParts.passiveSkillIcon.gameObject.SetActive(true);
										passiveSkillParts.passiveSkillIcon.color = isSkillEnable ? EnableIconColor : DisableIconColor;
										// The path is cached only after a successful load, which
										// lets the next call with the same skill take the reuse
										// branch above.
										mb.currentPassiveSkillIconPath = passiveSkillData.IconPath;
									}
								}
							)
						);
					}
				}
			}
		}

		/// <summary>
		/// mb.currentPassiveSkillIconPath is not reset here, so a later call with the same icon
		/// path shows the existing sprite again without downloading it.
		/// </summary>
		private static void SetPassiveSkillUndefined(CardDetailPassiveSkillParts passiveSkillParts)
		{
			if (passiveSkillParts.passiveSkillNameText != null) passiveSkillParts.passiveSkillNameText.text		= "？？？";

			if (passiveSkillParts.passiveSkillExplanationText != null) passiveSkillParts.passiveSkillExplanationText.text	= "？？？";

			if (passiveSkillParts.passiveSkillIcon != null)
			{
				passiveSkillParts.passiveSkillIcon.gameObject.SetActive(false);
			}
			if (passiveSkillParts.passiveSkillNotice != null) passiveSkillParts.passiveSkillNotice.text				= string.Empty;

			if (passiveSkillParts.passiveSkillShadow != null) passiveSkillParts.passiveSkillShadow.enabled				= false;
		}

		#endregion
		
		#region プロフィール

		/// <summary>
		/// Needs both the card and its hero; the school is optional. A missing card or hero logs a
		/// warning and fills every field with placeholders.
		/// </summary>
		public static void SetProfile(this CardDetailUIBehaviour mb, Option<CardData> cardOption, CardDetailProfileParts profileParts)
		{
			if (cardOption.IsDefined)
			{
				CardData		cardData		= cardOption.Get();
				Option<HeroData>	heroOpt			= cardData.HeroData;
				Option<SchoolData>	schoolDataOpt	= cardData.SchoolData;

				if (heroOpt.IsDefined)
				{
					SetProfileDefined(heroOpt.Get(), schoolDataOpt, profileParts);
					return;
				}
			}

			// Reached both when the card is missing (id -1) and when it exists but its hero does
			// not.
			Debug.LogWarning(CardErrorMessage.CannotFindHeroData(cardOption.IsDefined ? cardOption.Get().heroId : -1));
			SetProfileUndefined(profileParts);
		}

		private static void SetProfileDefined(HeroData heroData, Option<SchoolData> schoolOption, CardDetailProfileParts profileParts)
		{
			if (profileParts.birthdayText != null) profileParts.birthdayText.text		= heroData.birthday;

			if (profileParts.ageText != null) profileParts.ageText.text					= heroData.age;

			if (profileParts.heightText != null) profileParts.heightText.text			= heroData.height;

			if (profileParts.weightText != null) profileParts.weightText.text			= heroData.weight;

			// When the school record is absent, only the school year is shown, with no name and no
			// separator.
			if (profileParts.schoolText != null)
			{
				string	schoolName	= string.Empty;
				if (schoolOption.IsDefined)	schoolName	= schoolOption.Get().name + SchoolTextConnecter;
				profileParts.schoolText.text			= schoolName + heroData.schoolYear;
			}

			// The specialty field is filled from the hero's country value.
			if (profileParts.specialtyText != null) profileParts.specialtyText.text		= heroData.country;

			if (profileParts.favoriteText != null) profileParts.favoriteText.text			= heroData.favorite;

			if (profileParts.unfavoriteText != null) profileParts.unfavoriteText.text		= heroData.unfavorite;

			if (profileParts.historyText != null) profileParts.historyText.SetTextWithHyphenationJpn(heroData.history);

			if (profileParts.characterVoiceText != null) profileParts.characterVoiceText.text	= CharacterVoicePrefix + heroData.characterVoice;
		}

		private static void SetProfileUndefined(CardDetailProfileParts profileParts)
		{
			if (profileParts.birthdayText != null) profileParts.birthdayText.text		= "？？？？？？";

			if (profileParts.ageText != null) profileParts.ageText.text					= "？？？？？？";

			if (profileParts.heightText != null) profileParts.heightText.text			= "？？？？？？";

			if (profileParts.weightText != null) profileParts.weightText.text			= "？？？？？？";

			if (profileParts.schoolText != null) profileParts.schoolText.text			= "？？？？？？？？？？？？？？？？？？？";

			if (profileParts.specialtyText != null) profileParts.specialtyText.text		= "？？？？？？？？？？？？？？？？？？？";

			if (profileParts.favoriteText != null) profileParts.favoriteText.text		= "？？？？？？？？？？？？？？？？？？？";

			if (profileParts.unfavoriteText != null) profileParts.unfavoriteText.text	= "？？？？？？？？？？？？？？？？？？？";

			if (profileParts.historyText != null) profileParts.historyText.text			= "？？？？？？？？？？？？？？？？？？？";

			if (profileParts.characterVoiceText != null) profileParts.characterVoiceText.text	= "CV.？？？？？？？？？？？？？？？？？？？";
		}

		#endregion
	}
}
