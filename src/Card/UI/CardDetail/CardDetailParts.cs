using Belretec.Common.UI;
using UnityEngine.UI;

namespace Belretec.Card.UI.CardDetail
{
	/// <summary>
	/// The parameter widgets of a card detail view; a screen sets those it shows and leaves the rest null.
	/// </summary>
	public struct CardDetailParameterParts
	{
		public Text levelText;
		public Text currentLevelText;
		public Text currentAndMaxLevelText;
		public Text currentAndMaxLevelWithDiffText;
		public Text nextExperienceText;
		public Text currentAndMaxExperienceText;
		public ParameterBar experienceBar;
		public Gauge experienceGauge;

		public Text hpText;
		public Text currentHpText;
		public Text attackText;
		public Text currentAttackText;
		public Text speedText;
		public Text currentSpeedText;
		public Text costText;
		public Image weaponImage;

		public Text rarityText;
		public Text rarityNameText;
		public Image rarityIconImage;
		public Image rarityLimitBreakIcon;
		public Text nextRarityLabel;
		public Text nextRarityPoint;
		public Text nextRarityPointText;
		public Text currentAndMaxRarityPointText;
		public ParameterBar rarityPointBar;
		public Gauge rarityPointGauge;

		public Image levelUpIcon;
		public Image currentOrMaxLevelUpIcon;
		public Image hpUpIcon;
		public Image attackUpIcon;
		public Image speedUpIcon;
		public Image costUpIcon;
		public Image rarityUpIcon;
		public Image rarityUpImage;
	}

	/// <summary>
	/// The main skill widgets of a card detail view.
	/// </summary>
	public struct CardDetailMainSkillParts
	{
		public Text mainSkillNameText;
		public Text mainSkillExplanationText;
		public Text mainSkillCostText;
		public Image mainSkillInitChargeLabelImage;
		public Text mainSkillInitChargeText;
		public Image mainSkillAreaImage;
	}

	/// <summary>
	/// The passive skill widgets of a card detail view.
	/// </summary>
	public struct CardDetailPassiveSkillParts
	{
		public Text passiveSkillNameText;
		public Text passiveSkillExplanationText;
		public Image passiveSkillIcon;
		public Image passiveSkillShadow;
		public Text passiveSkillNotice;
	}
}
