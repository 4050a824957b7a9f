/*
 * Wraps a LiteStorageKeeper whose factory instantiates a prefab as a child of a given parent and
 * returns its T component. Count and index lookup are passed straight through to that storage.
 */
using Elrezo;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belretec.Summon.UI
{
    /// <summary>
    /// MonoBehaviourの子に格納しつつ保持する
    /// </summary>
    public class ChildStorageKeeper<T> where T : Component
    {
        GameObject prefab;
        Transform  parent;

        public ChildStorageKeeper(GameObject buttonPrefab, Transform parent)
        {
            prefab = buttonPrefab;
            this.parent = parent;
            Storage = new LiteStorageKeeper<T>(CreateChild);
        }

        public LiteStorageKeeper<T> Storage { get; protected set; }

        public int Count
        {
            get { return Storage.Count; }
        }

        protected T CreateChild()
        {
            var child = Object.Instantiate(prefab);

            //親階層にこいつを入れる
            child.transform.SetParent(parent, false);
            // Scale is forced to one after parenting, so the child does not keep whatever local
            // scale the prefab carried.
            child.transform.localScale = new Vector3(1f, 1f, 1f);

            var result = child.GetComponent<T>();
            if (result != null)
            {
                return result;
            }

            // When the prefab has no T, one is added, so the factory still returns a T for such
            // prefabs.
            result = child.AddComponent<T>();
            return result;
        }

        public T GetItemByIndex(int index)
        {
            return Storage.GetItemByIndex(index);
        }
    }
}
