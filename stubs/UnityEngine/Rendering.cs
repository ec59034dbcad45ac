// Stand-in for the Unity engine (UnityEngine): not the engine, draws nothing; meshes, textures, materials and renderers only keep what is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private int[] m_triangles = new int[0];

        public Bounds bounds { get; set; }
        public int vertexCount => m_vertices.Length;

        // The getters return copies, as Unity's do.
        public Vector3[] vertices
        {
            get => (Vector3[])m_vertices.Clone();
            set => m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])m_normals.Clone();
            set => m_normals = (Vector3[])CheckSize(value ?? new Vector3[0], "normals");
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_uv.Clone();
            set => m_uv = (Vector2[])CheckSize(value ?? new Vector2[0], "uv");
        }

        // Whole triangles of existing vertices only; setting them recalculates the bounds, as in Unity.
        public int[] triangles
        {
            get => (int[])m_triangles.Clone();
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0)
                {
                    throw new ArgumentException("Mesh.triangles: the number of indices must be a multiple of 3.");
                }

                if (t.Any(index => index < 0 || index >= m_vertices.Length))
                {
                    throw new ArgumentException("Mesh.triangles: an index is out of bounds (" + m_vertices.Length + " vertices).");
                }

                m_triangles = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        private Array CheckSize(Array value, string what)
        {
            if (value.Length != 0 && value.Length != m_vertices.Length)
            {
                throw new ArgumentException("Mesh." + what + " must have as many entries as Mesh.vertices (" + m_vertices.Length + "), not " + value.Length + ".");
            }

            return (Array)value.Clone();
        }

        public void RecalculateBounds()
        {
            Vector3[] v = m_vertices.Length > 0 ? m_vertices : new[] { Vector3.zero };
            Vector3 min = new Vector3(v.Min(p => p.x), v.Min(p => p.y), v.Min(p => p.z));
            Vector3 max = new Vector3(v.Max(p => p.x), v.Max(p => p.y), v.Max(p => p.z));
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Tangents only serve shading, and nothing is drawn here.
        public void RecalculateTangents()
        {
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        // Null once Apply(_, true) has released the pixels.
        private Color[] m_pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_pixels = new Color[width * height];
        }

        public TextureFormat format { get; }

        public void SetPixels(Color[] colors)
        {
            CheckReadable();
            if (colors == null || colors.Length != width * height)
            {
                throw new ArgumentException("SetPixels: the array must hold width * height (" + width * height + ") colours.");
            }

            m_pixels = (Color[])colors.Clone();
        }

        // Nothing is uploaded anywhere; makeNoLongerReadable drops the pixels, as Unity does.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            CheckReadable();
            m_pixels = makeNoLongerReadable ? null : m_pixels;
        }

        private void CheckReadable()
        {
            if (m_pixels == null)
            {
                throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
            }
        }
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// pivot and pixelsPerUnit are dropped here and rect is not checked against the texture,
        /// whereas Unity's Sprite keeps both as properties and refuses a rect that lies outside the
        /// texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite
        {
            texture = texture,
            rect = rect
        };
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_registered = new Dictionary<string, Shader>();
        private readonly HashSet<string> m_properties;

        private Shader(string name, string[] propertyNames)
        {
            this.name = name;
            m_properties = new HashSet<string>(propertyNames ?? new string[0]);
        }

        // A shader the host registered under that name, else null.
        public static Shader Find(string name) =>
            name != null && s_registered.TryGetValue(name, out Shader shader) && shader != null ? shader : null;

        // STAND-IN ONLY: the host declares a shader with its property names ("_MainTex", "_Color", ...).
        public static Shader Register(string name, params string[] propertyNames)
        {
            Shader shader = new Shader(name, propertyNames);
            s_registered[name] = shader;
            return shader;
        }

        // Engine.Reset forgets them.
        internal static void Clear() => s_registered.Clear();

        internal bool HasProperty(string property) => m_properties.Contains(property);
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private readonly HashSet<string> m_keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader ?? throw new ArgumentNullException(nameof(shader));
        }

        // A copy with the same shader, name, property values and keywords.
        public Material(Material source)
        {
            shader = (source ?? throw new ArgumentNullException(nameof(source))).shader;
            name = source.name;
            m_values = new Dictionary<string, object>(source.m_values);
            m_keywords = new HashSet<string>(source.m_keywords);
        }

        public Shader shader { get; set; }

        public bool HasProperty(string name) => !(shader is null) && shader.HasProperty(name);

        public void SetTexture(string name, Texture value) => m_values["tex:" + name] = value;
        public Texture GetTexture(string name) => Get<Texture>("tex:" + name, null);
        public void SetTextureScale(string name, Vector2 value) => m_values["scale:" + name] = value;
        public void SetTextureOffset(string name, Vector2 value) => m_values["offset:" + name] = value;
        public void SetColor(string name, Color value) => m_values["color:" + name] = value;
        public Color GetColor(string name) => Get("color:" + name, Color.clear);
        public void SetFloat(string name, float value) => m_values["float:" + name] = value;
        public float GetFloat(string name) => Get("float:" + name, 0f);

        private T Get<T>(string key, T fallback) => m_values.TryGetValue(key, out object value) && value is T t ? t : fallback;

        public void EnableKeyword(string keyword) => m_keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_keywords.Contains(keyword);
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => m_colors[name] = value;
        public Color GetColor(string name) => m_colors.TryGetValue(name, out Color c) ? c : Color.clear;
        public void Clear() => m_colors.Clear();
    }

    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];
        private bool m_ownMaterial;
        private Dictionary<string, Color> m_block = new Dictionary<string, Color>();

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        // The first of sharedMaterials.
        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set
            {
                m_materials = m_materials.Length > 0 ? (Material[])m_materials.Clone() : new Material[1];
                m_materials[0] = value;
                m_ownMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_materials.Clone();
            set
            {
                m_materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_ownMaterial = false;
            }
        }

        // Reading it gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!m_ownMaterial && sharedMaterial != null)
                {
                    m_materials[0] = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                }

                m_ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_ownMaterial = true;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            foreach (KeyValuePair<string, Color> entry in m_block)
            {
                properties.m_colors[entry.Key] = entry.Value;
            }
        }

        // Keeps a copy; null clears it.
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_block = properties != null ? new Dictionary<string, Color>(properties.m_colors) : new Dictionary<string, Color>();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = { Vector3.zero, Vector3.forward };

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int numCapVertices { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        // Growing adds points at the origin; shrinking drops the last ones.
        public int positionCount
        {
            get => m_positions.Length;
            set => Array.Resize(ref m_positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public Vector3 GetPosition(int index) => m_positions[index];
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; } = LightShadows.None;
    }

    /// <summary>
    /// Empty in this stub: it can be added and found as a component, but none of Unity's LOD
    /// settings exist.
    /// </summary>
    public class LODGroup : Component
    {
    }

    /// <summary>
    /// Empty in this stub: nothing is emitted or simulated, and none of Unity's particle modules
    /// exist.
    /// </summary>
    public class ParticleSystem : Component
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }
}
