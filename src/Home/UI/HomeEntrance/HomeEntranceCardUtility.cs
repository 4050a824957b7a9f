/*
 * Chooses which owned card the home screen shows and looks up scenario ids for a card. Flaunt
 * cards take priority and one is picked uniformly at random. With no flaunt cards, an owned card
 * is drawn using its rarity point as its weight, and with no owned cards the result is empty. Both
 * lists come from caches, and a cache that cannot be read is logged and treated as an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;

namespace Belretec.Home.UI.HomeEntrance
{
  public static class HomeEntranceCardUtility
  {
    public static Option<long> GetDisplayingOwnedCardId()
    {
      var flauntOwnedCards = GetFlauntCards();
      if (flauntOwnedCards.IsNullOrEmpty() is false)
      {
        // With int bounds the upper bound is excluded, so indices run from 0 to Count-1; with
        // three flaunt cards each has a one-in-three chance.
        return Option<long>.Some(flauntOwnedCards[Random.Range(0, flauntOwnedCards.Count)]);
      }

      var ownedCards = GetOwnedCards();
      if (ownedCards.Empty())
      {
        return Option<long>.None();
      }
      
      // Maps each card to its rarity point as its weight, so a card with a higher rarity point
      // gets a larger weight in the draw.
      var weightedCards = ownedCards.ToDictionary(ownedCard => ownedCard, ownedCard => ownedCard.rarityPoint);
      var drawnCard = WeightedRandomDrawer<OwnedCardInfo>.Draw(weightedCards);

      return Option<long>.Some(drawnCard.id);
    }

    private static List<long> GetFlauntCards()
    {
      var flauntCardInfosOption = BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.SafeGetAll();
      if(flauntCardInfosOption.IsEmpty)
      {
        Debug.LogWarning("cannot load flaunt cards cache. but not error if in tutorial");
        return new List<long>();
      }

      return flauntCardInfosOption.Get()
        .Select(info => info.ownedCardId)
        .ToList();
    }

    private static List<OwnedCardInfo> GetOwnedCards()
    {
      var ownedCardsOption = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.SafeGetAll();
      if (ownedCardsOption.IsEmpty)
      {
        Debug.LogError("cannot load owned cards cache");
        return new List<OwnedCardInfo>();
      }
      return ownedCardsOption.Get(); 
    }

    public static Option<long> GetScenarioId(Option<long> cardIdOption, ScenarioType scenarioType)
    {
      // An empty card id gives no scenario without querying the storage.
      if (cardIdOption.IsEmpty) return Option<long>.None();
      var cardId = cardIdOption.Get();
      // Maps the scenario found for this card and type to its id; when there is no match the
      // option is empty.
      return BaseStorage<ScenarioStorage, ScenarioData>.Instance.GetScenarioDataByCardIdAndScenarioType(cardId, scenarioType)
        .Map(scenario => scenario.id);
    }
  }
}
