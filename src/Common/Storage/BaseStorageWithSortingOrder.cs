/*
 * Variant of BaseStorage whose full loads sort rows by ascending sortingOrder instead of id;
 * loading and lookups are unchanged.
 */
using System.Collections.Generic;

namespace Belretec.Common.Storage
{
    public class BaseStorageWithSortingOrder<TStorage, TData> : BaseStorage<TStorage, TData>
        where TStorage : BaseStorageWithSortingOrder<TStorage, TData>
        where TData : BaseStorageDataWithSortingOrder, new()
    {
        protected override void Sort(List<TData> list)
        {
            list.Sort(new ComparerBySortingOrder());
        }

        class ComparerBySortingOrder : IComparer<TData>
        {
            public int Compare(TData model1, TData model2)
            {
                // Sorting orders 3 and 7 give -4, so 3 comes first.
                return (int)(model1.sortingOrder - model2.sortingOrder);
            }
        }
    }
}
