/*
 * Finds a card's first attribute row after a full, unsorted load, as an option.
 */
namespace Belretec.Common.Storage
{
    public class CardAttributeStorage : BaseStorage<CardAttributeStorage, CardAttributeData>
    {
        public Elrezo.Option<CardAttributeData> GetDataByCardId(long cardId)
        {
            LoadAll();
            return this.dataList.FirstOpt(data => data.cardId == cardId);
        }
    }
}
