using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Storage.Local;

namespace Belretec.Common.UI.SortAndFilter
{
    /// <summary>
    /// The sort keys of one screen. The keys in use are kept in priority order, the top key sorts
    /// first and each next key breaks the ties of the one above. The keys in use and their
    /// directions are saved in local storage per screen.
    /// </summary>
    public abstract class PreservedSortKeys<T, TSortKey> : ISortKeys, IComparer<T> where TSortKey : SortKey<T>
    {
        protected readonly UIUsingSortAndFilter uiId;

        private readonly List<TSortKey> defaultSortKeys = new List<TSortKey>();
        private readonly List<TSortKey> currentSortKeys = new List<TSortKey>();
        private List<KeyValuePair<TSortKey, bool>> savedStatus;

        /// <summary>
        /// The keys are registered after uiId is set, so a subclass may read it there. Without
        /// saved keys for this screen its first settings apply.
        /// </summary>
        protected PreservedSortKeys(UIUsingSortAndFilter uiId)
        {
            this.uiId = uiId;
            CreateDefaultSortKeyList();
            var savedSortKeys = BaseLocalStorage<SortKeyStorage, SortKeyData>.Instance.GetOrderedSortKeys((int)uiId).ToList();
            if (savedSortKeys.IsNullOrEmpty())
            {
                SetFirstSettings(uiId);
                return;
            }
            // Saved ids with no registered key are skipped.
            savedSortKeys.ForEach(saved => AddCurrentSortKey((SortKeyEnum)saved.sortKeyId, saved.reverseOrder));
        }

        protected abstract void CreateDefaultSortKeyList();

        protected abstract void SetFirstSettings(UIUsingSortAndFilter uiId);

        protected void AddDefaultSortKey(TSortKey sortKey)
        {
            defaultSortKeys.Add(sortKey);
        }

        /// <summary>
        /// Adds the key below the keys already in use.
        /// </summary>
        protected void AddCurrentSortKey(SortKeyEnum id, bool reverseOrder)
        {
            var sortKey = GetDefaultSortKey(id);
            if (sortKey == null)
            {
                Debug.LogError("cannot find sort key: " + id);
                return;
            }
            currentSortKeys.Remove(sortKey);
            sortKey.ReverseOrder = reverseOrder;
            currentSortKeys.Add(sortKey);
        }

        private TSortKey GetDefaultSortKey(SortKeyEnum id)
        {
            return defaultSortKeys.FirstOrDefault(sortKey => sortKey.Id == id);
        }

        public void MoveToTop(SortKeyEnum id, bool? order = null)
        {
            var sortKey = GetDefaultSortKey(id);
            if (sortKey == null)
            {
                Debug.LogError("cannot find sort key: " + id);
                return;
            }
            currentSortKeys.Remove(sortKey);
            currentSortKeys.Insert(0, sortKey);
            if (order.HasValue)
            {
                sortKey.ReverseOrder = order.Value;
            }
        }

        public void ChangeReverseOrder()
        {
            if (currentSortKeys.Count == 0)
            {
                return;
            }
            currentSortKeys[0].ReverseOrder = !currentSortKeys[0].ReverseOrder;
        }

        public IEnumerable<ISortKey> EnumerateSortKeysToDisplay()
        {
            return defaultSortKeys.Cast<ISortKey>();
        }

        /// <summary>
        /// Null while no key is in use.
        /// </summary>
        public ISortKey TopSortKey
        {
            get { return currentSortKeys.FirstOrDefault(); }
        }

        public int Compare(T t1, T t2)
        {
            foreach (var sortKey in currentSortKeys)
            {
                var result = sortKey.Compare(t1, t2);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        public void SaveCurrentStatusToRestore()
        {
            savedStatus = currentSortKeys.Select(sortKey => new KeyValuePair<TSortKey, bool>(sortKey, sortKey.ReverseOrder)).ToList();
        }

        public void RestoreStatus()
        {
            if (savedStatus == null)
            {
                Debug.LogError("cannot find saved status list");
                return;
            }
            currentSortKeys.Clear();
            savedStatus.ForEach(status =>
            {
                status.Key.ReverseOrder = status.Value;
                currentSortKeys.Add(status.Key);
            });
            savedStatus = null;
        }

        /// <summary>
        /// Writes the keys in use with their priority, the top key first.
        /// </summary>
        public void ConfirmChanges()
        {
            var dataList = currentSortKeys.Select((sortKey, index) =>
            {
                var data = new SortKeyData();
                data.uiId = (int)uiId;
                data.sortKeyId = (int)sortKey.Id;
                data.priority = index;
                data.reverseOrder = sortKey.ReverseOrder;
                return data;
            }).ToList();
            BaseLocalStorage<SortKeyStorage, SortKeyData>.Instance.SaveSortKeySettings((int)uiId, dataList);
        }
    }
}
