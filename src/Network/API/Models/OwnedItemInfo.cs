/*
 * Wraps an owned item type and count from the server and reads its display fields from the item
 * master data in ItemStorage. It also presents the item to treasure icon code through the
 * implemented interfaces.
 */
using System;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Treasure;
using Elrezo;
using UnityEngine;


namespace Belretec.Network.API.Models
{
    [InfoType("OwnedItemInfo")]
    public class OwnedItemInfo : InfoBase, ITreasureIconOwner, IQuantifiableTreasureIconOwner
    {
        public int itemType;

        public int quantity;

        #region Unchecked Constructor

        // ReSharper disable once UnusedMember.Global
        public OwnedItemInfo()
        {
        }

        public OwnedItemInfo(int itemType, int quantity)
        {
            this.itemType = itemType;
            this.quantity = quantity;
        }

        #endregion

        public override string ToString()
        {
            return $"OwnedItemInfo ( itemType: {itemType}, quantity: {quantity})";
        }

        #region Database Datas

        /// <summary>
        /// Looked up on every access; nothing is cached.
        /// </summary>
        Option<ItemData> ItemData
        {
            get { return ItemStorage.Instance.GetDataByItemType(itemType); }
        }

        /// <summary>
        /// Shared lookup for the display fields: an unknown item type logs an error and returns the
        /// caller's fallback value instead of throwing.
        /// </summary>
        T GetField<T>(Func<ItemData, T> getter, T failure)
        {
            var data = ItemData;
            if (data.IsEmpty)
            {
                Debug.LogError("unexpected item type " + itemType);
                return failure;
            }

            return getter.Invoke(data.Get());
        }

        public string Name
        {
            // Unknown types fall back to a generated label that includes the numeric item type.
            get { return GetField(info => info.name, "アイテム" + itemType); }
        }

        public string File
        {
            get { return GetField(info => info.file, string.Empty); }
        }

        public string Explanation
        {
            get { return GetField(info => info.explanation, string.Empty); }
        }

        public int Rarity
        {
            // Rarity and MaxStock both fall back to 1 when the item type is unknown.
            get { return GetField(info => info.rarity, 1); }
        }

        public int MaxStock
        {
            get { return GetField(info => info.maxStock, 1); }
        }

        #endregion

        #region implement interface

        /// <summary>
        /// 宝箱タ種類(種族別)
        /// </summary>
        public int TreasureType
        {
            get { return (int) TreasureEnum.Item; }
        }

        public int TreasureItemType
        {
            get { return itemType; }
        }

        /// <summary>
        /// An item carries no card or tile, so both of these ids report -1.
        /// </summary>
        public long TreasureCardId
        {
            get { return -1; }
        }

        public long TreasureTileId
        {
            get { return -1; }
        }

        #endregion

        /// <summary>
        /// Always has a value here, taken directly from quantity.
        /// </summary>
        public int? Quantity
        {
            get { return quantity; }
        }
    }
}
