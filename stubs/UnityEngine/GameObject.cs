// Stand-in for the engine's GameObject (UnityEngine): holds components and a Transform, activates them and runs their Awake/OnEnable/OnDisable/OnDestroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> AllGameObjects = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        bool activeSelfValue = true;
        Transform transformValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            AllGameObjects.Add(this);
            sceneData = SceneManager.ActiveSceneData();
            sceneData.roots.Add(this);
            transformValue = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transformValue);
            foreach (var type in components) if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        internal GameObject(string name, SceneData scene, bool rect)
        {
            this.name = name;
            tag = "Untagged";
            AllGameObjects.Add(this);
            sceneData = scene;
            sceneData.roots.Add(this);
            transformValue = rect ? new RectTransform() : new Transform();
            Attach(transformValue);
        }

        public Transform transform { get { return transformValue; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; }

        public Scene scene { get { return new Scene(sceneData); } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = transformValue; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool before = activeInHierarchy;
            activeSelfValue = value;
            bool after = activeInHierarchy;
            if (before != after) ActivationChanged(after);
        }

        internal void SetActiveSilently(bool value) { activeSelfValue = value; }

        // Calls OnEnable (and Awake on first activation) or OnDisable through this object and its children.
        internal void ActivationChanged(bool nowActive)
        {
            if (nowActive)
            {
                foreach (var c in components.ToArray()) if (!c.awoken && !c.destroyed) { c.awoken = true; Lifecycle.Call(c, "Awake"); }
                foreach (var c in components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b != null && !b.destroyed && b.enabled && activeInHierarchy) b.CallEnable();
                }
            }
            else
            {
                foreach (var c in components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b != null && !b.destroyed && b.enabled && b.awoken) b.CallDisable();
                    (c as MonoBehaviour)?.StopCoroutinesOnDeactivate();
                }
            }
            foreach (var child in transformValue.children.ToArray())
                if (child.gameObject.activeSelfValue) child.gameObject.ActivationChanged(nowActive);
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transformValue is RectTransform)) ReplaceTransform();
                return transformValue;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add component of type " + componentType.Name + " to '" + name + "'.");
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (required != null && GetComponent(required) == null) AddComponent(required);
            if (typeof(UnityEngine.UI.Graphic).IsAssignableFrom(componentType) || typeof(RectTransform).IsAssignableFrom(componentType)) ReplaceTransform();
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (activeInHierarchy)
            {
                component.awoken = true;
                Lifecycle.Call(component, "Awake");
                var b = component as Behaviour;
                if (b != null && !b.destroyed && b.enabled && activeInHierarchy) b.CallEnable();
            }
            return component;
        }

        void ReplaceTransform()
        {
            if (transformValue is RectTransform) return;
            var old = transformValue;
            var rect = new RectTransform();
            rect.localPositionValue = old.localPositionValue;
            rect.localRotationValue = old.localRotationValue;
            rect.localScaleValue = old.localScaleValue;
            rect.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rect;
            foreach (var child in old.children) { child.parentValue = rect; rect.children.Add(child); }
            components[components.IndexOf(old)] = rect;
            rect.owner = this;
            rect.awoken = true;
            old.destroyed = true;
            transformValue = rect;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transformValue.children.ToArray())
                foreach (var go in child.gameObject.SelfAndDescendants(includeInactive)) yield return go;
        }

        IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = transformValue; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in SelfAndDescendants(includeInactive))
            {
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return SelfAndDescendants(includeInactive).SelectMany(go => go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            foreach (var go in SelfAndAncestors(false))
            {
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                var first = path.Split('/')[0];
                foreach (var root in AllGameObjects.Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
                {
                    var found = path == first ? root.transform : root.transform.Find(path.Substring(first.Length + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return AllGameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal void DestroyGameObject()
        {
            if (destroyed) return;
            foreach (var child in transformValue.children.ToArray()) child.gameObject.DestroyGameObject();
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToArray())
            {
                var b = c as Behaviour;
                if (wasActive && b != null && b.enabled && b.awoken && !b.destroyed) b.CallDisable();
            }
            foreach (var c in components.ToArray())
            {
                if (c.awoken && !c.destroyed && !(c is Transform)) Lifecycle.Call(c, "OnDestroy");
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            var parent = transformValue.parentValue;
            if (parent != null) parent.children.Remove(transformValue);
            transformValue.parentValue = null;
            sceneData.roots.Remove(this);
            AllGameObjects.Remove(this);
        }
    }
}
