/*
 * Loads each tile's node prefab from asset bundles, the same way TileMeshYard loads meshes, but
 * from TileNodesPrefabPath. The TileNodes component already on the loaded prefab is returned
 * instead of a new component being added, so release has nothing to destroy.
 */
using Belretec.Common.AssetBundleYard;
using Belretec.Common.Storage;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    public class TileNodesYard : AssetBundleYard<TileNodesYard, long, GameObject, TileNodes, Dictionary<string, TileNodes>>, IIslandSingletonMonoBehaviour
    {
        #region インスタンス取得

        /// <summary>
        /// インスタンスを取得
        /// </summary>
        public static TileNodesYard Instance
        {
            get
            {
                return Common.OneSceneSingletonMonoBehaviourInstanceGetter<TileNodesYard>.GetInstance();
            }
        }

        #endregion

        protected override string ConvertKeyToPath(long key)
        {
            Option<TileData> option_tileData = TileStorage.Instance.GetDataById(key);

            if (option_tileData.IsEmpty)
            {
                Debug.LogError("cannot find tile data: " + key);
                // An unknown tile id is logged and gives an empty path.
                return string.Empty;
            }

            return option_tileData.Get().TileNodesPrefabPath;
        }

        protected override TileNodes ConvertObject(GameObject objFrom)
        {
            if (objFrom == null)
            {
                // A null prefab gives a null result.
                return null;
            }

            // GetComponent returns null when the prefab has no TileNodes.
            return objFrom.GetComponent<TileNodes>();
        }

        /// <summary>
        /// Nothing is destroyed because this yard created no component when converting.
        /// </summary>
        protected override void ReleaseBundle(string path, TileNodes objTo)
        {

        }
    }
}
