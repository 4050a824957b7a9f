/*
 * Welds a tile's mesh to its neighbours by moving border vertices to an average of positions. The
 * average uses the vertex's own position and the matching vertex of each existing neighbour,
 * shifted by HexagonalCoordinates.Unit for that neighbour's clock. ChangeVertices runs three
 * passes on a copy of the vertex array in a fixed order: corners, edges, then exterior verge
 * vertices. It then assigns the copy back to the mesh. The averages read positions from
 * Vicinity.MainTileMesh and the neighbour meshes, and MeshUtility supplies every index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island {
    public class MeshVerticesArranger {
        public MeshVerticesArranger() {
        }
        public static void ChangeVertices(
            Vicinity vicinity,
            ref Mesh mesh) {
            // The passes edit this copy, and the change reaches the mesh only when the whole array
            // is assigned back at the end.
            Vector3[] vertices = (Vector3[])mesh.vertices.Clone();

            ChangeCorners(vicinity, ref vertices);
            ChangeEdges(vicinity, ref vertices);
            ChangeExteriorVertices(vicinity, ref vertices);

            mesh.vertices = vertices;
        }

        private static void ChangeCorners(
            Vicinity vicinity,
            ref Vector3[] vertices) {
            foreach (var cornerClock in MeshUtility.CornerClocks()) {
                ChangeCorner(vicinity, cornerClock, ref vertices);
            }
        }
        /// <summary>
        /// A corner clock c is shared by the main tile and the neighbours across edges c-1 and c+1;
        /// for c = 0 these are edges 11 and 1. The left neighbour's matching vertex is its right
        /// periphery outer first at c+3, which is clock 3. The right neighbour's is its left
        /// periphery outer first at c-3, which wraps to clock 9. Up to three positions are
        /// averaged.
        /// </summary>
        private static void ChangeCorner(
            Vicinity vicinity,
            int cornerClock,
            ref Vector3[] vertices) {
            var leftClock = MeshUtility.NeighborClockLeft(cornerClock);
            var rightClock = MeshUtility.NeighborClockRight(cornerClock);

            bool existsLeftTile = vicinity.NeighborExists(leftClock);
            bool existsRightTile = vicinity.NeighborExists(rightClock);

            // Four vertices of the main tile meet at this corner, two periphery and two verge, and
            // all four get the same averaged position.
            var indices = new List<int>() {
                MeshUtility.LeftPeripheryOuterFirstVertexIndex(rightClock),
                MeshUtility.RightPeripheryOuterFirstVertexIndex(leftClock),

                MeshUtility.LeftVergeOuterFirstVertexIndex(rightClock),
                MeshUtility.RightVergeOuterFirstVertexIndex(leftClock),
            };

            // Only indices[0] is read from the main tile; the other three indices are simply
            // overwritten with the result.
            Vector3 sum = vicinity.MainTileMesh.mesh.vertices[indices[0]];
            int number = 1;

            if (existsLeftTile) {
                var leftMesh = vicinity.NeighborTileMesh(leftClock).mesh;
                sum += HexagonalCoordinates.Unit(leftClock).WorldPosition
                    + leftMesh.vertices[
                    MeshUtility.RightPeripheryOuterFirstVertexIndex(
                        MeshUtility.SumClock(cornerClock, 3)
                        )
                    ];
                ++number;
            }

            if (existsRightTile) {
                var rightMesh = vicinity.NeighborTileMesh(rightClock).mesh;
                sum += HexagonalCoordinates.Unit(rightClock).WorldPosition
                    + rightMesh.vertices[
                    MeshUtility.LeftPeripheryOuterFirstVertexIndex(
                        MeshUtility.SumClock(cornerClock, -3)
                    )
                    ];
                ++number;
            }

            // number is 1 to 3, so a corner with no neighbours keeps the main tile's own position.
            var position = sum / number;

            foreach (var index in indices) {
                vertices[index] = position;
            }
        }


        private static void ChangeEdges(
            Vicinity vicinity,
            ref Vector3[] vertices) {
            foreach (var edgeClock in MeshUtility.EdgeClocks()) {
                ChangeEdge(vicinity, edgeClock, ref vertices);
            }
        }
        /// <summary>
        /// Moves the outer points of the center periphery for i = 1 to VertexCountOnEdge - 2, which
        /// is 1 to 3.
        /// </summary>
        private static void ChangeEdge(
            Vicinity vicinity,
            int edgeClock,
            ref Vector3[] vertices) {
            bool existsOtherTile = vicinity.NeighborExists(edgeClock);

            for (int i = 1; i <= MeshUtility.VertexCountOnEdge - 2; ++i) {
                var myIndex = MeshUtility.CenterPeripheryOuterVertexIndex(edgeClock, i);
                Vector3 sum = vicinity.MainTileMesh.mesh.vertices[myIndex];

                int number = 1;

                if (existsOtherTile) {
                    // The neighbour sees the shared edge from the opposite clock (edgeClock + 6)
                    // and walks it in reverse. So index i pairs with 4 - i: 1 with 3, 2 with 2,
                    // and 3 with 1.
                    var symIndex = MeshUtility.CenterPeripheryOuterVertexIndex(
                        MeshUtility.SumClock(edgeClock, 6),
                        MeshUtility.VertexCountOnEdge - i - 1);

                    sum += HexagonalCoordinates.Unit(edgeClock).WorldPosition
                        + vicinity.NeighborTileMesh(edgeClock).mesh.vertices[symIndex];
                    ++number;
                }

                var position = sum / number;
                vertices[myIndex] = position;
            }

            // Copies the two end points of the center strip, i = 1 and i = 3, into the second
            // outer vertex of the left and right periphery. This reads the copy, so it has to
            // follow the loop above.
            vertices[MeshUtility.LeftPeripheryOuterSecondVertexIndex(edgeClock)] =
                vertices[MeshUtility.CenterPeripheryOuterVertexIndex(edgeClock, 1)];
            vertices[MeshUtility.RightPeripheryOuterSecondVertexIndex(edgeClock)] =
                vertices[MeshUtility.CenterPeripheryOuterVertexIndex(
                    edgeClock,
                    MeshUtility.VertexCountOnEdge - 2)];
        }

        private static void ChangeExteriorVertices(
            Vicinity vicinity,
            ref Vector3[] vertices) {
            foreach (var edgeClock in MeshUtility.EdgeClocks()) {
                ChangeLeftExteriorVertex(vicinity, edgeClock, ref vertices);
                ChangeRightExteriorVertex(vicinity, edgeClock, ref vertices);
            }
        }
        /// <summary>
        /// Pairs the left verge exterior vertex of edge e with the right verge exterior vertex of
        /// edge e + 2 on the neighbour across edge e - 2. For e = 1, that is edge 3 on the tile
        /// across edge 11.
        /// </summary>
        private static void ChangeLeftExteriorVertex(
            Vicinity vicinity,
            int edgeClock,
            ref Vector3[] vertices) {
            var myIndex = MeshUtility.LeftVergeExteriorFirstVertexIndex(edgeClock);
            var neighborEdgeClock = MeshUtility.NeighborEdgeLeft(edgeClock);

            bool existsOtherTile = vicinity.NeighborExists(neighborEdgeClock);

            Vector3 sum = vicinity.MainTileMesh.mesh.vertices[myIndex];

            int number = 1;

            if (existsOtherTile) {
                var symIndex = MeshUtility.RightVergeExteriorFirstVertexIndex(
                    MeshUtility.SumClock(edgeClock, 2));

                sum += HexagonalCoordinates.Unit(neighborEdgeClock).WorldPosition
                    + vicinity.NeighborTileMesh(neighborEdgeClock).mesh.vertices[symIndex];
                ++number;
            }

            var position = sum / number;
            vertices[myIndex] = position;
        }
        /// <summary>
        /// Mirrors ChangeLeftExteriorVertex. For e = 1, the right verge exterior vertex is paired
        /// with the left verge exterior vertex of edge 11 on the tile across edge 3.
        /// </summary>
        private static void ChangeRightExteriorVertex(
            Vicinity vicinity,
            int edgeClock,
            ref Vector3[] vertices) {

            var myIndex = MeshUtility.RightVergeExteriorFirstVertexIndex(edgeClock);
            var neighborEdgeClock = MeshUtility.NeighborEdgeRight(edgeClock);

            bool existsOtherTile = vicinity.NeighborExists(neighborEdgeClock);

            Vector3 sum = vicinity.MainTileMesh.mesh.vertices[myIndex];

            int number = 1;

            if (existsOtherTile) {
                var symIndex = MeshUtility.LeftVergeExteriorFirstVertexIndex(
                    MeshUtility.SumClock(edgeClock, -2));

                sum += HexagonalCoordinates.Unit(neighborEdgeClock).WorldPosition
                    + vicinity.NeighborTileMesh(neighborEdgeClock).mesh.vertices[symIndex];
                ++number;
            }

            var position = sum / number;
            vertices[myIndex] = position;
        }
    }
}
