// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials, shaders, renderers,
// meshes, Graphics.Blit and Gizmos. Nothing is drawn; materials and shader globals keep the values
// they are given so they can be read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture()
        {
        }
    }

    public class RenderTexture : Texture
    {
        protected RenderTexture()
        {
        }
    }

    /// <summary>A blank placeholder: sprites carry only their name here.</summary>
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

        static Shader()
        {
            EngineLoop.OnReset += () =>
            {
                s_Globals.Clear();
                s_Shaders.Clear();
            };
        }

        private Shader()
        {
        }

        /// <summary>Every shader exists here: the first call with a name makes it.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // Any name yields a shader in this stub, including one no project defines, unlike
            // Unity, where Find returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>The same name always gives the same id for the life of the process.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_PropertyIds.TryGetValue(name ?? "", out id))
            {
                id = s_PropertyIds.Count + 1;
                s_PropertyIds[name ?? ""] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            SetGlobalFloat(PropertyToID(name), value);
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            s_Globals[nameID] = value;
        }

        public static void SetGlobalColor(string name, Color value)
        {
            SetGlobalColor(PropertyToID(name), value);
        }

        public static void SetGlobalColor(int nameID, Color value)
        {
            s_Globals[nameID] = (Vector4)value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            SetGlobalVector(PropertyToID(name), value);
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
            s_Globals[nameID] = value;
        }

        public static void SetGlobalTexture(int nameID, Texture value)
        {
            s_Globals[nameID] = value;
        }

        public static float GetGlobalFloat(string name)
        {
            object value;
            return s_Globals.TryGetValue(PropertyToID(name), out value) && value is float ? (float)value : 0f;
        }

        public static Color GetGlobalColor(string name)
        {
            return GetGlobalVector(name);
        }

        public static Vector4 GetGlobalVector(string name)
        {
            object value;
            return s_Globals.TryGetValue(PropertyToID(name), out value) && value is Vector4 ? (Vector4)value : new Vector4(0f, 0f, 0f, 0f);
        }

        public static Texture GetGlobalTexture(string name)
        {
            object value;
            return s_Globals.TryGetValue(PropertyToID(name), out value) ? value as Texture : null;
        }
    }

    /// <summary>
    /// Keeps each property value it is given. A material has a property once a value has been set
    /// for it (HasProperty); colours and vectors share one store, as in Unity.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Vector2> m_TextureOffsets = new Dictionary<int, Vector2>();
        private Shader m_Shader;

        private Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Vectors = new Dictionary<int, Vector4>(source.m_Vectors);
            m_Textures = new Dictionary<int, Texture>(source.m_Textures);
            m_TextureOffsets = new Dictionary<int, Vector2>(source.m_TextureOffsets);
        }

        internal static Material CreateBlank()
        {
            return new Material();
        }

        public bool HasProperty(string name)
        {
            int id = Shader.PropertyToID(name);
            return m_Floats.ContainsKey(id) || m_Vectors.ContainsKey(id) || m_Textures.ContainsKey(id) || m_TextureOffsets.ContainsKey(id);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_Floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(Shader.PropertyToID(name), out value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            m_Vectors[nameID] = value;
        }

        public Color GetColor(string name)
        {
            return GetVector(name);
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[Shader.PropertyToID(name)] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return m_Vectors.TryGetValue(Shader.PropertyToID(name), out value) ? value : new Vector4(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[Shader.PropertyToID(name)] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return m_Textures.TryGetValue(Shader.PropertyToID(name), out value) ? value : null;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_TextureOffsets[Shader.PropertyToID(name)] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 value;
            return m_TextureOffsets.TryGetValue(Shader.PropertyToID(name), out value) ? value : Vector2.zero;
        }
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private int m_SortingOrder;
        private Material m_SharedMaterial;

        // Set once this renderer's material is its own copy (made by the first read of material).
        [NonSerialized]
        private bool m_OwnsMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = false;
            }
        }

        /// <summary>
        /// The first read replaces the shared material with a copy of it ("name (Instance)") that
        /// only this renderer uses; later reads give that copy.
        /// </summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial || m_SharedMaterial == null)
                {
                    Material copy = m_SharedMaterial != null ? new Material(m_SharedMaterial) : Material.CreateBlank();
                    copy.name = (m_SharedMaterial != null ? m_SharedMaterial.name : "Default-Material") + " (Instance)";
                    m_SharedMaterial = copy;
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private int[] m_Triangles = new int[0];

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = Copy(value); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = Copy(value); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = Copy(value); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = Copy(value); }
        }

        /// <summary>Indices in threes; a set with an index past the vertices is refused, as in Unity.</summary>
        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = Copy(value);
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int index in t)
                {
                    if (index < 0 || index >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = t;
            }
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
        }

        /// <summary>
        /// Each vertex gets the normalized sum of its triangles' normals, weighted by their area;
        /// a triangle's front is the side its vertices run clockwise from.
        /// </summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i];
                int b = m_Triangles[i + 1];
                int c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                sums[a] += n;
                sums[b] += n;
                sums[c] += n;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            m_Normals = sums;
        }

        private static T[] Copy<T>(T[] values)
        {
            return values != null ? (T[])values.Clone() : new T[0];
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_SharedMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }
    }

    public sealed class Graphics
    {
        /// <summary>Copies nothing: no image is rendered here.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        /// <summary>Copies nothing: no image is rendered here.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }
    }

    /// <summary>Draw calls draw nothing and keep nothing.</summary>
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }
    }
}
