/*
 * Link record from a card id to its evolved card id.
 */
namespace Belretec.Common.Storage
{
    public class CardEvolutionData : BaseStorageData
    {
        public long cardId;
        public long evolvedCardId;
    }
}
