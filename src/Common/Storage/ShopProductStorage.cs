/*
 * Storage for shop products, kept with a sorting order through its base types; each row carries
 * sale, price, display and icon settings.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class ShopProductStorage : BaseStorageWithSortingOrder<ShopProductStorage, ShopProductData>
    {
        
    }

    public class ShopProductData : BaseStorageDataWithSortingOrder
    {
        public int saleType;
        public int treasureType;
        public int quantity;
        public int priceTreasureType;
        public int priceQuantity;
        public int shopProductApiType;
        public bool enabled;
        public string name;
        public string explanation;
        public int showcaseId;
        public string file;
        public bool isShowInShopScene;
        public bool isRecommended;
        private static string iconImageDir = "Shop/{0}/{0}";
        /// <summary>
        /// Both {0} slots take the file name, so file "pack1" gives "Shop/pack1/pack1".
        /// </summary>
        public string IconImagePath
        {
            get
            {
                return iconImageDir.Fmt(file);
            }
        }

        
    }
}
