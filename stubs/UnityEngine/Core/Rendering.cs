// Stand-in for UnityEngine renderers, materials, meshes, textures and sprites (Unity engine), written for this project.
// Nothing is drawn: renderers give bounds and hold materials, textures are blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        // The renderer's box in its object's local space (scaled by lossyScale); the host sets it per model.
        public Vector3 localBoundsCenter, localBoundsSize = Vector3.one;
        Material[] shared = Array.Empty<Material>();
        [NonSerialized] Material[] instances;

        public Bounds bounds
        {
            get
            {
                var t = transform;
                var e = Vector3.Scale(t.lossyScale, localBoundsSize) * 0.5f;
                Vector3 r = t.right, u = t.up, f = t.forward;
                var ext = new Vector3(
                    Mathf.Abs(r.x) * e.x + Mathf.Abs(u.x) * e.y + Mathf.Abs(f.x) * e.z,
                    Mathf.Abs(r.y) * e.x + Mathf.Abs(u.y) * e.y + Mathf.Abs(f.y) * e.z,
                    Mathf.Abs(r.z) * e.x + Mathf.Abs(u.z) * e.y + Mathf.Abs(f.z) * e.z);
                return new Bounds(t.TransformPoint(localBoundsCenter), ext * 2f);
            }
        }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set => sharedMaterials = new[] { value };
        }
        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set { shared = (Material[])(value ?? Array.Empty<Material>()).Clone(); instances = null; }
        }

        // The first read makes this renderer's own copies of its shared materials.
        public Material material
        {
            get
            {
                var m = materials;
                return m.Length > 0 ? m[0] : null;
            }
            set => materials = new[] { value };
        }
        public Material[] materials
        {
            get
            {
                if (instances == null)
                {
                    instances = new Material[shared.Length];
                    for (int i = 0; i < shared.Length; i++) instances[i] = shared[i] != null ? new Material(shared[i]) : null;
                    shared = (Material[])instances.Clone();
                }
                return (Material[])instances.Clone();
            }
            set
            {
                shared = (Material[])(value ?? Array.Empty<Material>()).Clone();
                instances = (Material[])shared.Clone();
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Reading mesh hands back the shared mesh itself in this stub; Unity's MeshFilter.mesh
        /// makes and keeps a copy on first read.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = Array.Empty<Vector3>(), normals = Array.Empty<Vector3>();
        public Vector2[] uv = Array.Empty<Vector2>();
        public int[] triangles = Array.Empty<int>();

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var fn = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += fn; n[b] += fn; n[c] += fn;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, never null, whereas Unity's Shader.Find returns null
        /// for a shader it does not know.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Properties are kept by name; every property counts as present.
    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            mainTexture = source.mainTexture;
            keywords.UnionWith(source.keywords);
        }
        internal override Object CloneAsset() => new Material(this);

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture;
        public bool HasProperty(string name) => true;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
        public void SetInt(string name, int value) => floats[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Format and mip chain are ignored; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }
        /// <summary>
        /// ReadPixels copies nothing and Apply uploads nothing in this stub, unlike Unity, which
        /// reads from the active render target and sends the pixels to the GPU.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public bool Create() => true;
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        // Host side: a blank sprite with a name.
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
        /// <summary>
        /// Rect and pivot are dropped here; Unity builds the sprite from that part of the texture
        /// around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture };
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
