// Stand-in for UnityEngine's rendering, IMGUI, particles, physics bodies, audio and animation types (Texture2D, Material, Renderer, GUI, AudioSource, Animation, Animator, CanvasGroup, ...), for running the scripts outside Unity. Plain: they keep their values; nothing is drawn or played.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Keeps its pixels, row 0 at the bottom as in Unity; encodes and decodes real PNG/JPG.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                System.Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }
        public void SetPixels(Color[] colors) { System.Array.Copy(colors, pixels, pixels.Length); }

        /// <summary>Unity uploads the pixels to the GPU here; the stand-in has no GPU copy, its pixels are already current.</summary>
        public void Apply() { }

        /// <summary>Copies a block of the stand-in screen (Host.ScreenPixels, blank when unset) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color[] screen = Host.ScreenPixels;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (dx >= width || dy >= height) continue;
                    int si = sy * Screen.width + sx;
                    pixels[dy * width + dx] = screen != null && si < screen.Length ? screen[si] : new Color(0, 0, 0, 0);
                }
        }

        public byte[] EncodeToPNG() => Encode(false, 0);
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) => Encode(true, quality);

        byte[] Encode(bool jpg, int quality)
        {
            int n = format == TextureFormat.RGB24 || jpg ? 3 : 4;
            var data = new byte[width * height * n];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - y) * width + x];   // image files start at the top row
                    int o = (y * width + x) * n;
                    data[o] = Byte(c.r); data[o + 1] = Byte(c.g); data[o + 2] = Byte(c.b);
                    if (n == 4) data[o + 3] = Byte(c.a);
                }
            var comps = n == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
            var ms = new MemoryStream();
            var writer = new StbImageWriteSharp.ImageWriter();
            if (jpg) writer.WriteJpg(data, width, height, comps, ms, quality);
            else writer.WritePng(data, width, height, comps, ms);
            return ms.ToArray();
        }
        static byte Byte(float v) => (byte)System.MathF.Round(Mathf.Clamp01(v) * 255f);

        /// <summary>Decodes PNG/JPG bytes into this texture, taking the image's size; false when they are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (System.Exception) { return false; }
            width = img.Width; height = img.Height; format = TextureFormat.RGBA32;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int o = (y * width + x) * 4;
                    pixels[(height - 1 - y) * width + x] = new Color(img.Data[o] / 255f, img.Data[o + 1] / 255f, img.Data[o + 2] / 255f, img.Data[o + 3] / 255f);
                }
            return true;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>The same id for the same name, for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    /// <summary>Keeps its properties by id. A colour never set reads white, the default of the shaders' colour properties.</summary>
    public class Material : Object
    {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);
        public Vector2 mainTextureOffset { get; set; }

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<int, Color>(source.colors);
            textures = new Dictionary<int, Texture>(source.textures);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetColor(string name, Color value) { colors[Shader.PropertyToID(name)] = value; }
        public Color GetColor(string name) => colors.TryGetValue(Shader.PropertyToID(name), out var c) ? c : Color.white;
        public void SetTexture(string name, Texture value) { textures[Shader.PropertyToID(name)] = value; }
        public Texture GetTexture(string name) => textures.TryGetValue(Shader.PropertyToID(name), out var t) ? t : null;
        public void SetVector(int nameID, Vector4 value) { vectors[nameID] = value; }
        public Vector4 GetVector(int nameID) => vectors.TryGetValue(nameID, out var v) ? v : default;
    }

    public class Renderer : Component
    {
        sealed class Own { public Material material; }
        readonly Own own = new Own();   // readonly: a copy (Instantiate) makes its own instance
        public bool enabled { get; set; } = true;
        /// <summary>The material copies share (Instantiate copies this reference).</summary>
        public Material sharedMaterial { get; set; }
        /// <summary>As Unity's: the first read makes this renderer its own copy of the shared material.</summary>
        public Material material => own.material ?? (own.material = sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material());
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }
    public class TextMesh : Component { public string text { get; set; } }
    public class Font : Object { }

    // ---- IMGUI ----
    public class GUIStyleState { public Texture2D background { get; set; } }
    public class GUIStyle { public GUIStyleState normal { get; set; } = new GUIStyleState(); }
    public class GUISkin : Object { public GUIStyle[] customStyles { get; set; } = new GUIStyle[0]; }

    /// <summary>Draws nothing: each call is recorded in Host.GuiDrawn for this frame.</summary>
    public static class GUI
    {
        public static void Box(Rect position, string text) => Box(position, text, null);
        public static void Box(Rect position, string text, GUIStyle style) => Host.GuiDrawn.Add(new Host.GuiItem("Box", position, text, style?.normal.background, style));
        public static void DrawTexture(Rect position, Texture image) => Host.GuiDrawn.Add(new Host.GuiItem("DrawTexture", position, null, image, null));
        public static bool Button(Rect position, string text) => Button(position, text, null);
        /// <summary>True when this frame's host click (bottom-left origin) falls in the rect, in GUI space (top-left origin).
        /// As in Unity, the first button drawn under the click takes it.</summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Host.GuiDrawn.Add(new Host.GuiItem("Button", position, text, style?.normal.background, style));
            Vector2? p = Host.ClickPoint;
            if (p == null || Host.guiClickUsed || !position.Contains(new Vector2(p.Value.x, Screen.height - p.Value.y))) return false;
            Host.guiClickUsed = true;
            return true;
        }
    }

    // ---- Particles, physics bodies ----
    /// <summary>Plays from its creation (play on awake) for <see cref="duration"/> seconds of game time, or until Stop.</summary>
    public class ParticleSystem : Component
    {
        sealed class Run { public bool playing = true; public float start = Time.time; }
        readonly Run run = new Run();   // readonly: a copy (Instantiate) starts its own run when it is made
        public float duration { get; set; } = 1f;
        public bool isPlaying => run.playing && Time.time < run.start + duration;
        public void Play() { run.playing = true; run.start = Time.time; }
        public void Stop() { run.playing = false; }
        public bool IsAlive(bool withChildren)
        {
            if (!withChildren) return isPlaying;
            foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p.isPlaying) return true;
            return false;
        }
    }

    public class Rigidbody : Component { public bool useGravity { get; set; } = true; }

    public struct ContactPoint
    {
        public Vector3 point { get; }
        public ContactPoint(Vector3 point) { this.point = point; }
    }
    /// <summary>Made by the host for an OnCollisionEnter message.</summary>
    public class Collision
    {
        public ContactPoint[] contacts { get; }
        public Collision(params ContactPoint[] contacts) { this.contacts = contacts; }
    }

    // ---- Audio ----
    /// <summary>Holds the downloaded bytes; nothing decodes them.</summary>
    public class AudioClip : Object { public byte[] data; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        /// <summary>The last clip given to PlayOneShot.</summary>
        public AudioClip lastOneShot { get; private set; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
    }

    // ---- Animation ----
    public class AnimationClip : Object { public float length { get; set; } }

    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; internal set; }
    }

    /// <summary>Legacy animation: a state per added clip, marked playing by Play until Stop.</summary>
    public class Animation : Behaviour
    {
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();   // readonly: a copy has its own

        public void AddClip(AnimationClip clip, string newName) { clips.Add(clip); clipNames.Add(newName); }

        /// <summary>The state of the clip added under that name, else null (as Unity).</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (states.TryGetValue(name, out var s)) return s;
                int i = clipNames.IndexOf(name);
                return i < 0 ? null : states[name] = new AnimationState { name = name, clip = clips[i] };
            }
        }

        /// <summary>Plays the named clip and stops the others; false when there is no such clip.</summary>
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null) return false;
            foreach (var s in states.Values) s.enabled = false;
            target.enabled = true;
            return true;
        }
        public bool IsPlaying(string name) => this[name]?.enabled == true;
        /// <summary>Stops every clip and rewinds it.</summary>
        public void Stop() { foreach (var s in states.Values) { s.enabled = false; s.time = 0f; } }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last asked for.</summary>
        public string currentState => played.Count > 0 ? played[played.Count - 1] : null;
        /// <summary>Every state asked for, in order.</summary>
        public List<string> played { get; } = new List<string>();
        public void Play(string stateName) => played.Add(stateName);
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    // ---- Host controls ----
    public static partial class Host
    {
        /// <summary>What the stand-in screen shows, Screen.width × Screen.height, row 0 at the bottom; null reads as transparent black.</summary>
        public static Color[] ScreenPixels;

        /// <summary>One IMGUI call of this frame: kind is "Box", "Button" or "DrawTexture".</summary>
        public class GuiItem
        {
            public string kind; public Rect rect; public string text; public Texture texture; public GUIStyle style;
            public GuiItem(string kind, Rect rect, string text, Texture texture, GUIStyle style) { this.kind = kind; this.rect = rect; this.text = text; this.texture = texture; this.style = style; }
            public override string ToString() => kind + " " + rect + (text != null ? " \"" + text + "\"" : "") + (texture != null ? " " + texture.name : "");
        }
        /// <summary>The IMGUI calls of the last frame's OnGUI pass, in order.</summary>
        public static readonly List<GuiItem> GuiDrawn = new List<GuiItem>();
        internal static bool guiClickUsed;

        /// <summary>Called by the frame loop before OnGUI: a new frame draws afresh.</summary>
        public static void BeginGuiFrame() { GuiDrawn.Clear(); guiClickUsed = false; }
    }
}
