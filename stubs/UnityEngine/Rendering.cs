// Stand-in for the engine's rendering types (UnityEngine): renderers, materials, textures, sprites, meshes, cameras, lights, canvases and colliders that hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Any name yields a new shader here, even one that does not exist; the engine's
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) { id = ids.Count + 1; ids[name] = id; }
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { name = shader == null ? "" : shader.name; }

        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.properties) properties[kv.Key] = kv.Value;
        }

        public Color color { get { return GetColor(Shader.PropertyToID("_Color")); } set { SetColor(Shader.PropertyToID("_Color"), value); } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string key, T fallback) { object v; return properties.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        static string Key(int id) { return "#" + id; }

        public void SetColor(int nameID, Color value) { properties[Key(nameID)] = value; }
        public Color GetColor(int nameID) { return Get(Key(nameID), Color.white); }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_offset", Vector2.zero); }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { properties[name] = value; }
        internal void CopyTo(MaterialPropertyBlock other) { other.properties.Clear(); foreach (var kv in properties) other.properties[kv.Key] = kv.Value; }
    }

    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32, RGB565 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        // Image files are not decoded here (no image codec in the stand-in): the texture keeps its size and reports failure.
        public bool LoadImage(byte[] data) { return false; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }

        public bool enableRandomWrite { get; set; }

        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These arrays are kept and handed back by reference, so changing an element changes the
        /// mesh; the engine's Mesh returns and takes copies of its vertex data.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector2[] uv3 { get; set; } = new Vector2[0];
        public Vector2[] uv4 { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];

        /// <summary>
        /// Does nothing here; in the engine it recomputes the mesh's bounding volume from its
        /// vertices, and this mesh has no bounds to update.
        /// </summary>
        public void RecalculateBounds() { }

        // Each vertex normal is the normalized sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        public void Optimize() { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh meshValue;

        public Mesh sharedMesh { get; set; }

        // Reading mesh gives this filter its own copy, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (meshValue == null && sharedMesh != null) { meshValue = Instantiate(sharedMesh); sharedMesh = meshValue; }
                if (meshValue == null) { meshValue = new Mesh(); sharedMesh = meshValue; }
                return meshValue;
            }
            set { meshValue = value; sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        Material[] sharedList = new Material[0];
        bool instanced;
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return sharedList.Length > 0 ? sharedList[0] : null; }
            set { sharedList = new[] { value }; instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])sharedList.Clone(); }
            set { sharedList = value ?? new Material[0]; instanced = false; }
        }

        // Reading material gives this renderer its own copies, as the engine does.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; instanced = true; }
        }

        void Instance()
        {
            if (instanced) return;
            for (int i = 0; i < sharedList.Length; i++)
                if (sharedList[i] != null) sharedList[i] = new Material(sharedList[i]) { name = sharedList[i].name + " (Instance)" };
            instanced = true;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { properties.CopyTo(block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { block.CopyTo(dest); }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        void OnEnable() { cameras.Add(this); }

        void OnDisable() { cameras.Remove(this); }

        public static Camera main
        {
            get
            {
                foreach (var c in cameras) if (c != null && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        const float FieldOfView = 60f;
        internal const float NearClipPlane = 0.3f;

        /// <summary>
        /// Stored only: this camera has no orthographic mode and its field of view is fixed at 60
        /// degrees, while the engine's camera can be orthographic, sized by this value, and has a
        /// field of view that can be set.
        /// </summary>
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = Color.black;
        public RenderTexture targetTexture { get; set; }

        int PixelWidth { get { return targetTexture != null && targetTexture.width > 0 ? targetTexture.width : Screen.width; } }
        int PixelHeight { get { return targetTexture != null && targetTexture.height > 0 ? targetTexture.height : Screen.height; } }
        float HalfHeightAt(float z) { return z * Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad); }

        public void Render() { }

        // A perspective projection along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            float halfHeight = HalfHeightAt(local.z);
            if (halfHeight == 0f) halfHeight = 1f;
            float halfWidth = halfHeight * PixelWidth / Math.Max(1, PixelHeight);
            return new Vector3((local.x / halfWidth * 0.5f + 0.5f) * PixelWidth, (local.y / halfHeight * 0.5f + 0.5f) * PixelHeight, local.z);
        }

        internal Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * PixelWidth / Math.Max(1, PixelHeight);
            var local = new Vector3((position.x / Math.Max(1, PixelWidth) - 0.5f) * 2f * halfWidth, (position.y / Math.Max(1, PixelHeight) - 0.5f) * 2f * halfHeight, position.z);
            return transform.TransformPoint(local);
        }

        /// <summary>
        /// The ray starts at the camera's own position; the engine's ray starts on the near clip
        /// plane, so the origins differ by the near clip distance along the view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public sealed class Light : Behaviour { }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public Canvas rootCanvas
        {
            get
            {
                var result = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) result = c; }
                return result;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct CharacterInfo
    {
        public int advance { get; set; }
        public int minX { get; set; }
        public int maxX { get; set; }
        public int minY { get; set; }
        public int maxY { get; set; }
    }

    // A font without glyph data: each character gets an advance of about half the font size (a full size beyond Latin-1).
    public sealed class Font : Object
    {
        const int FontSize = 16;

        public bool dynamic { get { return true; } }

        internal static int Advance(char ch, int size) { return ch < 0x100 ? (size + 1) / 2 : size; }

        /// <summary>
        /// Always reports success with estimated metrics and ignores whether the glyph was ever
        /// requested; the engine returns false for a character not yet in the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            int advance = Advance(ch, FontSize);
            info = new CharacterInfo { advance = advance, minX = 0, maxX = advance, minY = 0, maxY = FontSize };
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
