/*
 * Works out, for one tile's vicinity, which ground material serves each material slot of its mesh,
 * and keeps deletion reservations for those material sets. ComputeGroundMaterials first builds a
 * list of the tile ids each slot index must blend. It then reuses a stored material wherever one
 * fits, creates new materials for the remaining slots, and marks every entry used. A returned
 * dictionary can be passed to ResistDeletionReservation. Executing the returned key later calls
 * Unuse on the same entries that Use counted.
 */
using System.Collections.Generic;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    public class GroundMaterialManager : IslandSingletonMonoBehaviour<GroundMaterialManager>
    {
        [SerializeField]
        private GroundMaterialStorehouse groundMaterialStorehouse;

        /// <summary>
        /// Last key handed out. It is pre-incremented, so the first reservation gets 1.
        /// </summary>
        private int reservationKey;
        /// <summary>
        /// Pending deletions, mapping each reservation key to the material set that is released
        /// when that key is executed.
        /// </summary>
        private Dictionary<int, Dictionary<int, GroundMaterial>> deletionReservations = new Dictionary<int, Dictionary<int, GroundMaterial>>();

        public Dictionary<int, GroundMaterial> ComputeGroundMaterials(Vicinity vicinity)
        {
            var necessaryTileIdLists = CreateNecessaryTileIdLists(vicinity);
            var groundMaterials = SearchAndCreateGroundMaterials(necessaryTileIdLists);
            // Use runs once per dictionary entry, so a material serving three slots has its use
            // count raised three times. Releasing the set through a reservation makes three
            // matching Unuse calls.
            groundMaterialStorehouse.Use(groundMaterials);
            return groundMaterials;
        }

        /// <summary>
        /// Keys are slot indices from MeshUtility, and Dictionary.Add throws if two Resist methods
        /// produce the same index, so each slot kind and clock needs a distinct value. A non-empty
        /// list always starts with the main tile, and an empty list means the slot draws nothing.
        /// </summary>
        private Dictionary<int, List<long>> CreateNecessaryTileIdLists(Vicinity vicinity)
        {
            var necessaryTileIdLists = new Dictionary<int, List<long>>();
            ResistMainGroundMaterial(vicinity, ref necessaryTileIdLists);
            foreach (var edgeClock in MeshUtility.EdgeClocks())
            {
                ResistCenterPeripheryMaterial(edgeClock, vicinity, ref necessaryTileIdLists);
                ResistLeftPeripheryMaterial(edgeClock, vicinity, ref necessaryTileIdLists);
                ResistRightPeripheryMaterial(edgeClock, vicinity, ref necessaryTileIdLists);

                ResistCenterVergeMaterial(edgeClock, vicinity, ref necessaryTileIdLists);
                ResistLeftVergeMaterial(edgeClock, vicinity, ref necessaryTileIdLists);
                ResistRightVergeMaterial(edgeClock, vicinity, ref necessaryTileIdLists);
            }
            foreach (var cornerClock in MeshUtility.CornerClocks())
            {
                ResistCornerVergeMaterial(cornerClock, vicinity, ref necessaryTileIdLists);
            }
            return necessaryTileIdLists;
        }

        private void ResistMainGroundMaterial(Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var tileIds = new List<long>();
            tileIds.Add(vicinity.MainTileId);
            // none edgeについて
            necessaryTileIdLists.Add(MeshUtility.MainGroundMaterialIndex(), tileIds);
        }

        /// <summary>
        /// Holds the main tile plus the neighbour across this edge, or the main tile alone on an
        /// open edge.
        /// </summary>
        private void ResistCenterPeripheryMaterial(int edgeClock, Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var tileIds = new List<long>();
            tileIds.Add(vicinity.MainTileId);
            if (vicinity.NeighborExists(edgeClock))
            {
                tileIds.Add(vicinity.NeighborTileId(edgeClock));
            }
            necessaryTileIdLists.Add(MeshUtility.CenterPeripheryMaterialIndex(edgeClock), tileIds);
        }

        /// <summary>
        /// Holds up to three ids: main, the neighbour on this edge, then the neighbour on the next
        /// edge to the left, each neighbour only if it exists. Example: with the edge neighbour
        /// absent and the left neighbour present, the list is [main, left].
        /// </summary>
        private void ResistLeftPeripheryMaterial(int edgeClock, Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var leftEdgeClock = MeshUtility.NeighborEdgeLeft(edgeClock);
            var tileIds = new List<long>();
            tileIds.Add(vicinity.MainTileId);
            if (vicinity.NeighborExists(edgeClock))
            {
                tileIds.Add(vicinity.NeighborTileId(edgeClock));
            }
            if (vicinity.NeighborExists(leftEdgeClock))
            {
                tileIds.Add(vicinity.NeighborTileId(leftEdgeClock));
            }
            necessaryTileIdLists.Add(MeshUtility.LeftPeripheryMaterialIndex(edgeClock), tileIds);
        }

        /// <summary>
        /// Mirrors the left version, using the edge to the right.
        /// </summary>
        private void ResistRightPeripheryMaterial(int edgeClock, Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var rightEdgeClock = MeshUtility.NeighborEdgeRight(edgeClock);
            var tileIds = new List<long>();
            tileIds.Add(vicinity.MainTileId);
            if (vicinity.NeighborExists(edgeClock))
            {
                tileIds.Add(vicinity.NeighborTileId(edgeClock));
            }
            if (vicinity.NeighborExists(rightEdgeClock))
            {
                tileIds.Add(vicinity.NeighborTileId(rightEdgeClock));
            }
            necessaryTileIdLists.Add(MeshUtility.RightPeripheryMaterialIndex(edgeClock), tileIds);
        }

        /// <summary>
        /// Gets an id only on an open edge. When a neighbour exists across the edge the list stays
        /// empty, and the storehouse resolves an empty list to the blank material.
        /// </summary>
        private void ResistCenterVergeMaterial(int edgeClock, Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var tileIds = new List<long>();
            if (!vicinity.NeighborExists(edgeClock))
            {
                tileIds.Add(vicinity.MainTileId);
            }
            necessaryTileIdLists.Add(MeshUtility.CenterVergeMaterialIndex(edgeClock), tileIds);
        }

        /// <summary>
        /// On an open edge the list is [main] plus the left edge neighbour if present; otherwise it
        /// is empty.
        /// </summary>
        private void ResistLeftVergeMaterial(int edgeClock, Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var tileIds = new List<long>();
            if (!vicinity.NeighborExists(edgeClock))
            {
                tileIds.Add(vicinity.MainTileId);
                var leftEdgeClock = MeshUtility.NeighborEdgeLeft(edgeClock);
                if (vicinity.NeighborExists(leftEdgeClock))
                {
                    tileIds.Add(vicinity.NeighborTileId(leftEdgeClock));
                }
            }
            necessaryTileIdLists.Add(MeshUtility.LeftVergeMaterialIndex(edgeClock), tileIds);
        }

        private void ResistRightVergeMaterial(int edgeClock, Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var tileIds = new List<long>();
            if (!vicinity.NeighborExists(edgeClock))
            {
                tileIds.Add(vicinity.MainTileId);
                var rightEdgeClock = MeshUtility.NeighborEdgeRight(edgeClock);
                if (vicinity.NeighborExists(rightEdgeClock))
                {
                    tileIds.Add(vicinity.NeighborTileId(rightEdgeClock));
                }
            }
            necessaryTileIdLists.Add(MeshUtility.RightVergeMaterialIndex(edgeClock), tileIds);
        }

        /// <summary>
        /// Gets an id only when both clocks flanking the corner have no neighbour. If either side
        /// is occupied the list is empty, and the blank material serves the slot.
        /// </summary>
        private void ResistCornerVergeMaterial(int cornerClock, Vicinity vicinity, ref Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var leftClock = MeshUtility.NeighborClockLeft(cornerClock);
            var rightClock = MeshUtility.NeighborClockRight(cornerClock);
            var tileIds = new List<long>();
            if (!vicinity.NeighborExists(leftClock) && !vicinity.NeighborExists(rightClock))
            {
                tileIds.Add(vicinity.MainTileId);
            }
            necessaryTileIdLists.Add(MeshUtility.CornerVergeMaterialIndex(cornerClock), tileIds);
        }

        private Dictionary<int, GroundMaterial> SearchAndCreateGroundMaterials(Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var result = SetExistingGroundMaterials(necessaryTileIdLists);
            CreateGroundMaterials(ref result, necessaryTileIdLists);

            return result;
        }

        /// <summary>
        /// Slots with no fitting stored material are left out of the result, and
        /// CreateGroundMaterials fills them. An empty list comes back as the blank material, and a
        /// single-id list only matches a material whose first tile id is that id.
        /// </summary>
        private Dictionary<int, GroundMaterial> SetExistingGroundMaterials(Dictionary<int, List<long>> necessaryTileIdLists)
        {
            var result = new Dictionary<int, GroundMaterial>();
            foreach (var idList in necessaryTileIdLists)
            {
                var clock = idList.Key;
                var tileIds = idList.Value;
                var searchedMaterial = groundMaterialStorehouse.SearchGroundMaterial(tileIds);
                if (searchedMaterial.IsDefined)
                {
                    var fetchedMaterial = searchedMaterial.Get();
                    result.Add(clock, fetchedMaterial);
                }
            }
            return result;
        }

        /// <summary>
        /// Each pass makes one material whose tile ids, at most four, cover as many unresolved
        /// slots as fit. It then gives that material to every unresolved slot whose ids it can
        /// allocate, and repeats until every slot has a material.
        /// </summary>
        private void CreateGroundMaterials(ref Dictionary<int, GroundMaterial> result, Dictionary<int, List<long>> necessaryTileIdLists)
        {
            while (result.Count < necessaryTileIdLists.Count) // 1循環で1個ずつ作る
            {
                var commonTileIds = new List<long>();
                foreach (var idList in necessaryTileIdLists)
                {
                    var materialClock = idList.Key;
                    if (result.ContainsKey(materialClock))
                    {
                        // 既に検索済み
                        continue;
                    }
                    var tileIds = idList.Value;
                    // When a slot's ids would push the list past four, CombineTileIds returns the
                    // previous list unchanged. That slot waits for a later pass, while later slots
                    // may still be merged.
                    commonTileIds = CombineTileIds(commonTileIds, tileIds);
                    if (commonTileIds.Count >= 4)
                    {
                        // TileIdの最大数に達した
                        break;
                    }
                }
                // Passed by ref because the storehouse may reorder the list and pads it to four
                // ids.
                var newGroundMaterial = groundMaterialStorehouse.CreateGroundMaterial(ref commonTileIds);

                foreach (var idList in necessaryTileIdLists)
                {
                    var materialClock = idList.Key;
                    var tileIds = idList.Value;
                    if (result.ContainsKey(materialClock))
                    {
                        // 既に検索済み
                        continue;
                    }
                    var newUV = idList.Value;
                    // Tests every unresolved slot, including ones skipped while combining, so any
                    // slot whose ids happen to fit also takes the new material.
                    var reEnableMaterial = newGroundMaterial.AllocateIndices(newUV);
                    if (reEnableMaterial.IsDefined)
                    {
                        result.Add(materialClock, newGroundMaterial);
                    }
                }
            }
        }

        /// <summary>
        /// Merges two id lists as multisets, capped at four. Each additional id is paired with a
        /// still-unpaired equal entry of the base; unpaired ids are appended. Example: base [A,B]
        /// plus [A,C] gives [A,B,C]; base [A] plus [A,A] gives [A,A], because the second A has no
        /// partner left.
        /// </summary>
        private List<long> CombineTileIds(List<long> baseTileIds, List<long> additionalTileIds)
        {
            var combinedTileIds = new List<long>(baseTileIds);
            // Positions of baseTileIds already paired, so a repeated id in additionalTileIds
            // cannot reuse the same base entry.
            var commonIndices = new HashSet<int>();
            foreach (var tileId in additionalTileIds)
            {
                var thisAllDifferent = false;
                for (int i = 0; i < baseTileIds.Count; i++)
                {
                    if (commonIndices.Contains(i))
                    {
                        continue;
                    }
                    if (baseTileIds[i] == tileId)
                    {
                        commonIndices.Add(i);
                        thisAllDifferent = true;
                        break;
                    }
                }
                if (!thisAllDifferent)
                {
                    if (combinedTileIds.Count >= 4)
                    {
                        // Example: base [A,B,C,D] plus [A,E]. A pairs, but E would need a fifth
                        // entry, so the base comes back unchanged.
                        return baseTileIds;
                    }
                    combinedTileIds.Add(tileId);
                }
            }
            return combinedTileIds;
        }

        /// <summary>
        /// GroundMaterialの削除予約を入れます。将来的にskinnedMeshがない状態描画のタイミングで削除してください。
        /// </summary>
        /// <param name="groundMaterials">削除するマテリアルセット</param>
        /// <returns>削除予約キー</returns>
        public int ResistDeletionReservation(Dictionary<int, GroundMaterial> groundMaterials)
        {
            // Keys rise by one per call, so an earlier key is not handed out again.
            reservationKey++;
            deletionReservations.Add(reservationKey, groundMaterials);
            return reservationKey;
        }

        /// <summary>
        /// GroundMaterialの削除予約を行います。
        /// </summary>
        /// <param name="reservationKey">削除予約キー</param>
        public void ExecuteDeletionReservation(int reservationKey)
        {
            // An unknown or already executed key only logs an error, and nothing is released.
            if (!deletionReservations.ContainsKey(reservationKey))
            {
                Debug.LogError("does not exist deletion reservation");
                return;
            }
            var materials = deletionReservations[reservationKey];
            groundMaterialStorehouse.Unuse(materials);
            // Removed after release so the same key cannot release the set twice.
            deletionReservations.Remove(reservationKey);
        }
    }
}
