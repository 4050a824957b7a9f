/*
 * Holds the single user status carried by this response, and when UpdateCache is called it pushes
 * that status's treasure data into the user-treasure cache.
 */
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses {
    [InfoType("TileSellResponseInfo")]
    public class TileSellResponseInfo : ResponseInfoBase, IUserTreasureUpdatable {
        public UserStatusInfo userStatus;

        public TileSellResponseInfo() {
        }

        public TileSellResponseInfo(UserStatusInfo userStatus) {
            this.userStatus = userStatus;
        }

        public override string ToString() {
            return string.Concat("TileSellResponseInfo ( ", "userStatus: ", userStatus, ")");
        }

        /// <summary>
        /// userStatus must be set first, because a null userStatus throws NullReferenceException
        /// before the cache is touched.
        /// </summary>
        public void UpdateCache() {
            this.UpdateUserTreasureCache(userStatus.userTreasureInfo);
        }
    }

}
