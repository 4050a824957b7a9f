using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using static Belretec.Common.Cache.OwnedTileUpdatableExtension;

namespace Belretec.Common.Cache
{
    /// <summary>
    /// The player's owned tiles keyed by owned tile id, each with its position on the island;
    /// the results of other calls update tiles and positions in place.
    /// </summary>
    public class OwnedTilesCache : DictionaryCache<OwnedTilesCache, OwnedTilesResponseInfo, ServerTile>, IUpdateAccessor
    {
        public override Future<OwnedTilesResponseInfo> GetAPI()
        {
            return NetworkMaster.Instance.UserIslandManager.OwnedTiles();
        }

        protected override RequestInfoBase<OwnedTilesResponseInfo> MakeRequestInfo()
        {
            return NetworkMaster.Instance.UserIslandManager.makeOwnedTilesRequestInfo();
        }

        protected override long GetKey(ServerTile value)
        {
            return value.ownedTileId;
        }

        /// <summary>
        /// A tile stands where its position says; a tile without one is in the warehouse.
        /// </summary>
        protected override List<ServerTile> GetList(OwnedTilesResponseInfo data)
        {
            var positions = data.positions ?? new List<OwnedTilePositionInfo>();
            return (data.infos ?? new List<OwnedTileInfo>())
                .Select(tile => new ServerTile(tile, positions.Find(p => p.ownedTileId == tile.ownedTileId)))
                .ToList();
        }

        /// <summary>
        /// Takes the given answer as the cache; without one, fetches it when the cache needs it.
        /// </summary>
        public IEnumerator UpdateCache(OwnedTilesResponseInfo response)
        {
            if (response == null)
            {
                yield return UpdateCache();
                yield break;
            }
            Set(response);
        }

        /// <summary>
        /// Every tile, empty while the cache holds nothing.
        /// </summary>
        public new List<ServerTile> SafeGetAll()
        {
            return base.SafeGetAll().GetOrElse(new List<ServerTile>());
        }

        public int CountWithoutCastle
        {
            get { return SafeGetAll().Count(tile => !tile.TileData.Map(data => data.IsCastle).GetOrElse(false)); }
        }

        /// <summary>
        /// The rank of the player's castle, 0 without one.
        /// </summary>
        public int UserLevel
        {
            get
            {
                return (int)SafeGetAll()
                    .Where(tile => tile.IsCore)
                    .Select(tile => tile.TileData.Where(data => data.IsCastle).FlatMap(data => data.TileRankData).Map(rank => rank.sortingOrder).GetOrElse(0L))
                    .DefaultIfEmpty(0L)
                    .Max();
            }
        }

        /// <summary>
        /// Unlocks go first, so an id in both lists ends locked.
        /// </summary>
        public void ChangeLocks(List<long> lockOwnedTileIds, List<long> unlockOwnedTileIds)
        {
            if (IsInvalid())
            {
                return;
            }
            unlockOwnedTileIds.ForEach(id => ChangeLock(id, false));
            lockOwnedTileIds.ForEach(id => ChangeLock(id, true));
            AfterUpdate();
        }

        private void ChangeLock(long ownedTileId, bool isLocked)
        {
            var tile = info.infos.Find(t => t.ownedTileId == ownedTileId);
            if (tile != null)
            {
                tile.locked = isLocked;
            }
        }

        void IUpdateAccessor.OverwriteOwnedTileInfo(OwnedTileInfo ownedTileInfo)
        {
            if (IsInvalid())
            {
                return;
            }
            OverwriteInfos(new List<OwnedTileInfo> { ownedTileInfo });
            AfterUpdate();
        }

        void IUpdateAccessor.OverwriteOwnedTileInfos(List<OwnedTileInfo> ownedTileInfos)
        {
            if (IsInvalid())
            {
                return;
            }
            OverwriteInfos(ownedTileInfos);
            AfterUpdate();
        }

        void IUpdateAccessor.OverwriteOwnedTileAppendInfo(OwnedTileAppendInfo ownedTileAppendInfo)
        {
            if (IsInvalid())
            {
                return;
            }
            OverwriteAppendInfos(new List<OwnedTileAppendInfo> { ownedTileAppendInfo });
            AfterUpdate();
        }

        void IUpdateAccessor.OverwriteOwnedTileAppendInfos(List<OwnedTileAppendInfo> ownedTileAppendInfos)
        {
            if (IsInvalid())
            {
                return;
            }
            OverwriteAppendInfos(ownedTileAppendInfos);
            AfterUpdate();
        }

        /// <summary>
        /// A move sends every tile on the island but the castle, so its answer is the whole
        /// layout: the listed tiles take these positions, and any other tile but the castle is
        /// in the warehouse.
        /// </summary>
        void IUpdateAccessor.OverwriteOwnedTilePositionInfos(List<OwnedTilePositionInfo> positionInfos)
        {
            if (IsInvalid() || positionInfos == null)
            {
                return;
            }
            info.positions?.RemoveAll(p => !IsCastle(p.ownedTileId));
            OverwritePositions(positionInfos);
            AfterUpdate();
        }

        private bool IsCastle(long ownedTileId)
        {
            return SafeGetById(ownedTileId).FlatMap(tile => tile.TileData).Map(data => data.IsCastle).GetOrElse(false);
        }

        private void OverwriteInfos(List<OwnedTileInfo> ownedTileInfos)
        {
            if (IsInvalid() || ownedTileInfos == null)
            {
                return;
            }
            foreach (var ownedTileInfo in ownedTileInfos.Where(t => t != null))
            {
                info.infos.RemoveAll(t => t.ownedTileId == ownedTileInfo.ownedTileId);
                info.infos.Add(ownedTileInfo);
            }
        }

        private void OverwriteAppendInfos(List<OwnedTileAppendInfo> ownedTileAppendInfos)
        {
            if (IsInvalid() || ownedTileAppendInfos == null)
            {
                return;
            }
            foreach (var appendInfo in ownedTileAppendInfos.Where(a => a != null))
            {
                OverwriteInfos(new List<OwnedTileInfo> { appendInfo.ownedTileInfo });
                if (appendInfo.ownedTilePositionInfo != null)
                {
                    OverwritePositions(appendInfo.ownedTilePositionInfo);
                }
            }
        }

        private void OverwritePositions(List<OwnedTilePositionInfo> positionInfos)
        {
            if (info.positions == null)
            {
                info.positions = new List<OwnedTilePositionInfo>();
            }
            foreach (var position in positionInfos.Where(p => p != null))
            {
                info.positions.RemoveAll(p => p.ownedTileId == position.ownedTileId);
                info.positions.Add(position);
            }
        }
    }
}
