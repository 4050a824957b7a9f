/*
 * Queries appearance links for several card ids at once; results are read fresh and are not
 * cached.
 */
using System.Collections.Generic;

namespace Belretec.Common.Storage
{
    public class CardAppearanceStorage : BaseStorage<CardAppearanceStorage, CardAppearanceData>
    {
        public List<CardAppearanceData> GetDataByCardIds(List<long> cardIds)
        {
            return this.GetDataByOtherTableIds(cardIds, "cardId");
        }
    }
}
