// Stand-in for Unity's rendering types: materials, shaders, textures, render textures, meshes, renderers and
// Graphics keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        /// <summary>
        /// Always true in this stub, whatever the shader.
        /// </summary>
        public bool isSupported { get { return true; } }

        /// <summary>
        /// Always returns a new shader of that name, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();

        public Material() : this((Shader)null) { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.props) props[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } }
        public Vector2 mainTextureOffset { get { return (Vector3)GetVector("_MainTex_Offset"); } set { SetVector("_MainTex_Offset", value); } }

        T Get<T>(string name, T fallback) { object v; return props.TryGetValue(name, out v) && v is T ? (T)v : fallback; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { props[name] = value; }
        public void SetVector(string name, Vector4 value) { props[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetMatrix(string name, Matrix4x4 value) { props[name] = value; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public void SetVector(string name, Vector4 value) { props[name] = value; }
    }

    public enum FilterMode { Point, Bilinear }
    public enum RenderTextureFormat { Depth = 1, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D() : this(0, 0) { }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        int depth;
        public RenderTextureFormat format { get; set; }
        public bool isCreated { get; private set; }

        public bool Create() { isCreated = true; return true; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            RenderTexture rt = pool.FirstOrDefault(r => r.width == width && r.height == height && r.depth == depthBuffer && r.format == format);
            if (rt != null) pool.Remove(rt);
            else rt = new RenderTexture(width, height, depthBuffer, format);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !pool.Contains(temp)) pool.Add(temp);
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit overloads do nothing here, so dest keeps its contents, unlike Unity, which draws
        /// source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, Material mat, int pass = -1) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public class Mesh : Object
    {
        readonly Dictionary<int, List<Vector4>> uvs = new Dictionary<int, List<Vector4>>();

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];

        public void GetUVs(int channel, List<Vector4> list)
        {
            List<Vector4> stored;
            list.Clear();
            if (uvs.TryGetValue(channel, out stored)) list.AddRange(stored);
        }
        public void SetUVs(int channel, List<Vector4> list) { uvs[channel] = new List<Vector4>(list); }

        public void RecalculateBounds() { }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;
        MaterialPropertyBlock block;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity counts a renderer visible only when some camera sees it; here any enabled renderer
        /// on an active object counts as visible.
        /// </summary>
        public bool isVisible { get { return enabled && go != null && go.activeInHierarchy; } }

        public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } }
        // As in Unity, the first time a renderer is asked for its materials it gets its own copies of them,
        // which from then on are also its shared materials (and what a copy of the renderer starts with).
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    if (shared.Length == 0) shared = new[] { new Material() };
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
            set { shared = value ?? new Material[0]; instanced = true; }
        }
        public Material material
        {
            get { return materials[0]; }
            set { materials = new[] { value }; }
        }

        // The world box of a unit cube at the renderer's transform (no mesh is kept).
        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.position, Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                }
                return b;
            }
        }

        /// <summary>
        /// The block is only stored and changes nothing, while in Unity it overrides material
        /// values when drawing.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    // Keeps whether it plays; no particle is simulated.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        // with its child systems, as Unity does
        public void Play() { Set(true); }
        public void Stop() { Set(false); }
        void Set(bool playing) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = playing; }
    }
}
