// Stand-in for the Unity engine: textures, materials, meshes, cameras, lights, text meshes,
// audio and animation components. Nothing is rendered or played: they hold their state, and
// textures know their size (and pixels, when set) and can be written as PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public enum CameraType { Game = 1, SceneView = 2, Preview = 4, VR = 8, Reflection = 16 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    [Flags] public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, AnyEmissive = 3, EmissiveIsBlack = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipChain arguments are ignored, so only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Takes the size from a PNG or JPEG header; the pixels are not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            pixels = null;
            if (ImageSize(data, out int w, out int h)) { width = w; height = h; return true; }
            width = height = 8;
            return false;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int marker = d[i + 1];
                int len = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }

        Color32[] Pixels => pixels ?? (pixels = new Color32[width * height]);
        /// <summary>
        /// Stores the given array as it is, without checking its length against width times height.
        /// Unity reports an error when the count is wrong.
        /// </summary>
        public void SetPixels32(Color32[] colors) => pixels = colors;
        /// <summary>
        /// Returns the texture's own array, so writing into it changes the texture. Unity's
        /// GetPixels32 returns a new array on each call.
        /// </summary>
        public Color32[] GetPixels32() => Pixels;
        /// <summary>
        /// Copies nothing here, so the pixels stay as they were, whereas Unity's ReadPixels reads
        /// them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }

        /// <summary>A real PNG file of the texture's size and pixels (blank when none were set).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            var px = pixels;
            var row = new byte[width * 4 + 1];
            using (var z = new DeflateStream(raw, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    if (px != null)
                        for (int x = 0; x < width; x++)
                        {
                            var c = px[y * width + x];
                            row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
                        }
                    z.Write(row, 0, row.Length);
                }
            var data = raw.ToArray();
            var idat = new MemoryStream();
            idat.WriteByte(0x78); idat.WriteByte(0x01);
            idat.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            if (px == null) { /* adler of all zero rows: a stays 1, b grows by 1 per byte */ b = (uint)((long)row.Length * height % 65521); }
            else
                for (int y = height - 1; y >= 0; y--)
                {
                    a = (a + 0) % 65521; b = (b + a) % 65521;
                    for (int x = 0; x < width; x++)
                    {
                        var c = px[y * width + x];
                        foreach (byte v in new[] { c.r, c.g, c.b, c.a }) { a = (a + v) % 65521; b = (b + a) % 65521; }
                    }
                }
            uint adler = b << 16 | a;
            idat.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width); BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static uint[] crcTable;
        static void Chunk(Stream s, string type, byte[] data)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte v in head.Skip(4).Concat(data)) crc = crcTable[(crc ^ v) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            BigEndian(tail, 0, crc ^ 0xFFFFFFFF);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class WebCamTexture : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot is ignored and not stored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, whereas Unity's Shader.Find returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Holds named colours, numbers, textures and keywords.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public Material(Shader shader) { this.shader = shader; name = shader?.name; props["_Color"] = Color.white; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            globalIlluminationFlags = source.globalIlluminationFlags;
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => props.TryGetValue("_MainTex", out var t) ? (Texture)t : null; set => props["_MainTex"] = value; }
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var c) && c is Color col ? col : Color.clear;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var f) ? Convert.ToSingle(f) : 0;
        public void SetInt(string name, int value) => props[name] = (float)value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        /// <summary>
        /// Always reports success and activates nothing.
        /// </summary>
        public bool SetPass(int pass) => true;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int vertexCount => vertices.Length;

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Gives the shared mesh itself, whereas Unity's mesh getter makes this filter its own copy
        /// on first access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
        [NonSerialized] bool instanced;

        /// <summary>This renderer's own copies of its materials, made at first access as in Unity.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                    instanced = true;
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; instanced = true; }
        }
        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set => materials = new[] { value };
        }
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { sharedMaterials = new[] { value }; instanced = false; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public CameraType cameraType = CameraType.Game;
        public float aspect = 16f / 9f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float farClipPlane = 1000f;
        public float nearClipPlane = 0.3f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public bool useOcclusionCulling = true;
        public float depth;
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Plain perspective (or orthographic) projection onto the screen, z = distance in front.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = pixelWidth, h = pixelHeight, a = w / h;
            float nx, ny;
            if (orthographic) { nx = v.x / (orthographicSize * a); ny = v.y / orthographicSize; }
            else
            {
                float f = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                nx = v.x * f / a / v.z; ny = v.y * f / v.z;
            }
            return new Vector3((nx + 1) / 2 * w, (ny + 1) / 2 * h, v.z);
        }
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
        public Color color = Color.white;
        public float range = 10f;
        public float spotAngle = 30f;
        public float bounceIntensity = 1f;
        public LightShadows shadows;
        public float shadowStrength = 1f;
    }

    public class TextMesh : Component
    {
        public string text = "Hello World";
        public int fontSize;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public Font font = new Font("Arial");
        public FontStyle fontStyle;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float spread;
        public float time;
        public int timeSamples;
        public float volume = 1f;
    }

    public class AudioListener : Behaviour { }
    public class GUILayer : Behaviour { }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Keeps its clips by name and which one was played last.</summary>
    public class Animation : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public string playing;
        public void AddClip(AnimationClip clip, string newName) { clip.name = newName; clips.Add(clip); }
        public AnimationClip GetClip(string name) => clips.FirstOrDefault(c => c.name == name);
        public bool Play(string animation)
        {
            if (GetClip(animation) == null) return false;
            playing = animation;
            return true;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public string playing;
        /// <summary>
        /// Only the state name is recorded; layer and normalizedTime are ignored.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => playing = stateName;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    /// <summary>Immediate-mode drawing: keeps what was drawn, shape by shape.</summary>
    public static class GL
    {
        public const int QUADS = 7;
        public class Shape
        {
            public int mode;
            public UnityEngine.Color color;
            public List<Vector3> vertices = new List<Vector3>();
        }
        public static readonly List<Shape> Drawn = new List<Shape>();
        static Shape current;
        static UnityEngine.Color color = UnityEngine.Color.white;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        /// <summary>
        /// Recolours the whole shape that is open, including vertices already given, whereas in
        /// Unity GL.Color affects only the vertices that follow.
        /// </summary>
        public static void Color(UnityEngine.Color c) { color = c; if (current != null) current.color = c; }
        public static void Begin(int mode) => current = new Shape { mode = mode, color = color };
        public static void Vertex3(float x, float y, float z) => current?.vertices.Add(new Vector3(x, y, z));
        public static void End()
        {
            if (current != null) Drawn.Add(current);
            current = null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
}
