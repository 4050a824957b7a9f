/*
 * Creates the whole-item image prefab from a fixed prefab path under the given parent and returns
 * its item builder.
 */
using Belretec.Common;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;

namespace Belretec.Item.UI
{
    public class ItemPartsInstantiater : PrefabInstantiater
    {
        private static string itemImagePrefabDir = $"Prefabs/Item/Parts/ItemImage/";

        public static ItemBuilder WholeItem(Transform parentTransform)
        {
            return Create<ItemBuilder>($"{itemImagePrefabDir}WholeItem", parentTransform);
        }
    }
}
