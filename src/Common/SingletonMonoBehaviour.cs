/*
 * Finds, caches or creates one component of type T per loaded scene. GetInstance first checks a
 * per-scene dictionary and drops entries whose object has been destroyed. It then searches the
 * scene's objects, and finally creates a new GameObject holding T when T implements IAutoCreate.
 * The dictionary and the quitting flag are static, so each closed type T has its own pair shared
 * by all of its instances. OnDestroy removes the cached entry so the next lookup searches again,
 * and once any instance receives the application quit, lookups for that T return null.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Common
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        /// <summary>
        /// Created lazily by the first GetInstance call that passes the quitting and scene checks.
        /// </summary>
        private static Dictionary<Scene, T> instances;

        protected static bool isApplicationQuitting;

        protected static Dictionary<Scene, T> Instances => instances;

        /// <summary>
        /// シーンごとにインスタンスを取得する
        /// </summary>
        /// <param name="scenePath">シーン名</param>
        /// <returns>指定したシーンに配置したインスタンス</returns>
        public static T GetInstance(ScenePath scenePath)
        {
            // Resolves the path to a Scene and delegates, so the same validity and loaded checks
            // apply.
            return GetInstance(scenePath.GetScene());
        }

        /// <summary>
        /// シーンごとにインスタンスを取得する
        /// </summary>
        /// <param name="scene">シーン</param>
        /// <returns>指定したシーンに配置したインスタンス</returns>
        public static T GetInstance(Scene scene)
        {
            if (isApplicationQuitting)
            {
                Debug.LogWarning("Instance could not be obtained, because the application is quitting!");
                return null;
            }

            if (!scene.IsValid() || !scene.isLoaded)
            {
                Debug.LogError($"Instance could not be obtained, because the provided scene {scene.name} is invalid or not loaded!");
                return null;
            }

            if (instances == null)
            {
                instances = new Dictionary<Scene, T>();
            }

            if (instances.TryGetValue(scene, out var instance))
            {
                // Unity's overloaded comparison treats a destroyed object as null, so a stale
                // entry is removed and the search below runs instead.
                if(instance != null)
                {
                    return instance;
                }
                else
                {
                    instances.Remove(scene);
                }
            }

            // The search spans every loaded scene, so candidates from other scenes are skipped;
            // the first match in the requested scene is cached and any others are ignored.
            var instanceInScene = FindObjectsOfType<T>();
            foreach (var instanceInScene1 in instanceInScene)
            {
                if (instanceInScene1.gameObject.scene != scene)
                {
                    continue;
                }
                instance = instanceInScene1;
                instances.Add(scene, instance);
                return instance;
            }

            if (ShouldAutoCreate())
            {
                Debug.Log($"Create SingletonMonoBehaviour {typeof(T).Name} in scene {scene.name}");
                var gameObject = new GameObject();
                gameObject.name = typeof(T).Name;
                // A new GameObject is created in the active scene, so it is moved to keep it in
                // the scene that was asked for.
                SceneManager.MoveGameObjectToScene(gameObject, scene);
                instance = gameObject.AddComponent<T>();
                if (instance != null)
                {
                    instances.Add(scene, instance);
                    return instance;
                }
            }

            return null;
        }

        private static bool ShouldAutoCreate()
        {
            return typeof(IAutoCreate).IsAssignableFrom(typeof(T));
        }

        private void OnApplicationQuit()
        {
            isApplicationQuitting = true;
        }

        protected virtual void OnDestroy()
        {
            if (isApplicationQuitting)
            {
                return;
            }

            if (instances != null)
            {
                Debug.Log($"Removing SingletonMonoBehaviour instance {typeof(T).Name} for scene {gameObject.scene.name}");
                instances.Remove(gameObject.scene);
            }
        }
    }
}
