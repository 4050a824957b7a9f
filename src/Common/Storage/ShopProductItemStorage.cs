/*
 * Storage for rows linking a shop product to an item type.
 */
namespace Belretec.Common.Storage
{
    public class ShopProductItemStorage :BaseStorage<ShopProductItemStorage, ShopProductItemData>
    {
        
    }

    public class ShopProductItemData : BaseStorageData
    {
        public long shopProductId;
        public int itemType;
        private ItemData itemData;

        /// <summary>
        /// Caches the first item found for itemType. When none exists it returns null and repeats
        /// the lookup on each read.
        /// </summary>
        public ItemData ItemData
        {
            get
            {
                if (itemData == null)
                {
                    ItemStorage.Instance.GetDataByItemType(itemType).Foreach(item =>
                    {
                        itemData = item;
                    });
                }
                return itemData;
            }
        }
    }
}
