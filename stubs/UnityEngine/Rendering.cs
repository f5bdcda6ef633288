// Stand-in for the Unity engine's renderers, materials, meshes and textures. Nothing is drawn:
// these hold the state that the project's code sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Textures, shaders, materials, renderers and meshes only hold the state that callers set and
    /// read back; nothing is drawn or uploaded. Renderer keeps a shared array and, after the first
    /// read of materials, an array of its own copies.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>
    /// Pixels stored in the texture's format, rows bottom-up as in Unity.
    /// </summary>
    public class Texture2D : Texture
    {
        byte[] _data;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            // The mipmap argument is ignored and only the top level is stored, whereas Unity's raw
            // data includes the mip chain when one was requested.
            _data = new byte[width * height * BytesPerPixel];
        }

        int BytesPerPixel { get { return format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4; } }

        public void SetPixels32(Color32[] colors)
        {
            int n = BytesPerPixel;
            for (int i = 0; i < width * height; i++)
            {
                var c = colors[i];
                if (n == 1) { _data[i] = c.a; continue; }
                _data[i * n] = c.r; _data[i * n + 1] = c.g; _data[i * n + 2] = c.b;
                if (n == 4) _data[i * n + 3] = c.a;
            }
        }

        public Color32[] GetPixels32()
        {
            int n = BytesPerPixel;
            var result = new Color32[width * height];
            for (int i = 0; i < result.Length; i++)
            {
                if (n == 1) result[i] = new Color32(255, 255, 255, _data[i]);
                else result[i] = new Color32(_data[i * n], _data[i * n + 1], _data[i * n + 2], n == 4 ? _data[i * n + 3] : (byte)255);
            }
            return result;
        }

        /// <summary>A copy of the stored bytes.</summary>
        public byte[] GetRawTextureData() { return (byte[])_data.Clone(); }

        /// <summary>Nothing to upload here.</summary>
        public void Apply() { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // An unknown name still yields a new Shader, cached per name; Unity's Shader.Find
            // returns null when no shader has that name.
            if (!_found.TryGetValue(name, out s)) _found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset = new Vector2(0f, 0f);
        public Vector2 mainTextureScale = new Vector2(1f, 1f);
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? string.Empty : shader.name;
        }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            renderQueue = source.renderQueue;
            name = source.name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] _shared = new Material[0];
        Material[] _own;

        public Material sharedMaterial
        {
            get { return _shared.Length == 0 ? null : _shared[0]; }
            set { sharedMaterials = new[] { value }; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])_shared.Clone(); }
            set { _shared = (Material[])value.Clone(); _own = null; }
        }

        /// <summary>
        /// The first read copies the shared materials into this renderer's own; later reads give
        /// those same instances. Setting stores the given materials as its own.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (_own == null)
                {
                    _own = new Material[_shared.Length];
                    for (int i = 0; i < _shared.Length; i++)
                        _own[i] = _shared[i] == null ? null : new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
                    _shared = (Material[])_own.Clone();
                }
                return (Material[])_own.Clone();
            }
            set { _own = (Material[])value.Clone(); _shared = (Material[])value.Clone(); }
        }
        public Material material
        {
            get { return materials.Length == 0 ? null : materials[0]; }
            set
            {
                var m = materials;
                if (m.Length == 0) m = new Material[1];
                m[0] = value;
                materials = m;
            }
        }

        internal override Component CopyFor(GameObject go)
        {
            var r = (Renderer)base.CopyFor(go);
            r._own = null;
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        readonly List<int[]> _triangles = new List<int[]>();
        Vector3[] _normals = new Vector3[0];

        public int subMeshCount
        {
            get { return _triangles.Count; }
            // A smaller value leaves the count unchanged here; Unity reduces it.
            set { while (_triangles.Count < value) _triangles.Add(new int[0]); }
        }
        public int[] GetTriangles(int submesh) { return (int[])_triangles[submesh].Clone(); }
        public void SetTriangles(int[] triangles, int submesh)
        {
            subMeshCount = Math.Max(subMeshCount, submesh + 1);
            _triangles[submesh] = (int[])triangles.Clone();
        }
        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = (Vector3[])value.Clone(); }
        }
    }

    public class MeshFilter : Component { }
}
