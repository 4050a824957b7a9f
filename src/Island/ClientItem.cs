/*
 * Holds an owned item type and its quantity, built either from a server item record or as an empty
 * item, and looks up the item's static data by type.
 */
using UnityEngine;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;

namespace Belretec.Island
{
    public class ClientItem
    {
        public int ItemType { get; protected set; }
        public int Quantity { get; protected set; }

        public ClientItem(OwnedItemInfo info)
        {
            ItemType = info.itemType;
            Quantity = info.quantity;
        }
        public ClientItem(int itemType)
        {
            ItemType = itemType;
            Quantity = 0;
        }

        public Elrezo.Option<ItemData> ItemData
        {
            get { return ItemStorage.Instance.GetDataByItemType(ItemType); }
        }

        public void Add(int quantity)
        {
            Quantity += quantity;
        }
        /// <summary>
        /// Subtracts by adding the negated amount, so Add and Sub share one update path.
        /// </summary>
        public void Sub(int quantity)
        {
            Add(-quantity);
        }
    }
}
