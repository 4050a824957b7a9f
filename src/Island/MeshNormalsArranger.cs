using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// Brings a tile mesh's normals in line with its vertices once MeshVerticesArranger has moved
    /// them toward the neighbours.
    /// </summary>
    public static class MeshNormalsArranger
    {
        public static void ChangeNormals(ref Mesh mesh)
        {
            mesh.RecalculateNormals();
        }
    }
}
