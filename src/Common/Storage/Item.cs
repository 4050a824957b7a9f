/*
 * Describes item rows and links each one to the player's owned-item cache by itemType. The storage
 * keeps a second index from itemType to row, filled through the AddDataToDictionary override and
 * emptied in Clear, and lookups by itemType run LoadAll before reading that index.
 */
using System;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class ItemData : BaseStorageData
    {
        public int category; // ItemCategoryEnum
        public int itemType;
        // サーバの itemType の種類
        public int maxStock;
        public int rarity;
        public string name;
        public string file;
        public string explanation;
        public bool isUseInUseItemScene;

        /// <summary>
        /// Looks up the owned entry by itemType, not by row id, on each access.
        /// </summary>
        public Elrezo.Option<OwnedItemInfo> OwnedItem
        {
            get { return OwnedItemsCache.Instance.GetById(itemType); }
        }

        /// <summary>
        /// Returns 0 when the item is not in the owned cache; otherwise it returns the cached
        /// quantity.
        /// </summary>
        public int OwnedQuantity
        {
            get
            {
                var ownedItem = OwnedItem;
                if (ownedItem.IsEmpty) return 0;
                return ownedItem.Get().quantity;
            }
        }

        private static string iconImageDir = "Item/{0}/{0}";

        /// <summary>
        /// The format inserts file twice, so file "abc" gives "Item/abc/abc".
        /// </summary>
        public string IconImagePath
        {
            get { return iconImageDir.Fmt(file); }
        }
    }

    public class ItemStorage : BaseStorage<ItemStorage, ItemData>
    {
        /// <summary>
        /// Secondary index by itemType, kept in step with the base index by the two overrides
        /// below.
        /// </summary>
        System.Collections.Generic.Dictionary<int, ItemData> itemTypeKeyDictionary =
            new System.Collections.Generic.Dictionary<int, ItemData>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException when two rows share an itemType, so itemType
        /// must be unique across the table.
        /// </summary>
        protected override void AddDataToDictionary(ItemData data)
        {
            base.AddDataToDictionary(data);

            itemTypeKeyDictionary.Add(data.itemType, data);
        }

        /// <summary>
        /// Clears the base storage and the itemType index together, so the index keeps no rows the
        /// base has dropped.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            itemTypeKeyDictionary.Clear();
        }

        /// <summary>
        /// itemTypeからItemDataを検索し、結果をOptionで返す
        /// </summary>
        public Elrezo.Option<ItemData> GetDataByItemType(int itemType)
        {
            // LoadAll runs before the index is read; an itemType with no row returns None.
            LoadAll();
            if (itemTypeKeyDictionary.ContainsKey(itemType))
                return new Elrezo.Some<ItemData>(itemTypeKeyDictionary[itemType]);
            return new Elrezo.None<ItemData>();
        }
    }
}
