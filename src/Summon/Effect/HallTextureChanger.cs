/*
 * Loads a Resources prefab carrying this component, either normal or rare, and copies its
 * hallTexture into the _MainTex slot of both the hall and the inner-plate materials.
 */
using UnityEngine;

namespace Belretec.Summon.Effect {
    public class HallTextureChanger : MonoBehaviour {
        private const string texturePropertyName = "_MainTex";

        private const string NormalTextureContainerPath = "Prefabs/Summon/Parts/NormalHallTextureContainer";

        private const string RareTextureContainerPath = "Prefabs/Summon/Parts/RareHallTextureContainer";

        [SerializeField]
        private Texture hallTexture;

        public static void ChangeNormal(MeshRenderer hallRenderer, MeshRenderer innerPlateRenderer) {
            // Resources.Load returns the HallTextureChanger on the prefab asset, which is only
            // read here, not instantiated.
            var textureContainer = Resources.Load<HallTextureChanger>(NormalTextureContainerPath);
            textureContainer.SetTexture(hallRenderer);
            textureContainer.SetTexture(innerPlateRenderer);
        }

        public static void ChangeRare(MeshRenderer hallRenderer, MeshRenderer innerPlateRenderer) {
            var textureContainer = Resources.Load<HallTextureChanger>(RareTextureContainerPath);
            textureContainer.SetTexture(hallRenderer);
            textureContainer.SetTexture(innerPlateRenderer);
        }

        public void SetTexture(MeshRenderer renderer) {
            // Renderer.material gives this renderer its own material instance, so other renderers
            // sharing the material keep their texture.
            renderer.material.SetTexture(texturePropertyName, hallTexture);
        }
    }
}
