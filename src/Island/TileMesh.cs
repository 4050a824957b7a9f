/*
 * Holds a tile's model object with its MeshFilter, MeshRenderer, shared mesh and the main texture
 * of its first shared material. Init fills these from a given object. LoadAsync fills them from a
 * prefab that AssetDownloadManager loads for the path in the tile's TileStorage data. Both run the
 * same checks in the same order and stop after logging the first missing part, so the fields after
 * that point keep their previous values. OnDestroy only drops the references and does not destroy
 * the objects they point to.
 */
using Belretec.Common.Storage;
using AssetFileLoaders;
using System.Collections;
using Elrezo;
using UnityEngine;

namespace Belretec.Island {
    public class TileMesh : MonoBehaviour {
        public GameObject model3dObject;
        public Mesh mesh;
        public MeshFilter meshFilter;
        public MeshRenderer meshRenderer;
        public Texture groundTexture;

        void OnDestroy() {
            model3dObject = null;
            mesh = null;
            meshFilter = null;
            meshRenderer = null;
            groundTexture = null;
        }

        /// <summary>
        /// The given object is used as is, without instantiating it. sharedMesh and sharedMaterials
        /// are the assets shared by every renderer that uses them, so editing mesh here edits it
        /// for all of them.
        /// </summary>
        public void Init(GameObject prefab) {
            model3dObject = prefab;

            meshFilter = model3dObject.GetComponent<MeshFilter>();
            if (meshFilter == null) {
                Debug.LogError("cannot find tile filter: " + model3dObject.name);
                return;
            }
            meshRenderer = model3dObject.GetComponent<MeshRenderer>();
            if (meshRenderer == null) {
                Debug.LogError("cannot find tile renderer: " + model3dObject.name);
                return;
            }
            if (meshRenderer.sharedMaterials.Length <= 0) {
                Debug.LogError("mesh renderer does not have materials: " + model3dObject.name);
                return;
            }
            groundTexture = meshRenderer.sharedMaterials[0].mainTexture;
            mesh = meshFilter.sharedMesh;
            if (mesh == null) {
                Debug.LogError("missing mesh: " + model3dObject.name);
                return;
            }
        }

        IEnumerator LoadAsync(long tileId) {
            var tileDataOption = TileStorage.Instance.GetDataById(tileId);
            // A tile id with no TileStorage data ends the coroutine without requesting any load.
            if (tileDataOption.IsEmpty) {
                yield break;
            }
            var tileData = tileDataOption.Get();

            string modelPath = tileData.Tile3DPrefabPath;

#pragma warning disable 0618
            var loadModelEnumerator = AssetDownloadManager.Instance.LoadAsync<GameObject>(
                modelPath,
                (Option<GameObject> objOption) => {
                    // The callback writes straight into this component's fields, so they change
                    // only when the load completes and passes each check.
                    if (objOption.IsEmpty) {
                        Debug.LogError("cannot find tile prefab: " + tileId + ", " + modelPath);
                        return;
                    }

                    model3dObject = objOption.Get();

                    meshFilter = model3dObject.GetComponent<MeshFilter>();
                    if (meshFilter == null) {
                        Debug.LogError("cannot find tile filter: "
                            + tileId + ", " + modelPath);
                        return;
                    }
                    meshRenderer = model3dObject.GetComponent<MeshRenderer>();
                    if (meshRenderer == null) {
                        Debug.LogError("cannot find tile renderer: "
                            + tileId + ", " + modelPath);
                        return;
                    }
                    if (meshRenderer.sharedMaterials.Length <= 0) {
                        Debug.LogError("mesh renderer does not have materials: "
                            + tileId + ", " + modelPath);
                        return;
                    }
                    groundTexture = meshRenderer.sharedMaterials[0].mainTexture;
                    mesh = meshFilter.sharedMesh;
                    if (mesh == null) {
                        Debug.LogError("missing mesh: " + tileId + ", " + modelPath);
                        return;
                    }
                });
#pragma warning restore 0618
        }
    }
}
