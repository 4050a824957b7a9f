/*
 * Sets up the evolution button for an owned card. Init enables or disables it from the card's
 * CanEvolveOrDoLimitBreak flag, then writes a gold cost label chosen by the EvolutionType held in
 * EvolutionUIRoot's shared variables. A null card disables the button. Card data or rarity data
 * that cannot be resolved only logs an error, and whatever that step would have set keeps its
 * previous value.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input;
using Belretec.Network.API.Models;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionButton : ButtonEventTrigger
    {
        [SerializeField] private Text costGold;

        protected override void Awake()
        {
            base.Awake();

            // The button stays disabled until Init runs with a card that can evolve or
            // limit-break.
            SetDisabledState();
        }

        public void Init(OwnedCardInfo ownedCard)
        {
            if (ownedCard != null)
            {
                InitOwnedCardEvolutionStatus(ownedCard);
            }
            else
            {
                SetDisabledState();
            }
        }

        protected void InitOwnedCardEvolutionStatus(OwnedCardInfo ownedCard)
        {
            ownedCard.CardData.Match(
                some: cardData => BuildByCardData(ownedCard, cardData),
                none: () =>
                {
                    Debug.LogError("cannot load card data: " + ownedCard.cardId);
                }
                );
        }

        protected void BuildByCardData(OwnedCardInfo ownedCard, CardData cardData)
        {
            // The enabled state is set before the rarity lookup, so a card with missing rarity
            // data still gets its state updated but keeps the previous cost text.
            if (ownedCard.CanEvolveOrDoLimitBreak)
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }

            cardData.RarityData.Match(
                some: rarityData => BuildByRarityData(ownedCard, rarityData),
                none: () =>
                {
                    Debug.LogError("cannot load rarity data: " + cardData.rarityId);
                }
                );
        }

        protected void BuildByRarityData(OwnedCardInfo ownedCard, RarityData rarityData)
        {
            var variables = EvolutionUIRoot.Instance.Variables;
            var currentActionType = variables.EvolutionType.Value;
            // Unavailable shows a placeholder and Evolution shows evolutionGold. Every other type
            // falls to the default and shows limitBreakCost, formatted by ToSeparatedNumber.
            switch (currentActionType)
            {
                case EvolutionActionType.Unavailable:
                    costGold.text = "？";
                    break;
                case EvolutionActionType.Evolution:
                    costGold.text = rarityData.evolutionGold.ToSeparatedNumber();
                    break;
                default:
                    costGold.text = rarityData.limitBreakCost.ToSeparatedNumber();
                    break;
            }
        }
    }
}
