/*
 * Stores a tile's nodes, each with an id, attributes, a position, the edge clocks it can be left
 * through and the node ids it links to. Lookups scan the nodes array in order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Belretec.Island {
    public class TileNodes : MonoBehaviour {
        [SerializeField]
        public TileNode[] nodes;

        /// <summary>
        /// A node matches when its walkableEdgeClocks contains edgeClock, and the ids keep the
        /// order of nodes.
        /// </summary>
        public long[] GetWalkableNodeIds(int edgeClock) {
            List<long> ids = new List<long>();
            foreach (var node in nodes) {
                if (node.IsWalkable(edgeClock)) {
                    ids.Add(node.id);
                }
            }
            return ids.ToArray();
        }
        /// <summary>
        /// Returns the first node with the given id, or null when none matches.
        /// </summary>
        public TileNode GetTileNodeById(long tileNodeId) {
            foreach (var node in nodes) {
                if (node.id == tileNodeId) {
                    return node;
                }
            }
            return null;
        }

        TileNodeAttribute[] existingAttributes;
        /// <summary>
        /// Built once on the first read as the distinct attributes of all nodes, skipping nodes
        /// whose attributes are null. Changes to nodes after that are not reflected.
        /// </summary>
        public TileNodeAttribute[] ExistingAttributes {
            get {
                if (existingAttributes != null) {
                    return existingAttributes;
                }
                existingAttributes = nodes
                    .Where(tileNode => tileNode.attributes != null)
                    .SelectMany(tileNode => tileNode.attributes)
                    .Distinct()
                    .ToArray();
                return existingAttributes;
            }
        }
    }

    [System.Serializable]
    public class TileNode {
        public long id;
        [SerializeField]
        public TileNodeAttribute[] attributes;
        [SerializeField]
        public int[] walkableEdgeClocks;
        [SerializeField]
        public long[] walkableNodeIds;
        public Vector3 position;

        /// <summary>
        /// walkableEdgeClocks must be non-null, since a foreach over null throws.
        /// </summary>
        public bool IsWalkable(int edgeClock) {
            foreach (var clock in walkableEdgeClocks) {
                if (clock == edgeClock) {
                    return true;
                }
            }
            return false;
        }
    }
}
