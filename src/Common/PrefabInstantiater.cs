/*
 * Creates UI objects under a parent transform and returns the requested component. Prefabs are
 * loaded from Resources or through the asset download manager. Each clone is reparented with
 * worldPositionStays false, so it keeps the prefab's local layout. The Resources path runs through
 * CreateByComponent, while the asset-bundle path hands the loaded GameObject to the Create
 * overload that takes a GameObject. Failures are logged and yield null. It also builds empty
 * RectTransforms, either sized or stretched to fill the parent, and lays out prefab copies in a
 * row or column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common
{
    public class PrefabInstantiater
    {
        /// <summary>
        /// Returns the coroutine from LoadAsync, so the caller must run it, for example with
        /// StartCoroutine. onLoaded is invoked only when the load yields a value; otherwise it is
        /// never called. It can still receive null if the clone fails or lacks a T component.
        /// </summary>
        public static IEnumerator CreateFromAssetBundleAsync<T>(string prefabPath, Transform parentTransform, Action<T> onLoaded) where T : class
        {
            return OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<GameObject>(prefabPath,
                (prefabOption) =>
                {
                    if (prefabOption.IsDefined)
                    {
                        onLoaded(Create<T>(prefabOption.Get(), parentTransform));
                    }
                });
        }
        public static T Create<T>(string prefabPath, Transform parentTransform) where T : Component
        {
            // The path is relative to a Resources folder and has no extension. A missing asset is
            // logged and gives null instead of throwing.
            T prefab = Resources.Load<T>(prefabPath);
            if (prefab == null)
            {
                Debug.LogError("cannot find prefab: " + prefabPath);
                return null;
            }
            return CreateByComponent(prefab, parentTransform);
        }

        public static T Create<T>(GameObject original, Transform parentTransform) where T : class
        {
            GameObject res = UnityEngine.Object.Instantiate(original);
            if (res == null)
            {
                Debug.LogError("cannot instantiate: " + typeof(T).Name);
                return null;
            }

            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // new parent instead of preserving world placement. UI layout depends on this.
            res.transform.SetParent(parentTransform, false);
            // If the prefab has no T component, this returns null while the clone stays in the
            // scene.
            return res.GetComponent<T>();
        }
        public static T CreateByComponent<T>(T original, Transform parentTransform) where T : Component
        {
            var res = UnityEngine.Object.Instantiate(original);
            if (res == null)
            {
                Debug.LogError("cannot instantiate: " + typeof(T).Name);
                return null;
            }

            res.transform.SetParent(parentTransform, false);
            return res;
        }
        /// <summary>
        /// The parent is set before the RectTransform is added. Adding a RectTransform replaces the
        /// plain Transform the new GameObject starts with.
        /// </summary>
        private static RectTransform CreateSimpleEmptyObject(Transform parentTransform, string name)
        {
            var obj = new GameObject();
            obj.transform.SetParent(parentTransform, false);
            obj.name = name;

            var rect = obj.AddComponent<RectTransform>();
            return rect;
        }
        public static RectTransform CreateEmptyObject(float width, float height, Transform parentTransform, string name = "Empty")
        {
            var rect = CreateSimpleEmptyObject(parentTransform, name);

            // Sets the size along each axis relative to the current anchors, so a 100 by 50 call
            // yields a 100 by 50 rect whatever the parent size.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            return rect;
        }
        public static RectTransform CreateEmptyObject(Transform parentTransform, string name = "Empty")
        {
            var rect = CreateSimpleEmptyObject(parentTransform, name);
            // Anchors from (0,0) to (1,1) with zero offsets stretch the rect to exactly cover the
            // parent, and it follows later parent resizes.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            return rect;
        }
        public enum Axis
        {
            Horizontal,
            Vertical
        }
        /// <summary>
        /// Cycles through prefabs by index, so count may exceed the list size. With prefabs A and
        /// B, count 3, Horizontal, elementSize 50 and offset 10, it places A, B, A at x = 10, 60,
        /// 110 with y = 0. An empty list makes i % length throw when count &gt; 0.
        /// </summary>
        public static void TilePrefab(List<GameObject> prefabs, RectTransform parentTransform, Axis axis, int count, float elementSize, float offset)
        {
            float offsetX = 0f, offsetY = 0f;
            float addX = 0f, addY = 0f;
            if (axis == Axis.Horizontal)
            {
                addX = elementSize;
                offsetX = offset;
            }
            else
            {
                addY = elementSize;
                offsetY = offset;
            }

            int length = prefabs.Count;
            for (int i = 0; i < count; i++)
            {
                // タイル状の敷き詰め
                var prefab = prefabs[i % length];
                var go = UnityEngine.Object.Instantiate(prefab);
                var rectTransform = go.GetComponent<RectTransform>();
                if (rectTransform == null)
                {
                    Debug.LogWarning("There is no RectTransform in prefab");
                    // The loop index still advances, so a skipped prefab leaves a gap of
                    // elementSize in the sequence.
                    continue;
                }

                rectTransform.SetParent(parentTransform, false);
                // Only the chosen axis gets the offset and step; the other coordinate stays 0.
                rectTransform.anchoredPosition = new Vector2(offsetX + addX * i, offsetY + addY * i);
            }
        }
    }
}
