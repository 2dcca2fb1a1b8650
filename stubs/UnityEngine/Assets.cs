// Stand-in for UnityEngine's assets: Texture, Texture2D (with real atlas packing), MovieTexture, Sprite,
// Material, Shader, Mesh (vertex data, submeshes as lists or strips, bounds) and AudioClip. Art is blank:
// textures keep only their size, clips only their length. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public bool Resize(int width, int height) { this.width = width; this.height = height; return true; }
        /// <summary>
        /// Does nothing here, as these textures hold no pixels; Unity uploads the changed pixels to
        /// the graphics card.
        /// </summary>
        public void Apply() { }

        // Shelf packing in the given order; the atlas takes the smallest power-of-two size that holds all,
        // up to maximumAtlasSize, beyond which every texture is scaled down. Rects are in 0..1 UV space.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            float scale = 1f;
            for (int attempt = 0; attempt < 32; attempt++, scale *= 0.5f)
                for (int size = 1; size <= maximumAtlasSize; size *= 2)
                {
                    Rect[] rects = Shelves(textures, padding, size, scale);
                    if (rects == null) continue;
                    Resize(size, size);
                    return rects.Select(r => new Rect(r.x / size, r.y / size, r.width / size, r.height / size)).ToArray();
                }
            return null;
        }

        static Rect[] Shelves(Texture2D[] textures, int padding, int size, float scale)
        {
            var rects = new Rect[textures.Length];
            float x = 0, y = 0, shelf = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                float w = Mathf.Max(1, Mathf.Floor(textures[i].width * scale)), h = Mathf.Max(1, Mathf.Floor(textures[i].height * scale));
                if (w > size || h > size) return null;
                if (x + w > size) { x = 0; y += shelf + padding; shelf = 0; }
                if (y + h > size) return null;
                rects[i] = new Rect(x, y, w, h);
                x += w + padding;
                shelf = Mathf.Max(shelf, h);
            }
            return rects;
        }
    }

    public sealed class MovieTexture : Texture
    {
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, as there is no film to reach its end; Unity
        /// stops a movie that does not loop when it ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public sealed class Sprite : Object { }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name, even for a name that matches no shader;
        /// Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        public void SetTexture(string propertyName, Texture texture)
        {
            if (propertyName == "_MainTex") mainTexture = texture; else m_textures[propertyName] = texture;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        readonly List<int[]> m_lists = new List<int[]> { new int[0] };
        readonly List<int[]> m_strips = new List<int[]> { null };

        public Vector3[] normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Vector2[] uv = new Vector2[0], uv1 = new Vector2[0], uv2 = new Vector2[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;

        public Vector3[] vertices
        {
            // Returns the stored array itself, so editing it changes the mesh without
            // recalculating bounds; Unity's getter returns a copy.
            get { return m_vertices; }
            set { m_vertices = value ?? new Vector3[0]; RecalculateBounds(); }
        }
        public int vertexCount { get { return m_vertices.Length; } }
        public int subMeshCount { get { return m_lists.Count; } }
        public int[] triangles
        {
            get { return Enumerable.Range(0, m_lists.Count).SelectMany(GetTriangles).ToArray(); }
            set { m_lists.Clear(); m_strips.Clear(); m_lists.Add(value); m_strips.Add(null); }
        }

        public int[] GetTriangles(int submesh) { return m_lists[submesh]; }
        public void SetTriangles(int[] triangles, int submesh)
        {
            // Adds empty submeshes until the index exists, whereas Unity logs an out-of-bounds
            // submesh error and leaves the mesh unchanged.
            while (m_lists.Count <= submesh) { m_lists.Add(new int[0]); m_strips.Add(null); }
            m_lists[submesh] = triangles;
            m_strips[submesh] = null;
        }

        // A submesh set as a list has no strip; one set as a strip reads back as its triangles.
        public int[] GetTriangleStrip(int submesh) { return m_strips[submesh] ?? new int[0]; }
        public void SetTriangleStrip(int[] triangles, int submesh)
        {
            SetTriangles(StripToList(triangles), submesh);
            m_strips[submesh] = triangles;
        }
        static int[] StripToList(int[] strip)
        {
            var list = new List<int>();
            for (int i = 0; i + 2 < strip.Length; i++)
            {
                int a = strip[i], b = strip[i + 1], c = strip[i + 2];
                if (a == b || b == c || a == c) continue;
                if ((i & 1) == 0) list.AddRange(new[] { a, b, c }); else list.AddRange(new[] { b, a, c });
            }
            return list.ToArray();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_vertices[0], max = m_vertices[0];
            foreach (Vector3 v in m_vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }
}
