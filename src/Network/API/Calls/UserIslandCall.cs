/*
 * Builds the island tile API requests on a BelretecClient without sending them. The caller's tile
 * list and another user's tile list are GETs, the latter with the user id in the path, and each
 * has a make...RequestInfo companion. Moving, harvesting, upgrading and selling tiles are POSTs
 * that put the tile data and a caller-supplied clientDate in the body. Locking is a POST that
 * takes lock and unlock id lists and no date.
 */
using System.Collections.Generic;
using Elrezo.Json;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Network.API.Calls
{
    public class UserIslandCall
    {
        /// <summary>
        /// Assigned in the constructor only; every request method goes through it.
        /// </summary>
        private BelretecClient client;

        public UserIslandCall(BelretecClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// タイル一覧
        /// </summary>
        /// <returns></returns>
        public APIRequest<OwnedTilesResponseInfo> OwnedTiles()
        {
            return client.Get<OwnedTilesResponseInfo>("/api/user_island/owned_tiles");
        }

        public OwnedTilesRequestInfo makeOwnedTilesRequestInfo()
        {
            return new OwnedTilesRequestInfo();
        }
        /// <summary>
        /// 指定した所持タイルの指定した位置へ移動する
        /// </summary>
        /// <param name="positionInfos">positionInfos</param>
        /// <param name="clientDate">現在時間</param>
        /// <returns></returns>
        public APIRequest<MoveOwnedTilesResponseInfo> MoveOwnedTiles(List<OwnedTilePositionInfo> positionInfos, System.DateTime clientDate)
        {
            // clientDate comes from the caller rather than being read here, so the time sent is
            // whatever the caller passes, in whatever form the client's serializer gives a
            // DateTime.
            var body = new Dictionary<string, object>
            {
                {"positionInfos", positionInfos},
                {"clientDate", clientDate},
            };
            return client.Post<MoveOwnedTilesResponseInfo>("/api/user_island/move_owned_tiles", body);
        }
        /// <summary>
        /// 指定した所持タイルを収穫する
        /// </summary>
        /// <param name="pickOwnedTileIds">収穫する所持タイルのId</param>
        /// <param name="clientDate">現在時間</param>
        /// <returns></returns>
        public APIRequest<PickFromOwnedTilesResponseInfo> PickFromOwnedTiles(List<long> pickOwnedTileIds, System.DateTime clientDate)
        {
            // Several tiles can be harvested in one request; the id list and the date are sent
            // side by side.
            var body = new Dictionary<string, object>
            {
                {"pickOwnedTileIds", pickOwnedTileIds},
                {"clientDate", clientDate},
            };
            return client.Post<PickFromOwnedTilesResponseInfo>("/api/user_island/pick_from_owned_tiles", body);
        }
        /// <summary>
        /// タイルの強化
        /// </summary>
        /// <param name="baseOwnedTileId">強化を受けるタイルのId</param>
        /// <param name="consumeOwnedTileIds">強化に利用するタイルのId</param>
        /// <param name="clientDate">現在時間</param>
        /// <returns></returns>
        public APIRequest<UpgradeOwnedTileResponseInfo> UpgradeOwnedTile(long baseOwnedTileId, List<long> consumeOwnedTileIds, System.DateTime clientDate)
        {
            // Mirrors card composition: one base tile id plus a list of tiles consumed into it,
            // with the date added.
            var body = new Dictionary<string, object>
            {
                {"baseOwnedTileId", baseOwnedTileId},
                {"consumeOwnedTileIds", consumeOwnedTileIds},
                {"clientDate", clientDate},
            };
            return client.Post<UpgradeOwnedTileResponseInfo>("/api/user_island/upgrade_owned_tile", body);
        }
        /// <summary>
        /// タイルの売却
        /// </summary>
        /// <param name="ownedTileIds">売却するタイルのOwnedタイルId</param>
        /// <param name="clientDate">現在時間</param>
        /// <returns></returns>
        public APIRequest<TileSellResponseInfo> TileSell(List<long> ownedTileIds, System.DateTime clientDate)
        {
            var body = new Dictionary<string, object>
            {
                {"ownedTileIds", ownedTileIds},
                {"clientDate", clientDate},
            };
            // Sells any number of tiles in one request, keyed by their owned tile ids and sent
            // with the date.
            return client.Post<TileSellResponseInfo>("/api/user_island/tile_sell", body);
        }
        /// <summary>
        /// 他ユーザーのタイル
        /// </summary>
        /// <param name="userId">ユーザーId</param>
        /// <returns></returns>
        public APIRequest<OtherUsersOwnedTilesResponseInfo> OtherUsersOwnedTiles(long userId)
        {
            // The user id goes into the path, so OtherUsersOwnedTiles(12) requests
            // /api/user_island/other_users_owned_tiles/12 with no body.
            return client.Get<OtherUsersOwnedTilesResponseInfo>("/api/user_island/other_users_owned_tiles/" + userId);
        }

        public OtherUsersOwnedTilesRequestInfo makeOtherUsersOwnedTilesRequestInfo(long userId)
        {
            return new OtherUsersOwnedTilesRequestInfo(userId);
        }
        /// <summary>
        /// タイルをロック/ロック解除
        /// </summary>
        /// <param name="lockOwnedTileIds">ロックするタイルのOwnedタイルId</param>
        /// <param name="unlockOwnedTileIds">ロック解除するタイルのOwnedタイルId</param>
        /// <returns></returns>
        public APIRequest<TileLockResponseInfo> TileLock(List<long> lockOwnedTileIds, List<long> unlockOwnedTileIds)
        {
            // The only write here without clientDate; both id lists are always present as keys.
            var body = new Dictionary<string, object>
            {
                {"lockOwnedTileIds", lockOwnedTileIds},
                {"unlockOwnedTileIds", unlockOwnedTileIds},
            };
            return client.Post<TileLockResponseInfo>("/api/user_island/tile_lock", body);
        }
    }
}
