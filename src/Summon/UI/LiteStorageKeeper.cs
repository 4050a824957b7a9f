/*
 * Lazily grows a list through a factory delegate, so callers can fetch an item by any index
 * without sizing the list first.
 */
using System.Collections.Generic;

namespace Belretec.Summon.UI
{
    /// 軽量のオブジェクトストレージ。
    public class LiteStorageKeeper<T>
    {
        public delegate T CreateStorageItem();

        protected CreateStorageItem createStorageItem;
        public List<T> storage = new List<T>();

        public LiteStorageKeeper(CreateStorageItem factoryMethod)
        {
            createStorageItem = factoryMethod;
        }

        public int Count { get { return storage.Count; } }

        /// <summary>
        /// For index 2 with Count 0, the factory runs three times and item 2 is returned. A
        /// negative index skips the loop and throws from the list indexer.
        /// </summary>
        public T GetItemByIndex(int index)
        {
            // サイズを超えていた場合はストレージを伸ばす
            while (Count <= index)
            {
                storage.Add(createStorageItem());
            }
            return storage[index];
        }
    }
}
