/*
 * Bundles the UI references for one card's parameter panel: rarity name, limit-break icon, gauge
 * and points, level and experience texts with a gauge, HP, attack, speed, weapon image and cost,
 * most with an Image up-icon beside them. As a struct, a default instance holds null references
 * until each field is assigned.
 */
using Belretec.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Parts.Parameter
{
	public struct CardParameterUIParts
	{
		public Text rarityNameText;

		public Image rarityLimitBreakIcon;

		public Gauge rarityPointGauge;

		public Text currentAndMaxRarityPointText;

		public Text nextRarityLabel;

		public Text nextRarityPoint;

		public Image rarityUpIcon;

		public Image levelUpIcon;

		public Text nextExperienceText;

		public Gauge experienceGauge;

		public Text currentLevelText;

		public Text currentAndMaxLevelText;

		public Text currentAndMaxLevelWithDiffText;

		public Text currentAndMaxExperienceText;

		public Image currentOrMaxLevelUpIcon;

		public Text currentHpText;

		public Image hpUpIcon;

		public Text currentAttackText;

		public Image attackUpIcon;

		public Text currentSpeedText;

		public Image speedUpIcon;

		public Image weaponImage;

		public Text costText;

		public Image costUpIcon;
	}
}
