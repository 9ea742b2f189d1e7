// Stand-in for the Unity engine's drawing types (UnityEngine): Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter,
// Material, Shader, Texture, Texture2D, RenderTexture, Mesh, CombineInstance, BoneWeight, Graphics, Light, Font.
// Nothing is drawn: they keep the values set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        internal Material[] m_Materials = new Material[0];
        public bool castShadows;
        public bool receiveShadows;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public bool useLightProbes;
        public Transform probeAnchor;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        /// <summary>
        /// Unlike Unity, where reading material gives this renderer its own copy of the shared
        /// material, this returns the shared material itself, so changes to it reach every renderer
        /// using it.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; } }
        /// <summary>
        /// Only the array is copied: the same Material objects come back, whereas Unity hands out
        /// per-renderer instances.
        /// </summary>
        public Material[] materials { get { return (Material[])m_Materials.Clone(); } set { sharedMaterials = value; } }
        /// <summary>
        /// Unity gives the world-space box of the drawn geometry; this stub gives a zero-size box
        /// at the transform's position.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// Unity reports whether any camera sees the renderer; here it only checks enabled and
        /// active.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public SkinQuality quality;
        public bool updateWhenOffscreen;
        public Bounds localBounds;
        /// <summary>
        /// Empty body: unlike Unity, which writes the current skinned pose into mesh, the mesh is
        /// left unchanged.
        /// </summary>
        public void BakeMesh(Mesh mesh) { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unity's getter instantiates a copy of the shared mesh that belongs to this filter; this
        /// returns sharedMesh, creating an empty Mesh only when it is null.
        /// </summary>
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue = -1;
        public string[] shaderKeywords = new string[0];

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            foreach (KeyValuePair<string, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }
        /// <summary>
        /// The shader source text is ignored and an unnamed empty Shader is used.
        /// </summary>
        public Material(string contents) { shader = new Shader(); }

        internal override Object CloneAsset()
        {
            Material m = new Material(this);
            return m;
        }

        T Get<T>(string n, T def) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : def; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        /// <summary>
        /// Fixed at 1, whereas Unity reports the shader's real pass count.
        /// </summary>
        public int passCount { get { return 1; } }

        /// <summary>
        /// Unity checks the shader's declared properties; here a name counts only once it has been
        /// set, apart from _MainTex and _Color, which always count.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName) || propertyName == "_MainTex" || propertyName == "_Color"; }
        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetInt(string propertyName, int value) { m_Props[propertyName] = (float)value; }
        public int GetInt(string propertyName) { return (int)Get(propertyName, 0f); }
        public void SetColor(string propertyName, Color value) { m_Props[propertyName] = value; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetVector(string propertyName, Vector4 value) { m_Props[propertyName] = value; }
        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
        public void SetTexture(string propertyName, Texture value) { m_Props[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetMatrix(string propertyName, Matrix4x4 value) { m_Props[propertyName] = value; }
        public Matrix4x4 GetMatrix(string propertyName) { return Get(propertyName, Matrix4x4.identity); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Props[propertyName + "#offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "#offset", Vector2.zero); }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Props[propertyName + "#scale"] = scale; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "#scale", Vector2.one); }
        public void CopyPropertiesFromMaterial(Material mat) { if (mat != null) foreach (KeyValuePair<string, object> kv in mat.m_Props) m_Props[kv.Key] = kv.Value; }
        /// <summary>
        /// Returns true without activating any pass.
        /// </summary>
        public bool SetPass(int pass) { return true; }
        /// <summary>
        /// Keyword calls are ignored, so shaderKeywords never changes, unlike Unity.
        /// </summary>
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
        public void SetOverrideTag(string tag, string val) { }
    }

    public sealed class Shader : Object
    {
        public int maximumLOD = -1;
        public static int globalMaximumLOD = -1;
        /// <summary>
        /// Fixed values: every shader reports supported and queue 2000 whatever its name.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int renderQueue { get { return 2000; } }

        /// <summary>Always a shader object of that name (no shaders exist here).</summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name ?? ""; return s; }
        /// <summary>
        /// Unity assigns IDs from its own property registry; here an ID is the string's hash code,
        /// so two names can share one.
        /// </summary>
        public static int PropertyToID(string name) { return name == null ? 0 : name.GetHashCode(); }
        /// <summary>
        /// The global setters do nothing, so later reads cannot see these values.
        /// </summary>
        public static void SetGlobalFloat(string propertyName, float value) { }
        public static void SetGlobalColor(string propertyName, Color color) { }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { }
        public static void SetGlobalTexture(string propertyName, Texture tex) { }
        public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { }
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        public static void WarmupAllShaders() { }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
        public Vector2 texelSize { get { return new Vector2(m_Width > 0 ? 1f / m_Width : 0f, m_Height > 0 ? 1f / m_Height : 0f); } }
        public static int masterTextureLimit { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always 1, even when the constructor was asked for mipmaps.
        /// </summary>
        public int mipmapCount { get { return 1; } }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

        static Texture2D s_White, s_Black;
        public static Texture2D whiteTexture { get { if (s_White == null) { s_White = new Texture2D(4, 4); s_White.SetPixels(Fill(16, Color.white)); } return s_White; } }
        public static Texture2D blackTexture { get { if (s_Black == null) { s_Black = new Texture2D(4, 4); s_Black.SetPixels(Fill(16, Color.black)); } return s_Black; } }
        static Color[] Fill(int n, Color c) { Color[] a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

        public Color GetPixel(int x, int y)
        {
            if (m_Width <= 0 || m_Height <= 0) return Color.clear;
            // Always clamps out-of-range coordinates, whereas Unity clamps or repeats according to
            // wrapMode.
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }
        /// <summary>
        /// Nearest texel by truncation, not Unity's bilinear filter: u = 0.5 on a 4-wide texture
        /// reads column 2 only.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_Width), (int)(v * m_Height)); }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32()
        {
            Color32[] r = new Color32[m_Pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i];
            return r;
        }
        public void SetPixels(Color[] colors) { if (colors != null) Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) return;
            for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color[width * height]; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
        /// <summary>
        /// Unlike Unity, nothing is decoded: width, height and pixels are unchanged, and any
        /// non-empty array reports success.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public void LoadRawTextureData(byte[] data) { }
        /// <summary>
        /// Returns an empty array instead of encoded image data.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public byte[] EncodeToJPG() { return new byte[0]; }
        /// <summary>
        /// Does nothing; Unity copies from the active render target into this texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Compress(bool highQuality) { }
        public Rect[] PackTextures(Texture2D[] textures, int padding) { return PackTextures(textures, padding, 2048); }
        /// <summary>
        /// Does not build an atlas: this texture is unchanged and every rect is all zeros.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) { return new Rect[textures != null ? textures.Length : 0]; }
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable) { return PackTextures(textures, padding, maximumAtlasSize); }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        public bool isPowerOfTwo { get; set; }
        public int antiAliasing { get; set; }
        public bool useMipMap { get; set; }
        bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format; antiAliasing = 1;
        }

        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }
        public void MarkRestoreExpected() { }
        /// <summary>
        /// Each call makes a new texture instead of reusing Unity's pool, and ReleaseTemporary does
        /// nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public struct BoneWeight
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Unlike Unity, whose mesh arrays are copied on each get, these fields are the mesh's own
        /// arrays, so editing a read array changes the mesh.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Vector2[] uv1 = new Vector2[0];
        public Color[] colors = new Color[0];
        public Color32[] colors32 = new Color32[0];
        public int[] triangles = new int[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];
        public Bounds bounds;
        int[][] m_SubMeshes = new int[1][] { new int[0] };

        public Mesh() { }

        public int vertexCount { get { return vertices != null ? vertices.Length : 0; } }
        public int subMeshCount
        {
            get { return m_SubMeshes.Length; }
            set { int[][] n = new int[Math.Max(1, value)][]; for (int i = 0; i < n.Length; i++) n[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0]; m_SubMeshes = n; }
        }
        public bool isReadable { get { return true; } }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; uv2 = new Vector2[0];
            colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; m_SubMeshes = new int[1][] { new int[0] };
        }
        public void SetTriangles(int[] triangles, int submesh)
        {
            // Unity rejects a submesh index beyond subMeshCount; here the count grows to fit it.
            if (submesh >= m_SubMeshes.Length) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = triangles ?? new int[0];
            if (submesh == 0) this.triangles = m_SubMeshes[0];
        }
        /// <summary>
        /// Falls back to the triangles field when submesh 0 is empty, because that field can be
        /// assigned without updating the submesh table.
        /// </summary>
        public int[] GetTriangles(int submesh) { return submesh == 0 && m_SubMeshes[0].Length == 0 ? triangles : m_SubMeshes[submesh]; }
        public int[] GetIndices(int submesh) { return GetTriangles(submesh); }
        public void RecalculateBounds()
        {
            if (vertices == null || vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Empty: normals stay as they were, unlike Unity, which recomputes them.
        /// </summary>
        public void RecalculateNormals() { }
        public void Optimize() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLogerReadable) { }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // Only positions and indices are merged into one submesh; normals, uvs and colors stay
            // as before and mergeSubMeshes is ignored. Indices shift by the vertices already
            // added: after a 3-vertex mesh, the next mesh's index 0 becomes 3.
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            if (combine != null)
            {
                foreach (CombineInstance ci in combine)
                {
                    if (ci.mesh == null) continue;
                    int offset = verts.Count;
                    foreach (Vector3 v in ci.mesh.vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                    foreach (int t in ci.mesh.GetTriangles(ci.subMeshIndex < ci.mesh.subMeshCount ? ci.subMeshIndex : 0)) tris.Add(t + offset);
                }
            }
            vertices = verts.ToArray();
            triangles = tris.ToArray();
            m_SubMeshes = new int[1][] { triangles };
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Graphics
    {
        /// <summary>
        /// Blit and draw calls do nothing; only SetRenderTarget has an effect, setting
        /// RenderTexture.active.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
    }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public int cullingMask = -1;
        public float shadowStrength = 1f;
    }

    public struct CharacterInfo
    {
        public int index;
        public Rect uv;
        public Rect vert;
        public float width;
        public int size;
        public FontStyle style;
        public bool flipped;
    }

    public sealed class Font : Object
    {
        public Material material;
        public CharacterInfo[] characterInfo = new CharacterInfo[0];
        public bool dynamic { get { return true; } }
        /// <summary>
        /// Fixed sizes: fontSize and lineHeight are always 16, and HasCharacter is always true.
        /// </summary>
        public int fontSize { get { return 16; } }
        public int lineHeight { get { return 16; } }
        public string[] fontNames = new string[0];
        public static event Action<Font> textureRebuilt;

        public Font() { }
        public Font(string name) { this.name = name; }

        public bool HasCharacter(char c) { return true; }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 16, FontStyle.Normal); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
        /// <summary>
        /// Unlike Unity, which fails for glyphs not yet requested in the texture, this always
        /// succeeds with made-up metrics: size 20 gives width 10 and vert height -20; size 0 gives
        /// width 8 and height -16.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo();
            info.index = ch;
            info.size = size;
            info.style = style;
            info.width = size > 0 ? size * 0.5f : 8f;
            info.vert = new Rect(0f, 0f, info.width, -(size > 0 ? size : 16));
            return true;
        }
        internal static void RaiseRebuilt(Font f) { Action<Font> a = textureRebuilt; if (a != null) a(f); }
    }
}
