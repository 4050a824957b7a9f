/*
 * Storage for rows linking a shop product to a card.
 */
namespace Belretec.Common.Storage
{
    public class ShopProductCardStorage : BaseStorage<ShopProductCardStorage, ShopProductCardData>
    {
        
    }

    public class ShopProductCardData : BaseStorageData
    {
        public long shopProductId;
        public long cardId;
        public int exp;
        public int rarityPoint;
        private CardData cardData;

        /// <summary>
        /// Resolves the card and caches it on first read. If CardStorage has no such card, the
        /// field stays null and the lookup repeats on every later read.
        /// </summary>
        public CardData CardData
        {
            get
            {
                if (cardData == null)
                {
                    CardStorage.Instance.GetDataById(cardId).Foreach(card =>
                    {
                        cardData = card;
                    });
                }
                return cardData;
            }
        }
    }
}
