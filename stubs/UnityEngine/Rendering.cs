// Stand-in for Unity's renderers, meshes, materials, shaders and textures: not part of the tools.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Renderer : Component
    {
        /// <summary>Guids joined by ", "; a guid no .meta holds is an empty slot.</summary>
        public Material[] sharedMaterials { get { return GetAssets<Material>("sharedMaterials"); } }

        public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } }

        public ShadowCastingMode shadowCastingMode
        {
            get { return GetEnum("shadowCastingMode", ShadowCastingMode.On); }
            set { Set("shadowCastingMode", value.ToString()); }
        }

        public bool receiveShadows
        {
            get { return GetBool("receiveShadows", true); }
            set { SetBool("receiveShadows", value); }
        }

        public ReflectionProbeUsage reflectionProbeUsage
        {
            get { return GetEnum("reflectionProbeUsage", ReflectionProbeUsage.BlendProbes); }
            set { Set("reflectionProbeUsage", value.ToString()); }
        }

        public MotionVectorGenerationMode motionVectorGenerationMode
        {
            get { return GetEnum("motionVectorGenerationMode", MotionVectorGenerationMode.Object); }
            set { Set("motionVectorGenerationMode", value.ToString()); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get { return GetAsset<Mesh>("sharedMesh"); } }

        public bool skinnedMotionVectors
        {
            get { return GetBool("skinnedMotionVectors", true); }
            set { SetBool("skinnedMotionVectors", value); }
        }

        public bool updateWhenOffscreen
        {
            get { return GetBool("updateWhenOffscreen", false); }
            set { SetBool("updateWhenOffscreen", value); }
        }
    }

    public class TrailRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get { return GetAsset<Mesh>("sharedMesh"); } }
    }

    /// <summary>The stand-in does not read mesh geometry, so a mesh has no vertices.</summary>
    public class Mesh : Object
    {
        public Vector3[] vertices { get { return new Vector3[0]; } }

        public Vector3[] normals { get { return new Vector3[0]; } }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>Stored by name as "shader: Name"; a name no shader declares still gives a shader of that name.</summary>
        public Shader shader
        {
            get { string n = Get("shader"); return n == null ? null : Shader.Find(n) ?? Shader.Named(n, ""); }
            set { Set("shader", value == null ? null : value.name); }
        }
    }

    public class Shader : Object
    {
        internal const string BuiltinPath = "Resources/unity_builtin_extra";
        /// <summary>
        /// Only these four names count as built-in here, whereas Unity's Shader.Find also finds its
        /// other built-in shaders.
        /// </summary>
        static readonly string[] s_builtins = { "Standard", "Legacy Shaders/Diffuse", "Legacy Shaders/Transparent/Diffuse", "Legacy Shaders/Transparent/Cutout/Diffuse" };
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static Dictionary<string, string> s_declared;

        /// <summary>A built-in shader, or one that a .shader file under Assets/ declares; null for any other name.</summary>
        public static Shader Find(string name)
        {
            if (s_declared == null)
            {
                s_declared = s_builtins.ToDictionary(n => n, n => BuiltinPath);
                if (Directory.Exists("Assets"))
                {
                    foreach (string file in Directory.GetFiles("Assets", "*.shader", SearchOption.AllDirectories))
                    {
                        string declared = DeclaredName(File.ReadAllText(file));
                        if (declared != null)
                            s_declared[declared] = file.Replace('\\', '/');
                    }
                }
            }
            string path;
            return s_declared.TryGetValue(name, out path) ? Named(name, path) : null;
        }

        internal static string DeclaredName(string text)
        {
            Match m = Regex.Match(text, "Shader\\s+\"([^\"]+)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>One shader object a name, registered at its path.</summary>
        internal static Shader Named(string name, string path)
        {
            Shader s;
            if (!s_shaders.TryGetValue(name, out s))
            {
                s = new Shader { name = name };
                s_shaders[name] = s;
                Assets.Register(s, path, false);
            }
            return s;
        }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_pixels;

        /// <summary>
        /// Decodes an image file, a .tga through LoadTga and the others through System.Drawing; pixel
        /// rows are kept bottom-up, as Unity does.
        /// </summary>
        internal static Texture2D Load(string path)
        {
            if (path.EndsWith(".tga", StringComparison.OrdinalIgnoreCase))
                return LoadTga(path);
            using (Bitmap bmp = new Bitmap(path))
            {
                Texture2D tex = new Texture2D { width = bmp.Width, height = bmp.Height, m_pixels = new Color32[bmp.Width * bmp.Height] };
                for (int y = 0; y < bmp.Height; y++)
                {
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        System.Drawing.Color c = bmp.GetPixel(x, bmp.Height - 1 - y);
                        tex.m_pixels[y * bmp.Width + x] = new Color32(c.R, c.G, c.B, c.A);
                    }
                }
                return tex;
            }
        }

        /// <summary>
        /// Decodes a true-colour TGA, uncompressed (type 2) or run-length (type 10), of 24 or 32 bits
        /// and either row origin; 24 bits give alpha 255.
        /// </summary>
        static Texture2D LoadTga(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            int type = data[2], width = BitConverter.ToUInt16(data, 12), height = BitConverter.ToUInt16(data, 14), bytes = data[16] / 8;
            if ((type != 2 && type != 10) || (bytes != 3 && bytes != 4))
                throw new NotSupportedException(path + ": only true-colour TGA files of 24 or 32 bits are read");
            int pos = 18 + data[0] + (data[1] == 1 ? BitConverter.ToUInt16(data, 5) * ((data[7] + 7) / 8) : 0);
            Color32[] read = new Color32[width * height];
            for (int n = 0; n < read.Length;)
            {
                // A run-length packet's header gives its pixel count and whether one pixel repeats.
                int count = 1;
                bool run = false;
                if (type == 10)
                {
                    count = (data[pos] & 0x7f) + 1;
                    run = (data[pos++] & 0x80) != 0;
                }
                for (int k = 0; k < count && n < read.Length; k++, n++)
                {
                    read[n] = new Color32(data[pos + 2], data[pos + 1], data[pos], bytes == 4 ? data[pos + 3] : (byte)255);
                    if (!run || k == count - 1)
                        pos += bytes;
                }
            }
            bool topFirst = (data[17] & 0x20) != 0;
            Texture2D tex = new Texture2D { width = width, height = height, m_pixels = new Color32[read.Length] };
            for (int row = 0; row < height; row++)
                Array.Copy(read, row * width, tex.m_pixels, (topFirst ? height - 1 - row : row) * width, width);
            return tex;
        }

        /// <summary>y counts from the bottom row.</summary>
        public Color GetPixel(int x, int y) { return m_pixels[y * width + x]; }
    }

    public class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>There is no scene view here: gizmos draw nothing.</summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f); } }

        public static Color green { get { return new Color(0f, 1f, 0f); } }

        public static Color red { get { return new Color(1f, 0f, 0f); } }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        static byte ToByte(float f) { return (byte)System.Math.Round(System.Math.Max(0f, System.Math.Min(1f, f)) * 255f); }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public static Vector2 zero { get { return new Vector2(); } }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
