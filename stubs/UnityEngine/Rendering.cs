// Stand-in for UnityEngine's rendering, IMGUI, particles, physics bodies, audio and animation types (Texture2D, Material, Renderer, GUI, AudioSource, Animation, Animator, CanvasGroup, ...), for running the scripts outside Unity. Plain: they keep their values; nothing is drawn or played.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

// Keeps its pixels, row 0 at the bottom as in Unity; encodes and decodes real PNG/JPG.
public class Texture2D : Texture
{
    Color[] pixels;
    TextureFormat format;

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
        this.width = width; this.height = height; format = textureFormat;
        pixels = new Color[width * height];
    }

    public Color GetPixel(int x, int y) => pixels[System.Math.Clamp(y, 0, height - 1) * width + System.Math.Clamp(x, 0, width - 1)];
    public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
    {
        var block = new Color[blockWidth * blockHeight];
        for (int j = 0; j < blockHeight; j++)
            System.Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
        return block;
    }
    public void SetPixels(Color[] colors) { System.Array.Copy(colors, pixels, pixels.Length); }

    // No GPU copy: the pixels are already current.
    public void Apply() { }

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

    public byte[] EncodeToPNG() => Encode(false);
    public byte[] EncodeToJPG() => Encode(true);

    byte[] Encode(bool jpg)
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
        if (jpg) writer.WriteJpg(data, width, height, comps, ms, 75);
        else writer.WritePng(data, width, height, comps, ms);
        return ms.ToArray();
    }
    static byte Byte(float v) => (byte)System.MathF.Round(Mathf.Clamp01(v) * 255f);

    // Takes the image's size; false when the bytes are no PNG/JPG.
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
    static readonly Dictionary<string, int> ids = new();
    // The same id for the same name, for the whole run.
    public static int PropertyToID(string name)
    {
        if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
        return id;
    }
}

// Keeps its properties by id; a colour never set reads white, the shaders' default.
public class Material : Object
{
    readonly Dictionary<int, object> properties = new();
    public Vector2 mainTextureScale { get; set; } = new(1, 1);
    public Vector2 mainTextureOffset { get; set; }

    public Material() { }
    public Material(Material source)
    {
        name = source.name;
        properties = new Dictionary<int, object>(source.properties);
        mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset;
    }

    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
    public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
    public Color GetColor(string name) => properties.GetValueOrDefault(Shader.PropertyToID(name)) is Color c ? c : Color.white;
    public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
    public Texture GetTexture(string name) => properties.GetValueOrDefault(Shader.PropertyToID(name)) as Texture;
    public void SetVector(int nameID, Vector4 value) { properties[nameID] = value; }
    public Vector4 GetVector(int nameID) => properties.GetValueOrDefault(nameID) is Vector4 v ? v : default;
}

public class Renderer : Component
{
    sealed class Own { public Material material; }
    readonly Own own = new();   // readonly: a copy (Instantiate) makes its own instance
    Material shared;   // copied by Instantiate
    public bool enabled { get; set; } = true;
    // As Unity's: the first read makes this renderer its own copy of the shared material.
    public Material material => own.material ?? (own.material = shared = shared != null ? new Material(shared) : new Material());
}
public class MeshRenderer : Renderer { }
public class MeshFilter : Component { }
public class TextMesh : Component { public string text { get; set; } }
public class Font : Object { }

public class GUIStyleState { public Texture2D background { get; set; } }
public class GUIStyle { public GUIStyleState normal { get; set; } = new(); }
public class GUISkin : Object { public GUIStyle[] customStyles { get; set; } = new GUIStyle[0]; }

