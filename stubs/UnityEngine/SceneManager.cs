// Stand-in for the engine's scene management (UnityEngine.SceneManagement): a list of scenes by name; loading one makes an empty scene and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int nextHandle = 1;

        internal readonly int handle = nextHandle++;
        internal readonly string name;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool isLoaded;

        internal SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        internal SceneData Data { get { return data; } }

        public string name { get { return data == null ? null : data.name; } }
        public string path { get { return data == null ? "" : "Assets/Scenes/" + data.name + ".unity"; } }
        /// <summary>
        /// Always -1 here; the engine gives the scene's position in the build settings and uses -1
        /// only for scenes outside them.
        /// </summary>
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public int rootCount { get { return data == null ? 0 : data.roots.Count; } }
        public int handle { get { return data == null ? 0 : data.handle; } }

        public bool IsValid() { return data != null && SceneManager.scenes.Contains(data) || data != null && data == SceneManager.dontDestroyOnLoad; }

        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.Where(g => !g.destroyed).ToArray(); }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).data == data; }
        public override int GetHashCode() { return data == null ? 0 : data.handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly SceneData dontDestroyOnLoad = new SceneData("DontDestroyOnLoad") { isLoaded = true };
        static SceneData active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return scenes.Count; } }

        internal static SceneData ActiveSceneData()
        {
            if (active == null || !scenes.Contains(active))
            {
                active = scenes.FirstOrDefault();
                if (active == null) { active = new SceneData("") { isLoaded = true }; scenes.Add(active); }
            }
            return active;
        }

        public static Scene GetActiveScene() { return new Scene(ActiveSceneData()); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.Data == null || !scene.isLoaded || !scenes.Contains(scene.Data)) return false;
            var previous = active;
            active = scene.Data;
            if (previous != active) activeSceneChanged?.Invoke(new Scene(previous), scene);
            return true;
        }

        public static Scene GetSceneAt(int index) { return new Scene(scenes[index]); }

        public static Scene GetSceneByName(string name) { return new Scene(scenes.FirstOrDefault(s => s.name == name)); }

        public static Scene GetSceneByPath(string scenePath) { return new Scene(scenes.FirstOrDefault(s => new Scene(s).path == scenePath)); }

        /// <summary>Makes an empty loaded scene by that name, as a host does for its first scene.</summary>
        public static Scene CreateScene(string sceneName)
        {
            if (scenes.Any(s => s.name == sceneName)) throw new ArgumentException("A scene named '" + sceneName + "' already exists.");
            var data = new SceneData(sceneName) { isLoaded = true };
            scenes.Add(data);
            return new Scene(data);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>
        /// Runs at once and makes an empty scene under any name; the engine finishes loading on the
        /// next frame, fills the scene from its asset and logs an error for a scene not in the
        /// build.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Activate(Load(sceneName, mode), mode); }

        /// <summary>
        /// Builds a name from the index instead of looking the scene up in the build settings as
        /// the engine does.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { LoadScene("Scene" + sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            SceneData data = null;
            AsyncOperation operation = null;
            operation = new AsyncOperation(() => operation.allowSceneActivation, () => { data = Load(sceneName, mode); Activate(data, mode); });
            return operation;
        }

        static SceneData Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToArray()) Unload(s);
            var data = new SceneData(sceneName);
            scenes.Add(data);
            return data;
        }

        static void Activate(SceneData data, LoadSceneMode mode)
        {
            data.isLoaded = true;
            if (mode == LoadSceneMode.Single || active == null || !scenes.Contains(active)) { active = data; Time.LevelLoaded(); }
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        static void Unload(SceneData data)
        {
            foreach (var go in data.roots.ToArray()) Object.DestroyNow(go);
            scenes.Remove(data);
            data.isLoaded = false;
            if (active == data) active = null;
            sceneUnloaded?.Invoke(new Scene(data));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.Data == null || !scenes.Contains(scene.Data)) return null;
            var data = scene.Data;
            // Unloads any listed scene, including the last one; the engine does not unload the
            // last loaded scene and returns null for it.
            return new AsyncOperation(() => true, () => Unload(data));
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) { return UnloadScene(GetSceneByName(sceneName)); }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene)
        {
            if (scene.Data == null || !scenes.Contains(scene.Data)) return false;
            Unload(scene.Data);
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || scene.Data == null) throw new ArgumentException("Invalid GameObject or scene.");
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            MoveRoot(go, scene.Data);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root) { MoveRoot(root, dontDestroyOnLoad); }

        static void MoveRoot(GameObject go, SceneData target)
        {
            go.sceneData.roots.Remove(go);
            target.roots.Add(go);
            SetScene(go, target);
        }

        static void SetScene(GameObject go, SceneData target)
        {
            go.sceneData = target;
            foreach (var child in go.transform.children) SetScene(child.gameObject, target);
        }
    }
}
