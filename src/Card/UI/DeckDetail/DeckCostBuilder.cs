/*
 * Totals the cost of the cards in a deck and writes the sum to a text field.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.DeckDetail
{
    public class DeckCostBuilder : BuilderBase<List<long>>
    {
        [SerializeField]
        Text costText;

        public override void Build(List<long> ownedCardIdList)
        {
            long totalCost = 0;

            for (int i = 0; i < ownedCardIdList.Count; i++)
            {
                // Ids that are not valid, such as empty slots, are skipped and add nothing.
                if (OwnedCardInfo.IsValidId(ownedCardIdList[i]) == true)
                {
                    var oc = OwnedCardsCache.Instance.SafeGetById(ownedCardIdList[i]);
                    // A card missing from the cache is logged and adds nothing to the total.
                    if (oc.IsEmpty)
                    {
                        Debug.LogError(CardErrorMessage.CannotFindOwnedCardInfo(ownedCardIdList[i]));
                    }
                    else
                    {
                        // A card without card data counts as 0; for example, valid ids with costs
                        // 3 and 5 plus one empty slot give "8".
                        totalCost += oc.Get().CardData.Map(c => c.cost).GetOrElse(0);
                    }
                }
            }

            costText.text = totalCost.ToString();
        }
    }
}
