/*
 * Maps an experience item type, given as its integer value, to the experience it adds: 100, 500,
 * 2000 or 5000 for AddExp1 to AddExp4.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Item
{
    public static class ItemParameterConsts
    {
        public static long GetExperience(int itemType)
        {
            switch ((ItemType)itemType) {
            case ItemType.AddExp1:
                return 100;
            case ItemType.AddExp2:
                return 500;
            case ItemType.AddExp3:
                return 2000;
            case ItemType.AddExp4:
                return 5000;
            // Any other type logs a warning and still returns 100.
            default:
                Debug.LogWarning("unexpected itemType");
                return 100;
            }
        }

    }

}