// Draws nothing: each call is recorded in Host.GuiDrawn.
public static class GUI
{
    public static void Box(Rect position, string text, GUIStyle style) => Host.GuiDrawn.Add(new Host.GuiItem("Box", position, text, style?.normal.background, style));
    public static void DrawTexture(Rect position, Texture image) => Host.GuiDrawn.Add(new Host.GuiItem("DrawTexture", position, null, image, null));
    public static bool Button(Rect position, string text) => Button(position, text, null);
    // True when this frame's host click falls in the rect (GUI space: top-left origin); the first button drawn under it takes it.
    public static bool Button(Rect position, string text, GUIStyle style)
    {
        Host.GuiDrawn.Add(new Host.GuiItem("Button", position, text, style?.normal.background, style));
        Vector2? p = Host.ClickPoint;
        if (p == null || Host.guiClickUsed || !position.Contains(new Vector2(p.Value.x, Screen.height - p.Value.y))) return false;
        Host.guiClickUsed = true;
        return true;
    }
}

// Plays from its creation (play on awake) for duration seconds of game time.
public class ParticleSystem : Component
{
    readonly float start = Time.time;   // readonly: a copy (Instantiate) starts its own run when it is made
    public float duration { get; set; } = 1f;
    public bool IsAlive(bool withChildren) =>
        withChildren ? System.Array.Exists(GetComponentsInChildren<ParticleSystem>(), p => p.IsAlive(false)) : Time.time < start + duration;
}

public class Rigidbody : Component { public bool useGravity { get; set; } = true; }

public struct ContactPoint(Vector3 point) { public Vector3 point { get; } = point; }
// Made by the host for OnCollisionEnter.
public class Collision(params ContactPoint[] contacts) { public ContactPoint[] contacts { get; } = contacts; }

// Holds the downloaded bytes, undecoded.
public class AudioClip : Object { public byte[] data; }

public class AudioSource : Behaviour
{
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public bool isPlaying { get; private set; }
    public AudioClip lastOneShot { get; private set; }
    public void Play() { isPlaying = true; }
    public void Pause() { isPlaying = false; }
    public void Stop() { isPlaying = false; }
    public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
}

public class AnimationClip : Object { public float length { get; set; } }

public class AnimationState
{
    public float speed { get; set; } = 1f;
    public float time { get; set; }
    public bool enabled { get; internal set; }
}

// Legacy animation: a state per added clip.
public class Animation : Behaviour
{
    List<string> clipNames = new();
    readonly Dictionary<string, AnimationState> states = new();   // readonly: a copy has its own

    public void AddClip(AnimationClip clip, string newName) { clipNames.Add(newName); }

    // Null for a clip never added, as Unity.
    public AnimationState this[string name] =>
        states.TryGetValue(name, out var s) ? s : clipNames.Contains(name) ? states[name] = new AnimationState() : null;

    // Stops the others; false when there is no such clip.
    public bool Play(string animation)
    {
        AnimationState target = this[animation];
        if (target == null) return false;
        foreach (var s in states.Values) s.enabled = false;
        target.enabled = true;
        return true;
    }
    public bool IsPlaying(string name) => this[name]?.enabled == true;
    // Stops and rewinds every clip.
    public void Stop() { foreach (var s in states.Values) { s.enabled = false; s.time = 0f; } }
}

public class Animator : Behaviour
{
    // The state last asked for.
    public string currentState => played.Count > 0 ? played[played.Count - 1] : null;
    // Every state asked for, in order.
    public List<string> played { get; } = new();
    public void Play(string stateName) => played.Add(stateName);
}

public class CanvasGroup : Behaviour
{
    float m_Alpha = 1f;
    public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
}

public static partial class Host
{
    // The stand-in screen, Screen.width × Screen.height, row 0 at the bottom; null reads as transparent black.
    public static Color[] ScreenPixels;

    // One IMGUI call of this frame: kind is "Box", "Button" or "DrawTexture".
    public record GuiItem(string kind, Rect rect, string text, Texture texture, GUIStyle style);
    // The IMGUI calls of the last OnGUI pass, in order.
    public static readonly List<GuiItem> GuiDrawn = new();
    internal static bool guiClickUsed;

    // Called by the frame loop before OnGUI.
    public static void BeginGuiFrame() { GuiDrawn.Clear(); guiClickUsed = false; }
}
