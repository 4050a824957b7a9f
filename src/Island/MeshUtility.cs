/*
 * Maps the twelve clock positions around a hexagonal tile to submesh and vertex indices of the
 * tile mesh. Even clocks 0 to 10 are the six corners and odd clocks 1 to 11 are the six edges.
 * EdgeIndex and CornerIndex both wrap a clock and then halve it to get 0 to 5. Submesh indices are
 * laid out in blocks of six per kind, and the vertex helpers add fixed block offsets to that
 * index. MeshVerticesArranger uses these helpers to pair a tile's vertices with those of its
 * neighbours, and the collider tables and UV remaps are built from the same fixed offsets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island {
    public static class MeshUtility {
        /// <summary>
        /// One more than the highest submesh index used here, which is MainGroundMaterialIndex at
        /// 42.
        /// </summary>
        public const int SubMeshCount = 43;
        public const int CornerCount = 6;
        public const int EdgeCount = 6;
        public const int VertexCountOnEdge = 5;
        public const int TextureCountInMaterial = 4;

        private static List<int> cornerClocks;
        private static List<int> edgeClocks;
        private static Dictionary<int, int[]> leftPeripheryTriangles;

        static MeshUtility() {
            // These lists are static, so CornerClocks and EdgeClocks return the same list on every
            // call, exposed only as IEnumerable.
            cornerClocks = new List<int>() {
                0, 2, 4, 6, 8, 10
            };
            edgeClocks = new List<int>() {
                1, 3, 5, 7, 9, 11,
            };
            leftPeripheryTriangles = new Dictionary<int, int[]>();

            colliderVertexIndices = null;
            colliderTriangles = null;
        }

        /// <summary>
        /// SumClock wraps any int, including a negative one, into 0 to 11. For -2, C# gives -2 % 12
        /// as -2, and (-2 + 12) % 12 is 10.
        /// </summary>
        public static int SumClock(int clock, int difference) {
            return FixedClock(clock + difference);
        }
        private static int FixedClock(int clock) {
            return (clock % 12 + 12) % 12;
        }
        /// <summary>
        /// Halving after wrapping sends edge clock 1 to 0 and edge clock 11 to 5. An even corner
        /// clock lands on the same index as the edge clock just after it.
        /// </summary>
        private static int EdgeIndex(int clock) {
            return FixedClock(clock) / 2;
        }
        private static int CornerIndex(int clock) {
            return FixedClock(clock) / 2;
        }

        public static int EdgeClock(int edgeId) {
            return edgeId * 2 + 1;
        }
        public static int CornerClock(int cornerId) {
            return cornerId * 2;
        }

        public static IEnumerable<int> CornerClocks() {
            return cornerClocks;
        }
        public static IEnumerable<int> EdgeClocks() {
            return edgeClocks;
        }

        /// <summary>
        /// These expect a clock already in 0 to 11, for example NeighborClockLeft(0) gives 11.
        /// Unlike SumClock, they do not wrap negative input.
        /// </summary>
        public static int NeighborClockRight(int clock) {
            return (clock + 1) % 12;
        }
        public static int NeighborClockLeft(int clock) {
            return (clock + 12 - 1) % 12;
        }

        /// <summary>
        /// Steps two clock positions to reach the next edge clock. NeighborEdgeLeft(1) gives 11 and
        /// NeighborEdgeRight(11) gives 1.
        /// </summary>
        public static int NeighborEdgeRight(int clock) {
            return (clock + 2) % 12;
        }
        public static int NeighborEdgeLeft(int clock) {
            return (clock + 12 - 2) % 12;
        }

        /// <summary>
        /// Submesh layout in blocks of six: left periphery 0-5, right periphery 6-11, left verge
        /// 12-17, right verge 18-23, center periphery 24-29, center verge 30-35, corner verge
        /// 36-41, and main ground 42.
        /// </summary>
        public static int MainGroundMaterialIndex() {
            return 6 * 7;
        }
        public static int LeftPeripheryMaterialIndex(int clock) {
            return EdgeIndex(clock);
        }
        public static int CenterPeripheryMaterialIndex(int clock) {
            return EdgeIndex(clock) + 6 * 4;
        }
        public static int RightPeripheryMaterialIndex(int clock) {
            return EdgeIndex(clock) + 6;
        }
        public static int LeftVergeMaterialIndex(int clock) {
            return EdgeIndex(clock) + 6 * 2;
        }
        public static int CenterVergeMaterialIndex(int clock) {
            return EdgeIndex(clock) + 6 * 5;
        }
        public static int RightVergeMaterialIndex(int clock) {
            return EdgeIndex(clock) + 6 * 3;
        }
        public static int CornerVergeMaterialIndex(int clock) {
            return CornerIndex(clock) + 6 * 6;
        }

        /// <summary>
        /// Vertex layout in blocks: left periphery 0-17 with three per edge, right periphery 18-35,
        /// left verge 36-59 with four per edge, right verge 60-83, and center periphery 84-131 with
        /// eight per edge.
        /// </summary>
        private static int LeftPeripheryBaseVertexIndex(int clock) {
            return EdgeIndex(clock) * 3;
        }
        public static int LeftPeripheryOuterFirstVertexIndex(int clock) {
            return LeftPeripheryBaseVertexIndex(clock);
        }
        public static int LeftPeripheryOuterSecondVertexIndex(int clock) {
            return LeftPeripheryBaseVertexIndex(clock) + 1;
        }
        public static int LeftPeripheryInnerVertexIndex(int clock) {
            return LeftPeripheryBaseVertexIndex(clock) + 2;
        }
        /// <summary>
        /// Results are cached under the clock value as passed, so 1 and 13 get separate entries
        /// with equal contents. The cached array itself is returned, so writing into it changes
        /// what later calls get.
        /// </summary>
        public static int[] LeftPeripheryTriangle(int clock) {
            int[] indices;
            if (leftPeripheryTriangles.TryGetValue(clock, out indices)) {
                return indices;
            }

            indices = new int[3] {
                LeftPeripheryOuterFirstVertexIndex(clock),
                LeftPeripheryOuterSecondVertexIndex(clock),
                LeftPeripheryInnerVertexIndex(clock),
            };
            leftPeripheryTriangles.Add(clock, indices);
            return indices;
        }

        private static int CenterPeripheryBaseVertexIndex(int clock) {
            return EdgeIndex(clock) * 8 + 6 * 7 * 2;
        }
        /// <summary>
        /// Outer index 1 to 3 maps to base to base+2, and inner index 0 to 4 maps to base+3 to
        /// base+7, which fills the eight slots of an edge. For edge clock 3 the base is 8 + 84 =
        /// 92, so outer index 1 is vertex 92.
        /// </summary>
        public static int CenterPeripheryOuterVertexIndex(int clock, int index) {
            return CenterPeripheryBaseVertexIndex(clock) + index - 1;
        }
        public static int CenterPeripheryInnerVertexIndex(int clock, int index) {
            return CenterPeripheryBaseVertexIndex(clock) + index + VertexCountOnEdge - 2;
        }

        private static int RightPeripheryBaseVertexIndex(int clock) {
            return EdgeIndex(clock) * 3 + 18;
        }
        /// <summary>
        /// The right periphery and right verge list their two outer vertices in the opposite order
        /// to the left ones. Here the first vertex is base+1 and the second is base.
        /// </summary>
        public static int RightPeripheryOuterFirstVertexIndex(int clock) {
            return RightPeripheryBaseVertexIndex(clock) + 1;
        }
        public static int RightPeripheryOuterSecondVertexIndex(int clock) {
            return RightPeripheryBaseVertexIndex(clock);
        }
        public static int RightPeripheryInnerVertexIndex(int clock) {
            return RightPeripheryBaseVertexIndex(clock) + 2;
        }

        private static int LeftVergeBaseVertexIndex(int clock) {
            return EdgeIndex(clock) * 4 + 6 * 6;
        }
        public static int LeftVergeOuterFirstVertexIndex(int clock) {
            return LeftVergeBaseVertexIndex(clock);
        }
        public static int LeftVergeOuterSecondVertexIndex(int clock) {
            return LeftVergeBaseVertexIndex(clock) + 1;
        }
        public static int LeftVergeExteriorFirstVertexIndex(int clock) {
            return LeftVergeBaseVertexIndex(clock) + 1 + 1;
        }
        public static int LeftVergeExteriorSecondVertexIndex(int clock) {
            return LeftVergeBaseVertexIndex(clock) + 1 + 1 + 1;
        }

        private static int RightVergeBaseVertexIndex(int clock) {
            return EdgeIndex(clock) * 4 + 6 * 10;
        }
        public static int RightVergeOuterFirstVertexIndex(int clock) {
            return RightVergeBaseVertexIndex(clock) + 1;
        }
        public static int RightVergeOuterSecondVertexIndex(int clock) {
            return RightVergeBaseVertexIndex(clock);
        }
        public static int RightVergeExteriorFirstVertexIndex(int clock) {
            return RightVergeBaseVertexIndex(clock) + 2 + 1;
        }
        public static int RightVergeExteriorSecondVertexIndex(int clock) {
            return RightVergeBaseVertexIndex(clock) + 2;
        }

        /// <summary>
        /// Splits a vertex index into groups of five per edge and six edges per set. It keeps the
        /// set, turns the edge by three within it and reverses the order along the edge. For vertex
        /// 7: edge 1, set 0, position 2, UV edge 4, reversed position 2, so the result is 2 + 20 =
        /// 22.
        /// </summary>
        public static int CenterPeripheryUVIndex(int vertexIndex) {
            const int vertexCount = MeshUtility.VertexCountOnEdge;
            const int edgeCount = 6;
            int edgeIndex = vertexIndex / vertexCount;
            int setIndex = edgeIndex / edgeCount;
            int indexOnEdge = vertexIndex % vertexCount;
            int uvEdgeIndex = (edgeIndex + 3) % 6 + setIndex * edgeCount;
            int reversedIndex = vertexCount - indexOnEdge - 1;
            return reversedIndex + uvEdgeIndex * MeshUtility.VertexCountOnEdge;
        }

        /// <summary>
        /// Uses the same grouping without reversal and turns the edge by +2 within its set. For
        /// vertex 7, edge 1 becomes UV edge 3, so the result is 2 + 15 = 17.
        /// </summary>
        public static int LeftPeripheryUVIndex(int vertexIndex) {
            const int vertexCount = MeshUtility.VertexCountOnEdge;
            const int edgeCount = MeshUtility.EdgeCount;
            int edgeIndex = vertexIndex / vertexCount;
            int setIndex = edgeIndex / edgeCount;
            int indexOnEdge = vertexIndex % vertexCount;
            int uvEdgeIndex = (edgeIndex + 2) % 6 + setIndex * edgeCount;
            return indexOnEdge + uvEdgeIndex * MeshUtility.VertexCountOnEdge;
        }
        /// <summary>
        /// Adding 6 before the modulo turns the edge by -2 within its set. For vertex 7, edge 1
        /// becomes UV edge 5, giving 27. For vertex 37 (edge 7, set 1, position 2), the UV edge is
        /// (7 + 4) % 6 + 6 = 11, giving 57.
        /// </summary>
        public static int RightPeripheryUVIndex(int vertexIndex) {
            const int vertexCount = MeshUtility.VertexCountOnEdge;
            const int edgeCount = MeshUtility.EdgeCount;
            int edgeIndex = vertexIndex / vertexCount;
            int setIndex = edgeIndex / edgeCount;
            int indexOnEdge = vertexIndex % vertexCount;
            int uvEdgeIndex = (edgeIndex - 2 + 6) % 6 + setIndex * edgeCount;
            return indexOnEdge + uvEdgeIndex * MeshUtility.VertexCountOnEdge;
        }
        /// <summary>
        /// Built once on the first read from the left periphery outer first vertex of each of the
        /// six edges, which are 0, 3, 6, 9, 12 and 15.
        /// </summary>
        static int[] colliderVertexIndices;
        public static int[] ColliderVertexIndices {
            get {
                if (colliderVertexIndices != null) {
                    return colliderVertexIndices;
                }

                List<int> indices = new List<int>();
                foreach (int clock in EdgeClocks()) {
                    indices.Add(LeftPeripheryOuterFirstVertexIndex(clock));
                }
                colliderVertexIndices = indices.ToArray();
                return colliderVertexIndices;
            }
        }

        static int[] colliderTriangles;
        public static int[] ColliderTriangles {
            get {
                if (colliderTriangles != null) {
                    return colliderTriangles;
                }

                // The 54 entries hold 18 triangles: six for the fan below and twelve for the band
                // after it.
                colliderTriangles = new int[54];

                // Builds a fan from vertex 0 around a ring of vertices 1 to 6. The modulo closes
                // the ring, so i = 5 gives triangle (0, 6, 1).
                for (int i = 0; i < 6; ++i) {
                    var index = i * 3;
                    colliderTriangles[index] = 0;
                    colliderTriangles[index + 1] = i + 1;
                    colliderTriangles[index + 2] = (i + 1) % 6 + 1;
                }

                // Writes two triangles per side, starting at entry 18, to join ring 1 to 6 with a
                // second ring 7 to 12. For i = 5, entries 48 to 53 become (6, 12, 1) and (1, 12,
                // 7).
                for (int i = 0; i < 6; ++i) {
                    var index = (i * 2 + 6) * 3;
                    colliderTriangles[index] = i + 1;
                    colliderTriangles[index + 1] = i + 1 + 6;
                    colliderTriangles[index + 2] = (i + 1) % 6 + 1;

                    colliderTriangles[index + 3] = (i + 1) % 6 + 1;
                    colliderTriangles[index + 4] = i + 1 + 6;
                    colliderTriangles[index + 5] = (i + 1) % 6 + 1 + 6;
                }

                return colliderTriangles;
            }
        }
    }
}
