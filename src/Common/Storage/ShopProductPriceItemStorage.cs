/*
 * Storage and row type linking a shop product to the item type used in its price.
 */
namespace Belretec.Common.Storage
{
    public class ShopProductPriceItemStorage : BaseStorage<ShopProductPriceItemStorage, ShopProductPriceItemData>
    {
        
    }

    public class ShopProductPriceItemData : BaseStorageData
    {
        public long shopProductId;
        public int itemType;
    }
}
