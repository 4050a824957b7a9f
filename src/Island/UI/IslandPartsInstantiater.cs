/*
 * Creates a WholeTileBuilder under the parent from one fixed prefab path; unlike the card parts
 * factory, there is no singleton prefab override.
 */
using Belretec.Common;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;

namespace Belretec.Island.UI
{
    public class IslandPartsInstantiater : PrefabInstantiater
    {
        private static string tileImagePrefabDir = "Prefabs/Island/Parts/TileImage/";

        public static WholeTileBuilder WholeTile(Transform parentTransform) {
            return Create<WholeTileBuilder>(tileImagePrefabDir + "WholeTile", parentTransform);
        }
    }
}
