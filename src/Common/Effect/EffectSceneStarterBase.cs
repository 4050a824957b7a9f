/*
 * Loads a prefab asynchronously from a path the subclass supplies and instantiates it under a
 * configured parent. Load must be called first. Init then polls each frame until the load callback
 * stores a result, and it instantiates only if the option holds a value.
 */
using System.Collections;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;


namespace Belretec.Common.Effect
{
    public abstract class EffectSceneStarterBase : MonoBehaviour
    {
        [SerializeField]
        private Transform parentTransform;

        /// <summary>
        /// Null means the load has not reported yet; an Option without a value means the load
        /// returned nothing, and Init then creates nothing.
        /// </summary>
        protected Option<GameObject> loadedPrefab;

        /// <summary>
        /// プレハブのパスを取得する
        /// </summary>
        protected abstract string GetPrefabPath();

        /// <summary>
        /// ロードを開始する
        /// </summary>
        public void Load()
        {
            StartCoroutine(AssetDownloadManager.Instance.LoadAsync<GameObject>(
                GetPrefabPath(),
                prefabOption =>
                {
                    loadedPrefab = prefabOption;
                }));
        }

        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        public IEnumerator Init()
        {
            while (loadedPrefab == null)
            {
                yield return null;
            }

            if (loadedPrefab.IsDefined)
            {
                var instance = Instantiate(loadedPrefab.Get());
                instance.transform.SetParent(parentTransform);
                // SetParent keeps the world position by default, so the local position is zeroed
                // afterwards to put the instance at the parent's origin.
                instance.transform.localPosition = Vector3.zero;
            }
        }
    }
}
