// Stand-in for the engine's rendering types (UnityEngine): renderers, materials, textures, sprites, meshes, cameras, lights, canvases and colliders that hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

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

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.properties) properties[kv.Key] = kv.Value;
            renderQueue = source.renderQueue;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        T Get<T>(string key, T fallback) { object v; return properties.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        static string Key(int id) { return "#" + id; }

        public bool HasProperty(string propertyName) { return properties.ContainsKey(propertyName); }
        public bool HasProperty(int nameID) { return properties.ContainsKey(Key(nameID)); }
        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetColor(int nameID, Color value) { properties[Key(nameID)] = value; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public Color GetColor(int nameID) { return Get(Key(nameID), Color.white); }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetFloat(int nameID, float value) { properties[Key(nameID)] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public float GetFloat(int nameID) { return Get(Key(nameID), 0f); }
        public void SetInt(string propertyName, int value) { properties[propertyName] = value; }
        public int GetInt(string propertyName) { return Get(propertyName, 0); }
        public void SetVector(string propertyName, Vector4 value) { properties[propertyName] = value; }
        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
        public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
        public void SetTexture(int nameID, Texture value) { properties[Key(nameID)] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public Texture GetTexture(int nameID) { return Get<Texture>(Key(nameID), null); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_ST_offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST_offset", Vector2.zero); }
        public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_ST_scale"] = scale; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST_scale", Vector2.one); }
        public void EnableKeyword(string keyword) { properties["keyword:" + keyword] = true; }
        public void DisableKeyword(string keyword) { properties.Remove("keyword:" + keyword); }
        public bool IsKeywordEnabled(string keyword) { return properties.ContainsKey("keyword:" + keyword); }
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat.properties) properties[kv.Key] = kv.Value; }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public bool isEmpty { get { return properties.Count == 0; } }
        public void Clear() { properties.Clear(); }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetColor(int nameID, Color value) { properties["#" + nameID] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetFloat(int nameID, float value) { properties["#" + nameID] = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetTexture(int nameID, Texture value) { properties["#" + nameID] = value; }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public Color GetColor(string name) { object v; return properties.TryGetValue(name, out v) ? (Color)v : default(Color); }
        public float GetFloat(string name) { object v; return properties.TryGetValue(name, out v) ? (float)v : 0f; }
        internal void CopyTo(MaterialPropertyBlock other) { foreach (var kv in properties) other.properties[kv.Key] = kv.Value; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, RGB565 = 4, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color32[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y) { return InRange(x, y) ? (Color)pixels[y * width + x] : Color.clear; }
        public void SetPixel(int x, int y, Color color) { if (InRange(x, y)) pixels[y * width + x] = color; }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        bool InRange(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
            return true;
        }

        // Image files are not decoded here (no image codec in the stand-in): the texture keeps its size and reports failure.
        public bool LoadImage(byte[] data) { return false; }

        public byte[] EncodeToPNG() { return new byte[0]; }

        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = Color.white; return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = Color.black; return t; } }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool enableRandomWrite { get; set; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            var s = Create(texture, rect, pivot, pixelsPerUnit);
            s.border = border;
            return s;
        }
    }

    public sealed class Mesh : Object
    {
        int[] triangleList = new int[0];

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector2[] uv3 { get; set; } = new Vector2[0];
        public Vector2[] uv4 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get { return triangleList; } set { triangleList = value ?? new int[0]; } }
        public int vertexCount { get { return vertices.Length; } }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0];
            colors = new Color[0]; colors32 = new Color32[0]; triangleList = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetTriangles(int[] tris, int submesh) { triangles = tris; }
        public void SetTriangles(List<int> tris, int submesh) { triangles = tris.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public int[] GetTriangles(int submesh) { return triangleList; }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangleList.Length; i += 3)
            {
                int a = triangleList[i], b = triangleList[i + 1], c = triangleList[i + 2];
                var face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        public void MarkDynamic() { }
        public void Optimize() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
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
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool receiveShadows { get; set; }
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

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

        public void SetPropertyBlock(MaterialPropertyBlock properties) { block.Clear(); properties.CopyTo(block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); block.CopyTo(dest); }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; }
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

        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }

        public void Render() { }

        // Orthographic and perspective projections along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            float halfHeight = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (halfHeight == 0f) halfHeight = 1f;
            float halfWidth = halfHeight * aspect;
            return new Vector3((local.x / halfWidth * 0.5f + 0.5f) * pixelWidth, (local.y / halfHeight * 0.5f + 0.5f) * pixelHeight, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float halfHeight = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x / Math.Max(1, pixelWidth) - 0.5f) * 2f * halfWidth, (position.y / Math.Max(1, pixelHeight) - 0.5f) * 2f * halfHeight, z);
            return transform.TransformPoint(local);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                var p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(p, transform.rotation * Vector3.forward);
            }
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
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                var result = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) result = c; }
                return result;
            }
        }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Color colorValue = Color.white;
        float alphaValue = 1f;

        public void SetColor(Color color) { colorValue = color; }
        public Color GetColor() { return colorValue; }
        public void SetAlpha(float alpha) { alphaValue = alpha; }
        public float GetAlpha() { return alphaValue; }
        public bool cull { get; set; }
        public void Clear() { }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
        public int glyphWidth { get; set; }
        public int glyphHeight { get; set; }
        public int bearing { get; set; }
        public int minX { get; set; }
        public int maxX { get; set; }
        public int minY { get; set; }
        public int maxY { get; set; }
    }

    // A font without glyph data: each character gets an advance of about half the font size.
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public int fontSize { get; set; } = 16;
        public int lineHeight { get { return fontSize; } }
        public bool dynamic { get { return true; } }
        public Material material { get; set; }

        public bool HasCharacter(char c) { return true; }

        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, fontSize, FontStyle.Normal); }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            if (size <= 0) size = fontSize;
            int advance = ch < 0x100 ? (size + 1) / 2 : size;
            info = new CharacterInfo { index = ch, size = size, style = style, advance = advance, glyphWidth = advance, glyphHeight = size, minX = 0, maxX = advance, minY = 0, maxY = size };
            return true;
        }

        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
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
