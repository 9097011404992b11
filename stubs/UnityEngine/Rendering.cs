// Stand-ins for the engine's rendering, sound, particles and animation: plain objects that keep the
// state the scripts set and read (nothing is drawn or heard). Camera projection is real, and
// Texture2D keeps pixels so a capture can be written as PNG and read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Materials keep a property bag keyed by name, and integer ids are mapped back to names
    /// through Shader's table. Renderers copy a shared material the first time material is read.
    /// Texture2D stores its pixels bottom row first, and ImageCodec converts them to and from PNG
    /// bytes.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// This always returns a new shader and never null, unlike Unity, which gives null for a
        /// name it does not know.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; }
        internal static string NameOf(int id) => ids.FirstOrDefault(kv => kv.Value == id).Key;
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue;
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
            foreach (var k in source.keywords) keywords.Add(k);
        }
        Material() { }

        T Get<T>(string n, T def) => props.TryGetValue(n, out var v) && v is T t ? t : def;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        /// <summary>
        /// The value is stored under "_MainTex_ST", but SetTextureScale("_MainTex", ...) writes
        /// "_MainTex_Scale". So the two never see each other's value, as they do in Unity.
        /// </summary>
        public Vector2 mainTextureScale { get => Get("_MainTex_ST", Vector2.one); set => props["_MainTex_ST"] = value; }
        /// <summary>
        /// This is always true, unlike Unity, which answers from the shader's properties.
        /// </summary>
        public bool HasProperty(string n) => true;
        public void SetColor(string n, Color c) => props[n] = c;
        public void SetColor(int id, Color c) => SetColor(Shader.NameOf(id), c);
        public Color GetColor(string n) => Get(n, Color.white);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetFloat(string n, float f) => props[n] = f;
        public void SetFloat(int id, float f) => SetFloat(Shader.NameOf(id), f);
        public float GetFloat(string n) => Get(n, 0f);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string n, int i) => props[n] = (float)i;
        public int GetInt(string n) => (int)Get(n, 0f);
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public void SetVector(int id, Vector4 v) => SetVector(Shader.NameOf(id), v);
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public void SetTexture(int id, Texture t) => SetTexture(Shader.NameOf(id), t);
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 o) => props[n + "_Offset"] = o;
        public Vector2 GetTextureOffset(string n) => Get(n + "_Offset", Vector2.zero);
        public void SetTextureScale(string n, Vector2 s) => props[n + "_Scale"] = s;
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color32[Math.Max(0, width * height)];
        }
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
        public static Texture2D blackTexture => new Texture2D(4, 4);

        /// <summary>
        /// Out-of-range coordinates are always clamped, whatever wrapMode says. Unity clamps or
        /// repeats them by wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public void SetPixels(Color[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }

        /// <summary>Reads the screen: nothing is rendered here, so the region reads as the clear colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>Decodes a PNG (8-bit RGB/RGBA/grey, non-interlaced) or takes a JPEG's size.
        /// Anything else gives the engine's 8x8 error texture and returns false.</summary>
        public bool LoadImage(byte[] data)
        {
            if (ImageCodec.TryDecodePng(data, out var w, out var h, out var px) || ImageCodec.TryReadJpegSize(data, out w, out h, out px))
            {
                width = w; height = h; pixels = px;
                return true;
            }
            width = 8; height = 8; pixels = Enumerable.Repeat(new Color32(255, 0, 255, 255), 64).ToArray();
            return false;
        }
        public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);
        public byte[] EncodeToPNG() => ImageCodec.EncodePng(width, height, pixels);
        /// <summary>
        /// This gives PNG bytes, not a JPEG as in Unity.
        /// </summary>
        public byte[] EncodeToJPG() => EncodeToPNG();
    }

    static class ImageCodec
    {
        static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static byte[] EncodePng(int w, int h, Color32[] px)
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { var p = px[y * w + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var ms = new MemoryStream();
            ms.Write(signature);
            var ihdr = new byte[13];
            BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(ms, "IHDR", ihdr);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static int BE(byte[] b, int o) => (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[4]; BE(head, 0, data.Length); s.Write(head);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            var crc = new byte[4]; BE(crc, 0, (int)Crc(body)); s.Write(crc);
        }

        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }

        internal static bool TryDecodePng(byte[] d, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (d == null || d.Length < 33 || !d.Take(8).SequenceEqual(signature)) return false;
            int pos = 8, depth = 0, ctype = 0, interlace = 0;
            var idat = new MemoryStream();
            while (pos + 8 <= d.Length)
            {
                int len = BE(d, pos); var type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                if (len < 0 || pos + 12 + len > d.Length) return false;
                if (type == "IHDR") { w = BE(d, pos + 8); h = BE(d, pos + 12); depth = d[pos + 16]; ctype = d[pos + 17]; interlace = d[pos + 20]; }
                else if (type == "IDAT") idat.Write(d, pos + 8, len);
                else if (type == "IEND") break;
                pos += 12 + len;
            }
            int channels = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 4 ? 2 : ctype == 6 ? 4 : 0;
            if (w <= 0 || h <= 0 || depth != 8 || channels == 0 || interlace != 0) return false;
            byte[] raw;
            try { idat.Position = 0; using var zs = new ZLibStream(idat, CompressionMode.Decompress); var o = new MemoryStream(); zs.CopyTo(o); raw = o.ToArray(); }
            catch (InvalidDataException) { return false; }
            int stride = w * channels;
            if (raw.Length < h * (stride + 1)) return false;
            var prev = new byte[stride]; var cur = new byte[stride];
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int add = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    cur[i] = (byte)(cur[i] + add);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * channels;
                    px[(h - 1 - y) * w + x] = channels == 1 ? new Color32(cur[o], cur[o], cur[o], 255)
                        : channels == 2 ? new Color32(cur[o], cur[o], cur[o], cur[o + 1])
                        : new Color32(cur[o], cur[o + 1], cur[o + 2], channels == 4 ? cur[o + 3] : (byte)255);
                }
                var t = prev; prev = cur; cur = t;
            }
            return true;
        }

        internal static bool TryReadJpegSize(byte[] d, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int pos = 2;
            while (pos + 9 < d.Length)
            {
                if (d[pos] != 0xFF) return false;
                int marker = d[pos + 1], len = (d[pos + 2] << 8) | d[pos + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[pos + 5] << 8) | d[pos + 6]; w = (d[pos + 7] << 8) | d[pos + 8];
                    px = Enumerable.Repeat(new Color32(255, 255, 255, 255), w * h).ToArray();
                    return w > 0 && h > 0;
                }
                pos += 2 + len;
            }
            return false;
        }
    }


    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
        /// <summary>
        /// pixelsPerUnit is ignored. The bounds always use 100 pixels per unit and ignore the
        /// pivot, unlike Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int vertexCount => vertices.Length;
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
        /// <summary>
        /// channel is ignored, so any channel overwrites uv. In Unity, channel 1 and up fill
        /// further UV sets.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> u) => uv = u.ToArray();
        public void SetColors(List<Color> c) => colors = c.ToArray();
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled = true;
        /// <summary>
        /// This is true for any enabled renderer on an active object. Unity reports true only while
        /// some camera sees it.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        /// <summary>
        /// The bounds are built from the position and lossy scale, not from a mesh as in Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material[] sharedMaterials { get => mats; set => mats = value ?? new Material[0]; }
        /// <summary>The renderer's own copy of its first material, made on first use as the engine does.</summary>
        public Material material
        {
            get { Instance(0); return sharedMaterial; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Instance(i); return (Material[])mats.Clone(); }
            set => mats = value ?? new Material[0];
        }
        [NonSerialized] bool[] owned = new bool[0];
        void Instance(int i)
        {
            if (mats.Length == 0) { mats = new Material[] { new Material((Shader)null) }; }
            if (owned.Length != mats.Length) Array.Resize(ref owned, mats.Length);
            if (!owned[i] && mats[i] != null) { mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" }; owned[i] = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; public Transform rootBone; }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1, range = 10, spotAngle = 30, shadowStrength = 1, bounceIntensity = 1;
        public LightType type = LightType.Directional;
        public LightShadows shadows;
        public int cullingMask = -1;
        public Texture cookie;
    }

    public class Projector : Behaviour
    {
        public Material material;
        public float nearClipPlane = 0.1f, farClipPlane = 100, fieldOfView = 30, aspectRatio = 1, orthographicSize = 10;
        public bool orthographic;
        public int ignoreLayers;
    }

    public class LODGroup : Component
    {
        public bool enabled = true;
        public float size = 1;
        public int lodCount => 1;
        public void RecalculateBounds() { }
    }


    // ---- camera ----
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A perspective camera: ScreenPointToRay and WorldToScreenPoint project for real.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public bool allowHDR, allowMSAA;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera current => main;
        public static Camera[] allCameras => FindObjectsOfType<Camera>();
        /// <summary>
        /// This is the full screen size. rect is ignored here and in the projections, unlike Unity,
        /// which uses the camera's viewport.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;
        public void Render() { }

        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            if (orthographic)
                return new Ray(transform.TransformPoint(Vector3.zero) + transform.rotation * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0), transform.forward);
            var dir = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (orthographic)
                return new Vector3((local.x / (orthographicSize * aspect) + 1) * 0.5f * Screen.width, (local.y / orthographicSize + 1) * 0.5f * Screen.height, local.z);
            float z = local.z;
            if (Math.Abs(z) < 1e-6f) z = 1e-6f;
            float nx = local.x / (z * TanHalf * aspect), ny = local.y / (z * TanHalf);
            return new Vector3((nx + 1) * 0.5f * Screen.width, (ny + 1) * 0.5f * Screen.height, local.z);
        }

        /// <summary>
        /// p.z is taken as a distance along the ray. Unity treats it as depth along the camera's
        /// forward axis, so points off the centre land at a smaller depth here.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => ScreenPointToRay(p).GetPoint(p.z);
        public Vector3 WorldToViewportPoint(Vector3 w) { var s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(new Vector3(v.x * Screen.width, v.y * Screen.height, 0));
    }


    // ---- sound ----
    public class AudioClip : Object
    {
        public float length { get; set; } = 1;
        public int samples => (int)(length * frequency);
        public int frequency => 44100;
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, time, spatialBlend, panStereo;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        /// <summary>Every clip played through PlayOneShot, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        /// <summary>
        /// isPlaying stays true until Stop or Pause, even after the clip's length has passed
        /// without loop. In Unity it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; isPaused = false; time = 0; }
        public void Play(ulong delay) => Play();
        /// <summary>
        /// The delay is ignored and play starts at once.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) => oneShots.Add(c);
        public void PlayOneShot(AudioClip c, float volumeScale) => oneShots.Add(c);
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void UnPause() { if (isPaused) { isPlaying = true; isPaused = false; } }
        /// <summary>
        /// This does nothing, whereas Unity makes a temporary source that plays the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    // ---- animation ----
    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        /// <summary>
        /// length is always 1 and IsTag is always false, unlike Unity.
        /// </summary>
        public float length => 1;
        /// <summary>
        /// This uses string.GetHashCode, so it does not equal Animator.StringToHash of the state's
        /// name as it does in Unity.
        /// </summary>
        public int fullPathHash => stateName == null ? 0 : stateName.GetHashCode();
        public int shortNameHash => fullPathHash;
        public bool IsName(string name) => stateName == name;
        public bool IsTag(string tag) => false;
    }

    public class RuntimeAnimatorController : Object { }
    public class Avatar : Object { }

    /// <summary>Keeps the parameters set on it; Play/CrossFade set the current state's name.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>Triggers set and not yet consumed.</summary>
        public readonly HashSet<string> triggers = new HashSet<string>();
        string state = "Idle";
        public float speed = 1;
        public bool applyRootMotion;
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        public AnimatorCullingMode cullingMode;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        /// <summary>Sub-state machines by the trigger that enters them, with their behaviours (the controller's shape).</summary>
        public readonly Dictionary<string, List<StateMachineBehaviour>> stateMachines = new Dictionary<string, List<StateMachineBehaviour>>();

        public void SetFloat(string n, float v) => parameters[n] = v;
        public void SetFloat(string n, float v, float dampTime, float deltaTime)
        {
            float cur = GetFloat(n);
            parameters[n] = dampTime <= 0 || deltaTime <= 0 ? v : cur + (v - cur) * Math.Min(1f, deltaTime / dampTime);
        }
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0;
        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && v is bool b && b;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) && v is int i ? i : 0;
        public void SetTrigger(string n)
        {
            triggers.Add(n);
            if (stateMachines.TryGetValue(n, out var list))
                foreach (var b in list) b.OnStateMachineEnter(this, Animator.StringToHash(n));
        }
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (var c in name) h = h * 31 + c; return h; } }
        public void ResetTrigger(string n) => triggers.Remove(n);
        public bool IsInTransition(int layer) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { stateName = state };
        /// <summary>Enters a state: the state machine behaviours get OnStateEnter.</summary>
        public void Play(string stateName) => Play(stateName, 0, 0);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0);
        /// <summary>
        /// normalizedTime is ignored, and the state's normalizedTime stays 0.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            foreach (var b in behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(layer), layer);
        }
        /// <summary>
        /// This jumps to the state at once, whereas Unity blends over the duration.
        /// </summary>
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void Rebind() { parameters.Clear(); triggers.Clear(); }
        public T GetBehaviour<T>() where T : StateMachineBehaviour => behaviours.OfType<T>().FirstOrDefault();
    }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

}
