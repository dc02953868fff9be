// Stand-in for the Unity engine's graphics objects: shaders with their global keywords and properties, materials,
// textures, meshes and property blocks. Nothing is drawn; values are kept so the host can read them back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader
    {
        private static readonly List<string> propertyNames = new List<string>();
        private static readonly HashSet<string> keywords = new HashSet<string>();
        private static readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        private static readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

        public readonly string name;

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Always returns a new shader, even for a name no shader has; Unity's Find gives null
        /// then.
        /// </summary>
        public static Shader Find(string name) => new Shader(name);

        public static int PropertyToID(string name)
        {
            int id = propertyNames.IndexOf(name);
            if (id >= 0) return id;
            propertyNames.Add(name);
            return propertyNames.Count - 1;
        }

        public static void EnableKeyword(string keyword) => keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        public static void SetGlobalFloat(int nameID, float value) => floats[nameID] = value;
        public static float GetGlobalFloat(int nameID) => floats.GetValueOrDefault(nameID);
        public static void SetGlobalColor(int nameID, Color value) => colors[nameID] = value;
        public static Color GetGlobalColor(int nameID) => colors.GetValueOrDefault(nameID);
        public static void SetGlobalVector(int nameID, Vector4 value) => vectors[nameID] = value;
        public static Vector4 GetGlobalVector(int nameID) => vectors.GetValueOrDefault(nameID);
    }

    public sealed class Material
    {
        public readonly Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class Texture
    {
        public string name;
    }

    /// <summary>A blank texture; it holds no pixels.</summary>
    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are discarded; Unity's Texture2D keeps them as its size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(int nameID) => textures.GetValueOrDefault(nameID);

        internal MaterialPropertyBlock Copy()
        {
            MaterialPropertyBlock copy = new MaterialPropertyBlock();
            foreach (KeyValuePair<int, Texture> pair in textures) copy.textures[pair.Key] = pair.Value;
            return copy;
        }
    }

    /// <summary>
    /// Its setters copy the arrays they are given and its getters return copies, as Unity's do.
    /// </summary>
    public sealed class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector2[] uvArray = new Vector2[0];
        private Vector4[] tangentArray = new Vector4[0];
        private Vector3[] normalArray = new Vector3[0];
        private Color[] colorArray = new Color[0];
        private int[] triangleArray = new int[0];

        public int subMeshCount { get; set; } = 1;

        public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvArray.Clone(); set => uvArray = (Vector2[])value.Clone(); }
        public Vector4[] tangents { get => (Vector4[])tangentArray.Clone(); set => tangentArray = (Vector4[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])normalArray.Clone(); set => normalArray = (Vector3[])value.Clone(); }
        public Color[] colors { get => (Color[])colorArray.Clone(); set => colorArray = (Color[])value.Clone(); }
        /// <summary>
        /// Keeps any indices as given; Unity rejects triangles that point past the vertex array,
        /// with an error.
        /// </summary>
        public int[] triangles { get => (int[])triangleArray.Clone(); set => triangleArray = (int[])value.Clone(); }

        public void MarkDynamic() { }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            uvArray = new Vector2[0];
            tangentArray = new Vector4[0];
            normalArray = new Vector3[0];
            colorArray = new Color[0];
            triangleArray = new int[0];
        }

        /// <summary>
        /// Does nothing here; in Unity, true frees the CPU copy and leaves the mesh unreadable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }
}
