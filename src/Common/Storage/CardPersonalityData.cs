/*
 * Link record from a card id to a personality id.
 */
namespace Belretec.Common.Storage
{
    public class CardPersonalityData : BaseStorageData
    {
        public long cardId;
        public long personalityId;
    }
}
