/*
 * Keeps ClientItem entries in the island repository base, keyed by item type: Add builds a new
 * item from a bare type, and Overwrite replaces the entry using an OwnedItemInfo.
 */
using Belretec.Common;
using Belretec.Network.API.Models;

namespace Belretec.Island {
    public class ClientItemRepository : IslandBaseRepository<ClientItemRepository, ClientItem> {
        public ClientItemRepository() {
        }

        public ClientItem Add(int itemType) {
            ClientItem item = new ClientItem(itemType);
            this.Set(itemType, item);
            return item;
        }

        public void Overwrite(OwnedItemInfo info) {
            this.Remove(info.itemType);
            this.Set(info.itemType, new ClientItem(info));
        }
    }
}
