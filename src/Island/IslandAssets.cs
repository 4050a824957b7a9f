/*
 * Holds references to the tile prefab, tile builders and visual effects, which island code reads
 * through the singleton instance; each field stays null unless it is assigned on the component in
 * the scene.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Island
{
    public class IslandAssets : SingletonMonoBehaviour<IslandAssets>
    {
        [SerializeField]
        public GameObject tileBase = null;

        [SerializeField]
        public TileResponder tileCollider = null;

        [SerializeField]
        public TileStockpileBuilder tileStockpile = null;

        [SerializeField]
        public TilePickResultBuilder tilePickResult = null;

        [SerializeField]
        public UpgradedEffect upgradedEffect = null;

        [SerializeField]
        public UpgradedEffect upgradedEffectOnCoreCastle = null;

        [SerializeField]
        public GameObject connectionEffect = null;

        [SerializeField]
        public GameObject disconnectionEffect = null;

        [SerializeField]
        public GameObject pickResultVanishingEffect = null;

        [SerializeField]
        public GameObject tileVanishingEffect = null;
    }
}
