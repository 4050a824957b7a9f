/*
 * Finds a card's first evolution row after a full, unsorted load, as an option.
 */
namespace Belretec.Common.Storage
{
    public class CardEvolutionStorage : BaseStorage<CardEvolutionStorage, CardEvolutionData>
    {
        public Elrezo.Option<CardEvolutionData> GetDataByCardId(long cardId)
        {
            LoadAll();
            return this.dataList.FirstOpt(data => data.cardId == cardId);
        }
    }
}
