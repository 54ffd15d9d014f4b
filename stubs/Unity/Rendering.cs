// Stand-in for Unity's rendering side: Screen, Camera (a simple pinhole projection, nothing is
// drawn), Renderer/MeshRenderer and Material (a property store; every model is a unit cube),
// Shader, textures (Texture2D keeps its pixels and writes real PNG files; a camera renders nothing,
// so read-back pixels are blank), Sprite, Canvas, RectTransform, ColorUtility, Font, Animator and
// ParticleSystem (nothing plays).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>The device's screen size.</summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        // Half extents of the view at distance z in front of the camera.
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 half = HalfSize(p.z);
            var local = new Vector3((p.x / pixelWidth * 2f - 1f) * half.x, (p.y / pixelHeight * 2f - 1f) * half.y, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfSize(local.z);
            if (half.x == 0 || half.y == 0) return new Vector3(0, 0, local.z);
            return new Vector3((local.x / half.x + 1f) * 0.5f * pixelWidth, (local.y / half.y + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, NearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(p.x, p.y, NearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        /// <summary>Nothing is drawn: the target texture keeps its (blank) pixels.</summary>
        public void Render() { }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = { new Material((Shader)null) };
        [NonSerialized] bool m_Instanced;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copies of its materials.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray();
        }

        /// <summary>World bounds of the model, which here is a unit cube about the object's origin.</summary>
        public Bounds bounds { get { return Bounds.Transformed(transform, Bounds.UnitCube); } }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is known: a shader is only its name here.</summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>A property store: colours, textures, floats and the shader.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props;

        public Material(Shader shader) { this.shader = shader; m_Props = new Dictionary<string, object>(); }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Props = new Dictionary<string, object>(source.m_Props);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { return m_Props.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture GetTexture(string name) { return m_Props.TryGetValue(name, out object v) ? v as Texture : null; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        // The engine keeps a texture until it is destroyed (Resources.FindObjectsOfTypeAll lists them).
        internal static readonly List<Texture> s_Alive = new List<Texture>();
        protected Texture() { lock (s_Alive) s_Alive.Add(this); }
        internal override void DestroyNow() { base.DestroyNow(); lock (s_Alive) s_Alive.Remove(this); }

        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            base.width = w;
            base.height = h;
            m_Pixels = new Color32[Math.Max(0, w * h)];
        }

        /// <summary>Copies from the active render texture; a camera draws nothing here, so those pixels are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    m_Pixels[dy * width + dx] = rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : default(Color32);
                }
        }

        public void Apply() { }

        /// <summary>Reads the size of PNG data and keeps it; other data fails.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            Resize(w, h);
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            return false;
        }

        /// <summary>A real PNG (8-bit RGBA) of the texture's pixels, top row first as PNG has it.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Put(ihdr, 0, width); Put(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            Put(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        /// <summary>Nothing renders into it, so every pixel stays blank.</summary>
        internal Color32 GetPixel(int x, int y) { return default(Color32); }
    }

    public class Sprite : Object { }

    public class Canvas : Behaviour { }

    /// <summary>A Transform with a UI rectangle: anchors, pivot, size and anchored position.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

        /// <summary>The rectangle in local space: the size delta plus the parent's size between the anchors.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size += new Vector2((anchorMax.x - anchorMin.x) * pr.width, (anchorMax.y - anchorMin.y) * pr.height);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        /// <summary>Reads #RGB, #RGBA, #RRGGBB or #RRGGBBAA.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(ch => new string(ch, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (hex.Length == 6) v = v << 8 | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }

    public class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname }; }
    }

    /// <summary>No animation runs.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { }
    }

    /// <summary>No particles are drawn; the system keeps whether it plays.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop(bool withChildren) { isPlaying = false; }
    }
}
