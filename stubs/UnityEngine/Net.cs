// Stand-in for UnityEngine's downloads and asset loading (WWW, AssetBundle, Resources, AsyncOperation), for running the scripts outside Unity.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine;

// A real fetch on a background task: file:// from disk, http(s):// with HttpClient.
public class WWW : CustomYieldInstruction, IDisposable
{
    static readonly HttpClient client = new();
    readonly string url;
    volatile bool done;
    float _progress;
    byte[] _bytes;
    string _error;
    AudioClip clip;
    AssetBundle bundle;

    public WWW(string url)
    {
        this.url = url;
        // Frames here run faster than real time, so a local file is read at once, as it is within a frame in Unity.
        if (url.StartsWith("file://")) Load(() => { _bytes = File.ReadAllBytes(url.Substring("file://".Length)); return Task.CompletedTask; }).Wait();
        else Task.Run(() => Load(Fetch));
    }

    async Task Load(Func<Task> read)
    {
        try { await read(); }
        catch (Exception e) { _error = e.Message; }
        _progress = 1f;
        done = true;
    }

    async Task Fetch()
    {
        using var resp = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        if (!resp.IsSuccessStatusCode) { _error = (int)resp.StatusCode + " " + resp.ReasonPhrase; return; }
        long? length = resp.Content.Headers.ContentLength;
        using var s = await resp.Content.ReadAsStreamAsync();
        var ms = new MemoryStream();
        var buf = new byte[81920];
        int n;
        while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
        {
            ms.Write(buf, 0, n);
            if (length > 0) _progress = System.Math.Min(1f, (float)ms.Length / length.Value);
        }
        _bytes = ms.ToArray();
    }

    public bool isDone => done;
    public override bool keepWaiting => !done;
    public float progress => _progress;
    public string error => done ? _error : null;
    public byte[] bytes => done && _bytes != null ? _bytes : Array.Empty<byte>();
    public string text => Encoding.UTF8.GetString(bytes);

    // A new texture on each read, as Unity's.
    public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

    // Releases the downloaded bytes.
    public void Dispose() => _bytes = null;

    public AudioClip audioClip => clip ?? (clip = new AudioClip { name = FileStem(), data = bytes });
    public AssetBundle assetBundle => bundle ?? (bundle = new AssetBundle(FileStem()));

    string FileStem()
    {
        string p = url.Split('?')[0];
        return Path.GetFileNameWithoutExtension(p.Substring(p.LastIndexOf('/') + 1));
    }
}

// Unity bundles can't be read here: the main asset is the prefab registered under the file's name without extension, else an empty GameObject.
public class AssetBundle : Object
{
    public Object mainAsset { get; private set; }

    internal AssetBundle(string assetName)
    {
        name = assetName;
        mainAsset = (Object)Host.GetPrefab(assetName) ?? Host.AsPrefab(new GameObject(assetName));
    }

    public Object LoadAsset(string name, Type type) => (Object)Host.GetPrefab(name) ?? mainAsset;

    public void Unload(bool unloadAllLoadedObjects) { }
}

public static class Resources
{
    // A prefab the host registered under path, else Resources/<path>.png beside the assembly as a Texture2D, else null.
    public static Object Load(string path)
    {
        GameObject prefab = Host.GetPrefab(path);
        if (prefab != null) return prefab;
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
        if (!File.Exists(file)) return null;
        var t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(file));
        t.name = Path.GetFileNameWithoutExtension(file);
        return t;
    }

    public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
}

public class AsyncOperation : YieldInstruction { }
