/*
 * Base record adding a sortingOrder value that BaseStorageWithSortingOrder sorts by.
 */
namespace Belretec.Common.Storage
{
    public class BaseStorageDataWithSortingOrder : BaseStorageData
    {
        public long sortingOrder;
    }
}
