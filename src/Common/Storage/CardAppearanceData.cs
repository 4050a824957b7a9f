/*
 * Link record tying a card id to an appearance id.
 */
namespace Belretec.Common.Storage
{
    public class CardAppearanceData : BaseStorageData
    {
        public long cardId;
        public long appearanceId;
    }
}
