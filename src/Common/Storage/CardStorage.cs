/*
 * Queries card rows by card line, meaning the cards that share heroId and cardVersionId, and skips
 * cards whose beginDate has not yet passed. CardData relies on it for its rarity and evolution
 * helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Battle;
using Belretec.Card;
using Elrezo;
using Elrezo.Sqlite;
using UnityEngine;

namespace Belretec.Common.Storage {

public class CardStorage : BaseStorageWithSortingOrder<CardStorage, CardData> {

    // このカードと同じヒロイン・バージョンが一致して、かつ指定したレアリティのカードがあれば
    // そのidを返す
    public long GetAnotherRarityCardId(CardData cardData, long rarityId) {
        LoadAll();
        // This is a linear scan in GetAll order: the first match wins, and -1 means no card
        // matched.
        foreach (var card in GetAll()) {
            if (cardData.heroId == card.heroId  && cardData.cardVersionId == card.cardVersionId
                 && rarityId == card.rarityId && card.Enabled) {
                return card.id;
            }
        }
        return -1;
    }

    // Optionが欲しい時向け
    public Option<CardData> GetAnotherRarityCardOpt(CardData cardData, long rarityId) {
        var anotherRarityCardId = GetAnotherRarityCardId(cardData, rarityId);
        if (anotherRarityCardId != -1L) {
            // Enabled is checked again on the row fetched by id.
            return GetDataById(anotherRarityCardId).Where(card => card.Enabled);
        } else {
            return new None<CardData>();
        }
    }

    public IEnumerable<CardData> GetAllEnabledList() {
        GetAll();
        // Returns only the cards that are both Enabled and have isCaptain set.
        return dataList.Where(data => data.Enabled && data.isCaptain);
    }

    public IEnumerable<long> GetAllEnabledIdList() {
        return GetAllEnabledList().Select(data => data.id);
    }

    // 進化カードを含めて、cardData の進化系統内で最大のレアリティを持つカードを返す
    public Option<CardData> GetMaxRarityCard(CardData cardData) {
        GetAll();
        return dataList
            .Where(arg => cardData.heroId == arg.heroId && cardData.cardVersionId == arg.cardVersionId && arg.Enabled)
            .OrderByDescending(arg => arg.RarityData.Map(rarity => rarity.rank).GetOrElse(0L))
            .FirstOpt();
    }
}
}
