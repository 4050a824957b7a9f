/*
 * Sets a display tile's render layer from its client tile's layer: index 2 while Lifting, index 0
 * while Placing. A tile missing from ClientTileRepository is left as it is, and an unknown layer
 * is logged without changing anything.
 */
using UnityEngine;
using Belretec.Common;
using Elrezo;

namespace Belretec.Island
{
    /// <summary>
    /// DisplayTileLayerChecker
    /// </summary>
    public static class DisplayTileLayerChecker
    {
        public static void CheckLayer(DisplayTile displayTile)
        {
            Option<ClientTile> tileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(displayTile.OwnedTileId);
            if (tileOption.IsEmpty) {
                return;
            }

            ClientTile clientTile = tileOption.Get();

            switch (clientTile.Layer) {
            case ClientTileLayer.Lifting:
                SetLayer(2, displayTile.gameObject);
                break;
            case ClientTileLayer.Placing:
                SetLayer(0, displayTile.gameObject);
                break;
            default:
                Debug.LogError("undefined client tile layer");
                break;
            }
        }

        /// <summary>
        /// レイヤーを設定する
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="obj">設定先ゲームオブジェクト</param>
        private static void SetLayer(int layer, GameObject obj)
        {
            // Only the root object's layer is compared, so the children are updated only when the
            // root differs from the target layer.
            if (layer != obj.layer) {
                obj.SetLayerRecursively(layer);
            }
        }
    }
}
