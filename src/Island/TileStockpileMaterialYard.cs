/*
 * Turns textures loaded through AssetBundleYard into materials by copying baseMaterial and setting
 * the copy's main texture, and destroys that copy on release. Instance is looked up through
 * OneSceneSingletonMonoBehaviourInstanceGetter.
 */
using Belretec.Common;
using Belretec.Common.AssetBundleYard;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island {
    public class TileStockpileMaterialYard : AssetBundleYard<TileStockpileMaterialYard,
        Texture, Material, Dictionary<string, Material>>,
        IIslandSingletonMonoBehaviour {

        [SerializeField]
        private Material baseMaterial;

        public static TileStockpileMaterialYard Instance
        {
            get
            {
                return OneSceneSingletonMonoBehaviourInstanceGetter<TileStockpileMaterialYard>
                    .GetInstance();
            }
        }

        protected override Material ConvertObject(Texture texture) {
            Material material = Instantiate(baseMaterial);

            // When the copy is null, the error is logged and null is returned as the material.
            if (material == null) {
                Debug.LogError("cannot instantiate base material");
                return material;
            }
            material.mainTexture = texture;
            return material;
        }

        /// <summary>
        /// Destroys the material copy made for this path.
        /// </summary>
        protected override void ReleaseBundle(string path, Material material) {
            if (material != null) {
                Destroy(material);
            }
        }
    }
}
