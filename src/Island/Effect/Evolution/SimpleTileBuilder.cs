/*
 * Builds one tile visual under a given parent. Init reparents the builder and runs a load of the
 * tile's model from the path stored in tile storage. When that coroutine ends, Init instantiates
 * the model and the tile base as children and then sets IsBuilt. Callers poll IsBuilt to learn
 * that the build step is over.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using AssetFileLoaders;
using UnityEngine;

namespace Belretec.Island.Effect.Evolution
{
    public class SimpleTileBuilder : MonoBehaviour
    {
        /// <summary>
        /// Prefab set by LoadAssetAsync; it stays null if the tile id or the asset is not found.
        /// </summary>
        private GameObject model3dObject;
        /// <summary>
        /// MeshRendererを変更するので、残しておく
        /// </summary>
        private MeshRenderer mesh;

        private bool isBuilt;

        public bool IsBuilt => isBuilt;
        public MeshRenderer MeshRenderer => mesh;

        public void Init(long tileId, GameObject parent)
        {
            // With worldPositionStays false, the builder keeps its local values relative to the
            // new parent rather than its world placement.
            transform.SetParent(parent.transform, worldPositionStays: false);
            // The callback also runs when loading failed or found no data; model3dObject then
            // stays null and no tile object is instantiated.
            CoroutineRunner.Instance.SafeStartCoroutine(LoadAssetAsync(tileId), () => {
                if (model3dObject != null)
                {
                    InstantiateTileObject();
                }
                isBuilt = true;
            });
        }
        
        private void InstantiateTileBase(GameObject parentObject)
        {
            // The tile base comes from the IslandAssets singleton of this object's scene and is
            // set to unit scale before parenting.
            var tilePrefab = Instantiate(SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).tileBase);
            tilePrefab.transform.localScale = Vector3.one;
            tilePrefab.transform.SetParent(transform, worldPositionStays: false);
        }

        private void InstantiateTileObject()
        {
            var tempTileObject = Instantiate(model3dObject);
            tempTileObject.transform.SetParent(transform, worldPositionStays: false);
            tempTileObject.transform.localPosition = Vector3.zero;
            // Keeps the model root's MeshRenderer for the MeshRenderer property; this is null if
            // the root has none.
            mesh = tempTileObject.GetComponent<MeshRenderer>();
            InstantiateTileBase(gameObject);
        }

        private IEnumerator LoadAssetAsync(long tileId)
        {
            var tileStorageOpt = TileStorage.Instance.GetDataById(tileId);

            // Unknown tile id: ends without setting a model.
            if (tileStorageOpt.IsEmpty)
            {
                yield break ;
            }

            var tileStorage = tileStorageOpt.Get();
            var modelPath = tileStorage.Tile3DPrefabPath;
            var loadModelEnumerator = AssetDownloadManager.Instance.LoadAsync<GameObject>(modelPath, objOption =>
            {
                if (objOption.IsEmpty)
                {
                    Debug.LogError("cannot find tile prefab: " + tileId + ", " + modelPath);
                    return;
                }

                model3dObject = objOption.Get();
            });
            // Waits for the download coroutine, so the Init callback already sees model3dObject
            // set when it runs.
            yield return CoroutineRunner.Instance.SafeStartCoroutine(loadModelEnumerator);
        }
    }
}
