/*
 * Record giving a card id its integer card type.
 */
namespace Belretec.Common.Storage
{
    public class CardAttributeData : BaseStorageData
    {
        public long cardId;
        public int cardType;
    }
}
