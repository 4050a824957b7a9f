/*
 * Identifies one node on one placed tile and answers spatial questions about it. It resolves the
 * client tile and tile node through repositories, turns the spot into a world point, and decides
 * whether a marionette could walk or jump to another spot. The lookups are redone on every access
 * and nothing is cached, so results follow the repositories' current contents. IsWalkable and
 * IsJumpable share one check that differs only in whether node-level walkability is enforced.
 */
using Belretec.Common;
using Belretec.Common.UI;
using System;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    [Serializable]
    public class LandingSpot
    {
        /// <summary>
        /// Key into ClientTileRepository and DisplayTileRepository; identifies the tile that the
        /// node belongs to.
        /// </summary>
        public long ownedTileId;
        /// <summary>
        /// Key into TileNodesYard, read only by GetWorldPointOfLandingSpot.
        /// </summary>
        public long tileId;
        public long tileNodeId;

        public LandingSpot(long ownedTileId, long tileId, long tileNodeId)
        {
            this.ownedTileId = ownedTileId;
            this.tileId = tileId;
            this.tileNodeId = tileNodeId;
        }

        /// <summary>
        /// Compares ownedTileId and tileNodeId only, so two spots that differ only in tileId are
        /// equal. It overloads rather than overrides Object.Equals, so == and hash-based
        /// collections keep reference equality.
        /// </summary>
        public bool Equals(LandingSpot obj)
        {
            if (obj == null)
            {
                return false;
            }
            return this.ownedTileId == obj.ownedTileId && this.tileNodeId == obj.tileNodeId;
        }

        public Option<ClientTile> ClientTile
        {
            get { return ClientTileRepository.Instance.Get(this.ownedTileId); }
        }

        /// <summary>
        /// Resolves in three steps (client tile, its node set, node by id) and returns None as soon
        /// as any step is missing, so callers never receive a null node.
        /// </summary>
        public Option<TileNode> TileNode
        {
            get
            {
                var clientTileOption = this.ClientTile;
                if (clientTileOption.IsEmpty)
                {
                    return new None<TileNode>();
                }
                var clientTile = clientTileOption.Get();

                var tileNodesOption = clientTile.TileNodes;
                if (tileNodesOption.IsEmpty)
                {
                    return new None<TileNode>();
                }
                var tileNodes = tileNodesOption.Get();

                var tileNode = tileNodes.GetTileNodeById(tileNodeId);
                if (tileNode == null)
                {
                    return new None<TileNode>();
                }
                
                return new Some<TileNode>(tileNode);
            }
        }

        /// <summary>
        /// Adds the node's tile-local position to the display tile's transform position. Returns
        /// null without logging when the display tile is absent, and with an error log when the
        /// node set or node is missing. The node set here comes from TileNodesYard by tileId, not
        /// from the client tile as in TileNode.
        /// </summary>
        public Vector3? GetWorldPointOfLandingSpot()
        {
            var tileOption = DisplayTileRepository.Instance.Get(this.ownedTileId);
            if (tileOption.IsEmpty)
            {
                return null;
            }
            var tile = tileOption.Get();
            var tileNodesOption = TileNodesYard.Instance.Get(this.tileId);
            if (tileNodesOption.IsEmpty)
            {
                Debug.LogError("cannot find tile nodes: " + tileId);
                return null;
            }
            var tileNodes = tileNodesOption.Get();
            var tileNode = tileNodes.GetTileNodeById(this.tileNodeId);

            if (tileNode == null)
            {
                Debug.LogError("cannot find tile node: " + ownedTileId + ", " + tileNodeId);
                return null;
            }
            return tile.transform.position + tileNode.position;
        }

        /// <summary>
        /// On the same owned tile, a jump always succeeds and a walk needs the target node to be
        /// this node or listed in its walkableNodeIds. Across tiles, both client tiles must be
        /// placing, the target node must resolve and the two placing coordinates must be neighbors.
        /// A walk also needs this node walkable toward dir and the target node walkable toward
        /// ReverseClock(dir). The check fails whenever this spot's own node cannot be resolved.
        /// </summary>
        private bool IsMovable(LandingSpot arg, bool walkingCheck)
        {
            var tileNodeOption = this.TileNode;
            if (tileNodeOption.IsEmpty)
            {
                return false;
            }

            var tileNode = tileNodeOption.Get();

            if (this.ownedTileId == arg.ownedTileId)
            {
                if (!walkingCheck)
                {
                    return true;
                }

                if (tileNode.id == arg.tileNodeId)
                {
                    return true;
                }

                foreach (var walkableNodeId in tileNode.walkableNodeIds)
                {
                    if (walkableNodeId == arg.tileNodeId)
                    {
                        return true;
                    }
                }

                return false;
            }

            var clientTileOption = this.ClientTile;
            if (clientTileOption.IsEmpty)
            {
                return false;
            }
            var clientTile = clientTileOption.Get();
            if (!clientTile.IsPlacing)
            {
                return false;
            }

            var arg_clientTileOption = arg.ClientTile;
            if (arg_clientTileOption.IsEmpty)
            {
                return false;
            }
            var arg_clientTile = arg_clientTileOption.Get();
            if (!arg_clientTile.IsPlacing)
            {
                return false;
            }

            var arg_tileNodeOption = arg.TileNode;
            if (arg_tileNodeOption.IsEmpty)
            {
                return false;
            }
            var arg_tileNode = arg_tileNodeOption.Get();

            // A negative direction means the two tiles are not adjacent, which rules out both
            // walking and jumping.
            var dir = clientTile.PlacingCoordinates.GetNeighborDirection(arg_clientTile.PlacingCoordinates);
            if (dir < 0)
            {
                return false;
            }

            if (!walkingCheck)
            {
                return true;
            }

            if (!tileNode.IsWalkable(dir))
            {
                return false;
            }

            if (!arg_tileNode.IsWalkable(HexagonalCoordinates.ReverseClock(dir)))
            {
                return false;
            }
            return true;
        }

        public bool IsWalkable(LandingSpot arg)
        {
            return IsMovable(arg, true);
        }

        public bool IsJumpable(LandingSpot arg)
        {
            return IsMovable(arg, false);
        }

        /// <summary>
        /// Squared distance skips the square root but keeps ordering; for example, points (0,0,0)
        /// and (3,4,0) give 25. Returning float.MaxValue when either world point is unavailable
        /// puts such spots last when picking the nearest.
        /// </summary>
        public float ComputeSquareDistance(LandingSpot arg)
        {
            var wp = GetWorldPointOfLandingSpot();
            if (wp == null)
            {
                return float.MaxValue;
            }
            var myPoint = (Vector3) wp;

            var awp = arg.GetWorldPointOfLandingSpot();
            if (awp == null)
            {
                return float.MaxValue;
            }
            var othersPoint = (Vector3) awp;

            return (myPoint - othersPoint).sqrMagnitude;
        }

        /// <summary>
        /// Shows -1 for a tile or node that cannot be resolved instead of failing.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[LandingSpot: ClientTile={0}, TileNode={1}]",
                this.ClientTile
                .Map(a => a.OwnedTileId)
                .GetOrElse(-1), 
                this.TileNode
                .Map(a => a.id).GetOrElse(-1)
            );
        }

        /// <summary>
        /// Keeps ownedTileId but falls back to Vector3.zero as the on-tile position when the node
        /// cannot be resolved.
        /// </summary>
        public LocationOnIsland Location
        {
            get
            {
                return new LocationOnIsland(this.ownedTileId,
                    TileNode.Map(a => a.position).GetOrElse(Vector3.zero));
            }
        }
    }
}
