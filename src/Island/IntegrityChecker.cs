/*
 * Compares the client-side tile, item and treasure state against the server data held in the
 * caches, and grades each comparison as NoCollision, LightCollision or FatalCollision. Client
 * tiles are looked up in OwnedTilesCache by owned tile id, and client items in OwnedItemsCache by
 * item type. Mismatches that can be repaired are copied from the server data into the client
 * repository before returning LightCollision. Structural mismatches on tiles, or a missing user
 * status cache, return FatalCollision at once, without repairing anything.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Island
{
    public class IntegrityChecker
    {
        /// <summary>
        /// Passes false to IslandError's FatalDataError; this class never calls it itself.
        /// </summary>
        public static void Reset()
        {
            IslandError.Instance.FatalDataError(false);
        }
        
        public static IntegrityCheckResult CheckOwnedTiles()
        {
            //反映情報の整合性チェック用
            bool hasCorrection = false;
            // Repairs are collected here and applied only after the scan. That way, a fatal result
            // found on a later tile leaves the repository untouched.
            List<ServerTile> corrections = new List<ServerTile>();

            foreach (var clientTile in ClientTileRepository.Instance.GetAll().Values)
            {
                long ownedTileId = clientTile.OwnedTileId;

                var cacheQuery = OwnedTilesCache.Instance.SafeGetById(ownedTileId);
                if (cacheQuery.IsEmpty)
                {
                    Debug.LogError("client tile does not exist in owned tiles cache: " + ownedTileId);
                    // A client tile with no server counterpart cannot be repaired, so the whole
                    // check stops here.
                    return IntegrityCheckResult.FatalCollision;
                }

                ServerTile tileInfo = cacheQuery.Get();

                if (CheckOwnedTileStorehouse(clientTile, tileInfo))
                {
                    Debug.LogError("client tile exists in storehouse: " + tileInfo.ownedTileId);
                    return IntegrityCheckResult.FatalCollision;
                }

                // Coordinates are compared only for visible tiles; the storehouse check above has
                // already made sure IsPlacing matches IsVisible.
                if (tileInfo.IsVisible && CheckOwnedTileCoordinates(clientTile, tileInfo))
                {
                    Debug.LogError("display tile coordinates differ from owned tile coordinates: " + tileInfo.ownedTileId + "   client: " + clientTile.PlacingCoordinates + "   server: " + tileInfo.Coordinates.Value);
                    return IntegrityCheckResult.FatalCollision;
                }

                // Treasure fields are the only tile differences treated as repairable; the whole
                // server tile replaces the client tile.
                if (CheckOwnedTileTreasure(clientTile, tileInfo))
                {
                    corrections.Add(tileInfo);
                    hasCorrection = true;
                }
            }

            foreach (ServerTile tileInfo in corrections)
            {
                // Runs only when no tile was fatal, since every fatal case returns before this
                // loop.
                ClientTileRepository.Instance.Overwrite(tileInfo);
            }
            
            Debug.Log("check integrity - owned tiles");

            return hasCorrection ? IntegrityCheckResult.LightCollision : IntegrityCheckResult.NoCollision;
        }

        static bool CheckOwnedTileStorehouse(ClientTile clientTile, ServerTile serverTile)
        {
            // True means a mismatch: the client is placing a tile the server keeps hidden, or the
            // reverse.
            return clientTile.IsPlacing != serverTile.IsVisible;
        }
        
        static bool CheckOwnedTileCoordinates(ClientTile clientTile, ServerTile serverTile)
        {
            HexagonalCoordinates clientTileCoordinates = clientTile.PlacingCoordinates;
            return !clientTileCoordinates.Equals(serverTile.Coordinates.Value);
        }

        /// <summary>
        /// Both fields are checked without stopping early, so each mismatch gets its own log line.
        /// Example: lastPick differs and carryOver matches, so one warning is logged and the result
        /// is true.
        /// </summary>
        static bool CheckOwnedTileTreasure(ClientTile clientTile, OwnedTileInfo ownedTile)
        {
            bool hasCollision = false;

            if (clientTile.LastPick != ownedTile.lastPick)
            {
                LogCollidion("last picks collide", ownedTile.ownedTileId, clientTile.LastPick, ownedTile.lastPick);
                hasCollision = true;
            }
            
            if (clientTile.CarryOver != ownedTile.carryOver)
            {
                LogCollidion("carry overs collide", ownedTile.ownedTileId, clientTile.CarryOver, ownedTile.carryOver);
                hasCollision = true;
            }

            return hasCollision;
        }

        public static IntegrityCheckResult CheckOwnedItems()
        {
            //反映情報の整合性チェック用
            bool hasCorrection = false;
            List<OwnedItemInfo> corrections = new List<OwnedItemInfo>();

            // First pass, from the client side: each item is checked against the server cache.
            foreach (ClientItem clientItem in ClientItemRepository.Instance.EnumerateObjects())
            {
                long itemType = clientItem.ItemType;

                var cacheQuery = OwnedItemsCache.Instance.SafeGetById(itemType);
                if (cacheQuery.IsEmpty)
                {
                    Debug.LogWarning("client item does not exist in owned items cache: " + itemType);
                    // A client item the server no longer lists is dropped. This alone does not set
                    // hasCorrection, so it can still end in NoCollision.
                    ClientItemRepository.Instance.Remove(itemType);
                    continue;
                }

                OwnedItemInfo itemInfo = cacheQuery.Get();

                // Example: client quantity 3 and server quantity 5 is logged, the server info is
                // queued for overwrite, and the result becomes LightCollision.
                if (CheckOwnedItemQuantity(clientItem, itemInfo))
                {
                    corrections.Add(itemInfo);
                    hasCorrection = true;
                }
            }
            
            corrections.ForEach(ClientItemRepository.Instance.Overwrite);

            // Second pass, from the server side: items the client repository lacks are added from
            // the cache and counted as a correction.
            foreach (OwnedItemInfo itemInfo in OwnedItemsCache.Instance.GetAllInfos())
            {
                var repoQuery = ClientItemRepository.Instance.Get(itemInfo.itemType);
                if (repoQuery.IsEmpty)
                {
                    Debug.LogWarning("client item does not have owned items cache: " + itemInfo.itemType);
                    hasCorrection = true;
                    ClientItemRepository.Instance.Overwrite(itemInfo);
                }
            }

            Debug.Log("check integrity - owned items");

            return hasCorrection ? IntegrityCheckResult.LightCollision : IntegrityCheckResult.NoCollision;
        }

        static bool CheckOwnedItemQuantity(ClientItem clientItem, OwnedItemInfo serverItem)
        {
            if (clientItem.Quantity != serverItem.quantity)
            {
                LogCollidion("client item quantity differ from owned item quantity", serverItem.itemType, clientItem.Quantity, serverItem.quantity);
                return true;
            }
            
            return false;
        }

        public static IntegrityCheckResult CheckUserStatus()
        {
            //反映情報の整合性チェック用
            bool hasCorrection = false;

            // With no user status to compare against, treasure cannot be checked, so this is
            // treated as fatal.
            var cacheQuery = UserStatusCache.Instance.SafeGet();
            if (cacheQuery.IsEmpty)
            {
                Debug.LogError("user status cache is null");
                return IntegrityCheckResult.FatalCollision;
            }
            
            Network.API.Models.Responses.UserStatusResponseInfo statusInfo = cacheQuery.Get();
            
            UserTreasureInfo serverTreasure = statusInfo.userStatusInfo.userTreasureInfo;
            // ClientTreasure performs both the comparison and any repair; a true return counts as
            // a light correction.
            if (ClientTreasure.Instance.CheckIntegrity(serverTreasure))
            {
                hasCorrection = true;
            }
            
            Debug.Log("check integrity - user status");

            return hasCorrection ? IntegrityCheckResult.LightCollision : IntegrityCheckResult.NoCollision;
        }

        public static void LogCollidion<T>(string message, long id, T local, T server)
        {
            // Both values have ToString called on them, so neither may be null.
            Debug.LogWarning(message + ": id " + id + ", local " + local.ToString() + ", server " + server.ToString());
        }
    }
}
