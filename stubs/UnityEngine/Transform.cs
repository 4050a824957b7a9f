// Stand-in for the engine's Transform and RectTransform (UnityEngine): position, rotation and scale in a parent/child hierarchy, and UI rectangles.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public bool hasChanged { get; set; }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; Changed(); }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; Changed(); }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; Changed(); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Multiplies scales axis by axis and ignores rotation; the engine's lossyScale takes
            // rotated parents into account, so the two differ when a parent is both rotated and
            // scaled unevenly.
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentValue != null) t = t.parentValue;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            for (var t = p; t != null; t = t.parentValue)
                if (t == this) { Debug.LogError("Can't set a transform as its own descendant."); return; }
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            var worldPos = position;
            var worldRot = rotation;
            var worldScale = lossyScale;
            if (parentValue != null) parentValue.children.Remove(this);
            else go.sceneData.roots.Remove(go);
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
                MoveToScene(go, p.gameObject.sceneData);
            }
            else
            {
                go.sceneData.roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Changed();
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) go.ActivationChanged(nowActive);
            Lifecycle.Call(go.transform, "OnTransformParentChanged");
            foreach (var b in go.GetComponents<MonoBehaviour>()) if (b.awoken) Lifecycle.Call(b, "OnTransformParentChanged");
        }

        static void MoveToScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (var child in go.transform.children) MoveToScene(child.gameObject, scene);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public int GetSiblingIndex() { return parentValue == null ? gameObject.sceneData.roots.IndexOf(gameObject) : parentValue.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // Roots are left where they are here; the engine also reorders a root among the
            // scene's root objects.
            if (parentValue == null) return;
            var list = parentValue.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var child in t.children) if (child.name == part) { next = child; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = rotationLocalToWorld(Vector3.Scale(localScaleValue, p)) + localPositionValue;
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        Vector3 rotationLocalToWorld(Vector3 v) { return localRotationValue * v; }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotationValue) * (local - localPositionValue);
            return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotationValue * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotationValue * q;
            else rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        internal void Changed()
        {
            // Only this transform is flagged; in the engine, moving a parent also sets hasChanged
            // on its children, whose world placement changes with it.
            hasChanged = true;
        }

        internal virtual void CopyLocalFrom(Transform source)
        {
            localPositionValue = source.localPositionValue;
            localRotationValue = source.localRotationValue;
            localScaleValue = source.localScaleValue;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        public enum Axis { Horizontal, Vertical }

        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        internal override void CopyLocalFrom(Transform source)
        {
            base.CopyLocalFrom(source);
            var rect = source as RectTransform;
            if (rect == null) return;
            anchorMinValue = rect.anchorMinValue;
            anchorMaxValue = rect.anchorMaxValue;
            sizeDeltaValue = rect.sizeDeltaValue;
            pivotValue = rect.pivotValue;
        }

        public Vector2 anchorMin { get { return anchorMinValue; } set { var a = anchoredPosition; anchorMinValue = value; anchoredPosition = a; } }

        public Vector2 anchorMax { get { return anchorMaxValue; } set { var a = anchoredPosition; anchorMaxValue = value; anchoredPosition = a; } }

        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { sizeDeltaValue = value; Changed(); } }

        public Vector2 pivot { get { return pivotValue; } set { var a = anchoredPosition; pivotValue = value; anchoredPosition = a; } }

        // The anchored position is the offset of the pivot from the anchors' reference point in the parent.
        public Vector2 anchoredPosition
        {
            get
            {
                var r = AnchorReference();
                return new Vector2(localPositionValue.x - r.x, localPositionValue.y - r.y);
            }
            set
            {
                var r = AnchorReference();
                localPositionValue = new Vector3(r.x + value.x, r.y + value.y, localPositionValue.z);
                Changed();
            }
        }

        Vector2 ParentSize()
        {
            var p = parentValue as RectTransform;
            if (p != null) return p.rect.size;
            return new Vector2(Screen.width, Screen.height);
        }

        Vector2 ParentPivot()
        {
            var p = parentValue as RectTransform;
            return p != null ? p.pivotValue : new Vector2(0.5f, 0.5f);
        }

        Vector2 AnchorReference()
        {
            var ps = ParentSize();
            var pp = ParentPivot();
            var anchorCenter = new Vector2(Mathf.LerpUnclamped(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.LerpUnclamped(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            return new Vector2((anchorCenter.x - pp.x) * ps.x, (anchorCenter.y - pp.y) * ps.y);
        }


        public Rect rect
        {
            get
            {
                var ps = ParentSize();
                var size = new Vector2(sizeDeltaValue.x + (anchorMaxValue.x - anchorMinValue.x) * ps.x,
                                       sizeDeltaValue.y + (anchorMaxValue.y - anchorMinValue.y) * ps.y);
                // A root canvas drawn on the screen covers the screen.
                var canvas = gameObject == null ? null : gameObject.GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode != RenderMode.WorldSpace && (parentValue == null || parentValue.gameObject.GetComponentInParent<Canvas>() == null))
                    size = new Vector2(Screen.width, Screen.height);
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue); }
            set
            {
                var offset = value - offsetMin;
                var position = anchoredPosition;
                sizeDeltaValue -= offset;
                anchoredPosition = position + Vector2.Scale(offset, Vector2.one - pivotValue);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
            set
            {
                var offset = value - offsetMax;
                var position = anchoredPosition;
                sizeDeltaValue += offset;
                anchoredPosition = position + Vector2.Scale(offset, pivotValue);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize();
            int i = (int)axis;
            var delta = sizeDeltaValue;
            delta[i] = size - (anchorMaxValue[i] - anchorMinValue[i]) * ps[i];
            sizeDelta = delta;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;
            var keep = anchoredPosition;
            var min = anchorMinValue; min[axis] = anchor; anchorMinValue = min;
            var max = anchorMaxValue; max[axis] = anchor; anchorMaxValue = max;
            var delta = sizeDeltaValue; delta[axis] = size; sizeDeltaValue = delta;
            var pos = keep;
            pos[axis] = fromEnd ? -inset - size * (1f - pivotValue[axis]) : inset + size * pivotValue[axis];
            anchoredPosition = pos;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

    }
}

namespace UnityEngine
{
    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, Rotation = 16, ScaleX = 32, ScaleY = 64, ScaleZ = 128,
        AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048, SizeDeltaX = 4096, SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768
    }

    // Records which RectTransform properties a component drives; the editor uses it to lock them, so here it only keeps the list.
    public struct DrivenRectTransformTracker
    {
        System.Collections.Generic.List<RectTransform> driven;

        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            if (driven == null) driven = new System.Collections.Generic.List<RectTransform>();
            driven.Add(rectTransform);
        }

        public void Clear() { driven?.Clear(); }
    }
}
