/*
 * Shows one deck card in detail: card picture, name, main and passive skill, and parameters. Awake
 * copies the serialized fields into the skill-part holders and creates the card picture builder,
 * so it must run before SetOwnedCardId. A present id goes to the base class and the parameter UI;
 * a null id draws the no-browsable card with empty parameters. BuildCardDetailParts receives
 * loaded data and forwards only the card and its experience to SetCard.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.DeckDetail
{
    public class DeckDetailCardBuilder : CardDetailUIBehaviour
    {
        //カード
        [SerializeField]
        RectTransform cardPosition;

        //通常
        [SerializeField]
        Text mainNameText;

        //スキル
        [SerializeField]
        Text mainSkillNameText;
        [SerializeField]
        Text mainSkillCostText;

        //パッシブ
        [SerializeField]
        Text passiveSkillNameText;
        [SerializeField]
        Image passiveSkillIconImage;

        //パラメータ
        [SerializeField]
        CardParameterUI parameterUI;

        CardDetailMainSkillParts mainSkillParts;
        CardDetailPassiveSkillParts passiveSkillParts;

        /// <summary>
        /// Created once in Awake under cardPosition and reused for every card shown afterwards.
        /// </summary>
        WholeCardBuilder cardBuilder;

        void Awake()
        {
            //実体は別の変数の再代入で行う
            mainSkillParts.mainSkillNameText = mainSkillNameText;
            mainSkillParts.mainSkillCostText = mainSkillCostText;
            passiveSkillParts.passiveSkillNameText = passiveSkillNameText;
            passiveSkillParts.passiveSkillIcon = passiveSkillIconImage;

            cardBuilder = CardPartsInstantiater.WholeCard(cardPosition);
        }

        /// <summary>
        /// Takes a nullable id so that empty bench slots can reuse this builder.
        /// </summary>
        public void SetOwnedCardId(long? ownedCardId)
        {
            // A null id means an empty slot; the None branch shows the no-browsable picture and
            // placeholders instead of a card.
            if (ownedCardId.HasValue)
            {
                base.SetOwnedCardId(ownedCardId.Value);
                parameterUI.Set(ownedCardId.Value);
            }
            else
            {
                SetCard(Option<CardData>.None(), null);
                parameterUI.Set(Option<CardData>.None(), null, null, null, null);
            }
        }

        /// <summary>
        /// Rarity point, max level and limit break are ignored here; only the card and its
        /// experience are drawn.
        /// </summary>
        protected override void BuildCardDetailParts(
            Option<CardData> cardOption,
            long? experience,
            long? rarityPoint,
            long? maxLevel,
            long? limitBreak)
        {
            SetCard(cardOption, experience);
        }

        void SetCard(Option<CardData> cardOption, long? experience)
        {
            // An empty card still goes through SetName and SetSkill below with the empty option.
            if (cardOption.IsEmpty)
            {
                cardBuilder.LoadNoBrowsableCard();
            }
            else
            {
                // Built from the card's data id, not from the owned-card id.
                cardBuilder.Build(cardOption.Get().id);
            }
            this.SetName(cardOption, mainNameText);
            this.SetSkill(cardOption, experience, mainSkillParts, passiveSkillParts);
        }
    }
}
