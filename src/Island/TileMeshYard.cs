/*
 * Loads each tile's 3D prefab from asset bundles through the AssetBundleYard base. A tile id is
 * turned into a prefab path from TileStorage data, and each loaded GameObject is wrapped in a
 * TileMesh component added to this yard's own GameObject. When a bundle is released, that wrapper
 * component is destroyed.
 */
using Belretec.Common.AssetBundleYard;
using Belretec.Common.Storage;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    public class TileMeshYard : AssetBundleYard<TileMeshYard, long, GameObject, TileMesh, Dictionary<string, TileMesh>>, IIslandSingletonMonoBehaviour
    {
        #region インスタンス取得
        /// <summary>
        /// インスタンスを取得
        /// </summary>
        public static TileMeshYard Instance
        {
            get
            {
                // The instance is fetched through the one-per-scene getter instead of being stored
                // here.
                return Common.OneSceneSingletonMonoBehaviourInstanceGetter<TileMeshYard>.GetInstance();
            }
        }

        #endregion

        /// <summary>
        /// 島ブロックイドから島Prefabへのパスを取得
        /// key: tileId
        /// value: path
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected override string ConvertKeyToPath(long key)
        {
            Option<TileData> option_tileData = TileStorage.Instance.GetDataById(key);

            if (option_tileData.IsEmpty)
            {
                Debug.LogError("cannot find tile data: " + key);
                // An unknown tile id is logged and gives an empty path.
                return string.Empty;
            }

            // The path comes from Tile3DPrefabPath in the tile's stored data.
            return option_tileData.Get().Tile3DPrefabPath;
        }

        /// <summary>
        /// Convert prefab to TileMesh component.
        /// </summary>
        /// <param name="objFrom"></param>
        /// <returns></returns>
        protected override TileMesh ConvertObject(GameObject objFrom)
        {
            // A new TileMesh is added to the yard's GameObject for every converted prefab, and
            // Init takes the prefab.
            var tileMesh = this.gameObject.AddComponent<TileMesh>();

            tileMesh.Init(objFrom);

            return tileMesh;
        }

        /// <summary>
        /// release script component.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="objTo"></param>
        protected override void ReleaseBundle(string path, TileMesh objTo)
        {
            // Only the wrapper component is destroyed; its GameObject, the yard, stays.
            Object.Destroy(objTo);
        }
    }
}
