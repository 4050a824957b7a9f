// Stand-in for the engine's Instantiate (UnityEngine): copies a GameObject hierarchy with its components' fields, pointing references inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var scene = parent != null ? parent.gameObject.sceneData : SceneManagement.SceneManager.ActiveSceneData();
            var rootCopy = CreateHierarchy(sourceGo, scene, map);
            rootCopy.name = sourceGo.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);

            var t = rootCopy.transform;
            if (parent != null)
            {
                var worldPos = sourceGo.transform.position;
                var worldRot = sourceGo.transform.rotation;
                scene.roots.Remove(rootCopy);
                t.parentValue = parent;
                parent.children.Add(t);
                if (worldPositionStays) { t.position = worldPos; t.rotation = worldRot; }
            }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;

            if (rootCopy.activeInHierarchy) rootCopy.ActivationChanged(true);
            return original is GameObject ? (Object)rootCopy : (Object)map[original];
        }

        static GameObject CreateHierarchy(GameObject source, SceneManagement.SceneData scene, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, scene, source.transform is RectTransform);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocalFrom(source.transform);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CreateHierarchy(child.gameObject, scene, map);
                scene.roots.Remove(childCopy);
                childCopy.transform.parentValue = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly HashSet<string> engineState = new HashSet<string> { "owner", "awoken", "started", "destroyed", "coroutines", "instanceId" };

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(GameObject))) continue;
                    if ((t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) && engineState.Contains(f.Name)) continue;
                    if (f.IsInitOnly && t.Assembly == typeof(Object).Assembly) continue;
                    yield return f;
                }
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(source.GetType()))
            {
                // The engine copies what it serializes: public or [SerializeField] fields of scripts, and the state of its own components.
                bool engineField = f.DeclaringType.Assembly == typeof(Object).Assembly;
                if (!engineField && (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            object mapped;
            if (map.TryGetValue(value, out mapped)) return mapped;
            // A delegate in a copied field stays shared with the original here, and past nesting
            // depth 8 the original object is shared rather than copied; Unity serializes no
            // delegates and stops at its own depth limit.
            if (value is Object || value is Delegate || depth > 8) return value;
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (value is UnityEventBase)
            {
                var fresh = Activator.CreateInstance(type, true);
                ((UnityEventBase)fresh).CopyPersistentFrom((UnityEventBase)value);
                return fresh;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsSerializable && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                && !(value is IEnumerable))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other type, such as a dictionary, is shared with the original here; Unity does
            // not serialize such types, so its copy keeps the value its own construction gave the
            // field.
            return value;
        }

        sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
