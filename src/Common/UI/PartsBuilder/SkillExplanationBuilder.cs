/*
 * Fills a card's main-skill name, explanation and cost. Three Build overloads form a chain: an
 * owned card id goes to OwnedCardInfo through OwnedCardsCache, then to CardData, then to
 * MainSkillData. When any step is missing, the chain logs a warning and stops, so the texts keep
 * their old values. SetText skips Text fields that are unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.UI.PartsBuilder
{
    public class SkillExplanationBuilder: BuilderBase
    {
        [SerializeField]
        private Text mainSkillNameText;
        [SerializeField]
        private Text  mainSkillExplanationText;
        [SerializeField]
        private Text  mainSkillCostText;
        [SerializeField]
        private Text  passiveSkillNameText;
        [SerializeField]
        private Text passiveSkillExplanationText;
        [SerializeField]
        private Image passiveSkillImage;

        public override void Build(long ownedCardId)
        {
            Option<OwnedCardInfo> ownedCardInfoOption = OwnedCardsCache.Instance.GetById(ownedCardId);
            if ( ownedCardInfoOption.IsEmpty )
            {
                Debug.LogWarning("not found owned card id " + ownedCardId);
                return;
            }
            var cardOwnedCardInfo = ownedCardInfoOption.Get();
            Build(cardOwnedCardInfo);
        }

        public void Build(OwnedCardInfo info)
        {
            if ( info.CardData.IsEmpty )
            {
                Debug.LogWarning("not found card data id " + info.cardId);
                return;
            }
            Build(info.CardData.Get());
        }

        /// <summary>
        /// Main skill data is required, and BuildPassiveSkill runs only after the main skill has
        /// been written.
        /// </summary>
        public void Build(CardData data)
        {
            if ( data.MainSkillData.IsEmpty )
            {
                Debug.LogWarning("not found main skill id " + data.mainSkillId);
                return;
            }
            BuildMainSkill(data.MainSkillData.Get());
            BuildPassiveSkill();
        }

        private void BuildMainSkill(MainSkillData data)
        {
            var skillData = data;
            SetText(mainSkillNameText, skillData.name);
            SetText(mainSkillExplanationText, skillData.explanation);
            // The cost is converted with plain ToString, with no digit grouping.
            SetText(mainSkillCostText, skillData.cost.ToString());
        }

        private void BuildPassiveSkill()
        {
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
        /// Writes the same fixed literal into the name and the explanation and empties the cost.
        /// The passive skill fields are not touched.
        /// </summary>
        public override void ReleaseResources()
        {
            SetText(mainSkillNameText, "なし");
            SetText(mainSkillExplanationText, "なし");
            SetText(mainSkillCostText, string.Empty);
        }
    }
}
