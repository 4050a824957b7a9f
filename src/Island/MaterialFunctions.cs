/*
 * Each public method turns one part of the tile mesh into a material slot index through
 * MeshUtility, by the edge's clock where there is one, and hands it to SetMaterial, which looks it
 * up among the computed ground materials. The materials array is changed slot by slot and is never
 * replaced or resized.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// Puts the ground material that GroundMaterialManager computed for each part of a tile mesh
    /// (main ground, the three peripheries and three verges of every edge, and every corner) into
    /// that part's material slot. The vertex weights and uv sets keep the values they start with:
    /// the main tile's texture.
    /// </summary>
    public static class MaterialFunctions
    {
        /// <summary>
        /// The main ground covers the whole tile, so its slot index needs no clock.
        /// </summary>
        public static void SetMainGroundMaterial(Dictionary<int, GroundMaterial> groundMaterials, Vicinity vicinity,
            ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.MainGroundMaterialIndex(), groundMaterials, materials);
        }

        /// <summary>
        /// The clock names the edge; the centre, left and right peripheries of that edge each map
        /// to their own slot.
        /// </summary>
        public static void SetCenterPeripheryMaterial(int clock, Dictionary<int, GroundMaterial> groundMaterials,
            Vicinity vicinity, ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.CenterPeripheryMaterialIndex(clock), groundMaterials, materials);
        }

        public static void SetLeftPeripheryMaterial(int clock, Dictionary<int, GroundMaterial> groundMaterials,
            Vicinity vicinity, ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.LeftPeripheryMaterialIndex(clock), groundMaterials, materials);
        }

        public static void SetRightPeripheryMaterial(int clock, Dictionary<int, GroundMaterial> groundMaterials,
            Vicinity vicinity, ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.RightPeripheryMaterialIndex(clock), groundMaterials, materials);
        }

        /// <summary>
        /// Verges follow the same pattern as peripheries: one slot per side of each edge, chosen by
        /// clock.
        /// </summary>
        public static void SetCenterVergeMaterial(int clock, Dictionary<int, GroundMaterial> groundMaterials,
            Vicinity vicinity, ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.CenterVergeMaterialIndex(clock), groundMaterials, materials);
        }

        public static void SetLeftVergeMaterial(int clock, Dictionary<int, GroundMaterial> groundMaterials,
            Vicinity vicinity, ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.LeftVergeMaterialIndex(clock), groundMaterials, materials);
        }

        public static void SetRightVergeMaterial(int clock, Dictionary<int, GroundMaterial> groundMaterials,
            Vicinity vicinity, ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.RightVergeMaterialIndex(clock), groundMaterials, materials);
        }

        /// <summary>
        /// A corner is also chosen by clock, giving one slot per corner.
        /// </summary>
        public static void SetCornerVergeMaterial(int clock, Dictionary<int, GroundMaterial> groundMaterials,
            Vicinity vicinity, ref Material[] materials, ref Vector2[][] uvs, ref Color32[] colors)
        {
            SetMaterial(MeshUtility.CornerVergeMaterialIndex(clock), groundMaterials, materials);
        }

        /// <summary>
        /// A slot without a computed material is left as it is.
        /// </summary>
        private static void SetMaterial(int index, Dictionary<int, GroundMaterial> groundMaterials, Material[] materials)
        {
            GroundMaterial groundMaterial;
            // Example: if the dictionary holds only the main ground index, every periphery, verge
            // and corner call leaves its slot unchanged and only the main slot is replaced.
            if (groundMaterials.TryGetValue(index, out groundMaterial))
            {
                // The index is both the dictionary key and the array position, so every key looked
                // up must lie within the materials array; a key beyond its length throws.
                materials[index] = groundMaterial.Material;
            }
        }
    }
}
