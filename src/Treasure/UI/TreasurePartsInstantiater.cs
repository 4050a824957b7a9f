/*
 * Loads the TreasureImage prefab from Resources under Prefabs/Treasure/Parts/ and instantiates it
 * under the given parent, or returns null if it is missing.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Treasure;
using Elrezo;
using Elrezo.Extensions;
using UnityEngine;

namespace Belretec.Treasure.UI
{
    public class TreasurePartsInstantiater : PrefabInstantiater
    {
        private static string treasureImagePrefabDir = "Prefabs/Treasure/Parts/";

        public static TreasureImage TreasureImage(Transform parentTransform)
        {
            return Create<TreasureImage>(treasureImagePrefabDir + "TreasureImage", parentTransform);
        }
    }
}
