/*
 * Storage and row type for shop showcases, each with a title and file name.
 */
namespace Belretec.Common.Storage
{
    public class ShopShowcaseStorage : BaseStorage<ShopShowcaseStorage, ShopShowcaseData>
    {
        
    }

    public class ShopShowcaseData : BaseStorageData
    {
        public string title;
        public string file;
    }
}
