/*
 * Shows the main skill cost and passive skill icon of a deck bench card. Awake wires two part
 * holders to the serialized text and image, and both paths hand those holders to SetSkill.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Storage;
using Elrezo;
using UnityEngine.UI;
using UnityEngine;

namespace Belretec.Card.UI.DeckSelect
{
	public class DeckScrollBenchItemSkillBuilder : CardDetailUIBehaviour
	{
		[SerializeField]
		Text mainSkillCostText;
		[SerializeField]
		Image passiveSkillIcon;

		CardDetailMainSkillParts mainSkillParts;
		CardDetailPassiveSkillParts passiveSkillParts;

		void Awake()
		{
			mainSkillParts.mainSkillCostText = mainSkillCostText;
			passiveSkillParts.passiveSkillIcon = passiveSkillIcon;
		}

		public void SetUndefined()
		{
			// Passes an empty card option and null experience through the same SetSkill path that
			// real cards use.
			this.SetSkill(
				cardOption:	Option<CardData>.None(),
				experience:	null,
				mainSkillParts:	mainSkillParts,
				passiveSkillParts:	passiveSkillParts
			);
		}

		protected override void BuildCardDetailParts(Option<CardData> cardOption, long? experience, long? rarityPoint, long? maxLevel, long? limitBreak)
		{
			this.SetSkill(cardOption, experience, mainSkillParts: mainSkillParts, passiveSkillParts: passiveSkillParts);
		}
	}
}
