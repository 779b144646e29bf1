/*
 * Checks cloud targets end to end: SceneBuilder.See marks a target as found, its files come from a
 * server folder under Phone.Root, they are cached under the phone's sdcard folder, and then the
 * target is shown. The tests cover the loading counter, byte-exact caching, a second find served
 * from the cache alone, a target closed mid-load, and a failed download that keeps the target
 * hidden.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Vuforia;
using Xunit;

public class CloudTargetTests
{
    /// <summary>
    /// Cache path of a file as the app stores it, keeping its subfolder such as Video/.
    /// </summary>
    static string Cached(string file) => Path.Combine(Host.PhoneRoot, "sdcard", "IxvaLin", "DATA", file);
    /// <summary>
    /// The server folder is flat, keeping only the file name, so Video/clip.mp4 is served as
    /// clip.mp4.
    /// </summary>
    static string Served(string file) => Path.Combine(Phone.Root, "server", Path.GetFileName(file));
    /// <summary>
    /// The files the poster's description points at; every one must reach the cache byte for byte.
    /// </summary>
    static readonly string[] PosterFiles = { "Image/poster.png", "Image/website.png", "Image/shop.png", "Video/clip.mp4", "Audio/sound.wav" };
    const VideoPlayerHelper.MediaState Playing = VideoPlayerHelper.MediaState.PLAYING;

    [Fact]
    public void FoundPosterDownloadsItsFilesShowingProgressThenPlays()
    {
        Phone.Start();
        var poster = GameObject.Find("poster");
        var loading = poster.transform.Find("root/Loading").gameObject;
        Assert.True(SceneBuilder.See("poster"));
        bool progressShown = false;
        // Steps at most 60 frames while Loading is up, noting whether its TextMesh ever showed a
        // whole number as progress.
        for (int i = 0; i < 60 && loading.activeSelf; i++)
        {
            Host.Step();
            progressShown |= loading.activeSelf && int.TryParse(loading.GetComponentInChildren<TextMesh>().text, out _);
        }
        Assert.True(progressShown);
        Assert.False(loading.activeSelf);
        foreach (var f in PosterFiles) Assert.Equal(File.ReadAllBytes(Served(f)), File.ReadAllBytes(Cached(f)));
        Assert.Equal(8, poster.transform.Find("root/Background").GetComponent<Renderer>().material.mainTexture.width);
        Assert.Equal(new[] { "https://example.com/", "https://example.com/shop" }, poster.GetComponentsInChildren<eButton>().Select(b => b.webUrl));
        Host.Run(1);
        Assert.Equal(Playing, poster.GetComponentInChildren<VideoPlaybackBehaviour>().CurrentState);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FoundCardGetsItsModelWithTheCachedInsideVideoAndItsTouchEffect()
    {
        Phone.Start();
        SceneBuilder.See("card");
        Host.Run(1.5f);
        var card = GameObject.Find("card");
        Assert.False(card.transform.Find("root/Loading").gameObject.activeSelf);
        foreach (var f in new[] { "Model/robot.unity3d", "Model/spark.unity3d", "Video/inside.mp4" }) Assert.True(File.Exists(Cached(f)), f);
        var model = card.transform.Find("root/pos/rotation/targetAniRoot").GetComponentInChildren<eTargetPlayer>();
        Assert.Equal("file:///" + Cached("Video/inside.mp4"), model.GetComponentInChildren<VideoPlaybackBehaviour>().m_path);
        // The touch effect is the prefab registered as spark, which is what a bundle named
        // spark.unity3d yields as its main asset.
        Assert.Same(Host.GetPrefab("spark"), card.GetComponent<eImageTarget>().touchPrefab);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ASecondFindReadsTheCachedFilesEvenWhenTheyAreOnlyAVideo(bool videoOnly)
    {
        var s = Phone.Start();
        // For the video-only case, the served description is rewritten so its num field reads 0
        // and its texture and audio url read none.
        if (videoOnly)
            File.WriteAllText(Served("poster.json"), Regex.Replace(File.ReadAllText(Served("poster.json")).Replace("num\": \"2", "num\": \"0"), "(texture|audio url)\": \"[^\"]*", "$1\": \"none"));
        SceneBuilder.See("poster");
        Host.Run(1.5f);
        LocalTargetTests.Manager(s).OnClick_CloseCurrentTarget();
        SceneBuilder.Lose("poster");
        Host.Run(1);
        // With every served file deleted, the second find has to rely on the cache alone.
        foreach (var f in PosterFiles) File.Delete(Served(f));
        SceneBuilder.See("poster");
        Host.Run(1.5f);
        var poster = GameObject.Find("poster");
        Assert.False(poster.transform.Find("root/Loading").gameObject.activeSelf);
        Assert.Equal(Playing, poster.GetComponentInChildren<VideoPlaybackBehaviour>().CurrentState);
        // A video-only poster has no audio or background to check.
        if (videoOnly) return;
        Assert.True(poster.GetComponentInChildren<AudioSource>().isPlaying);
        Assert.Equal(8, poster.transform.Find("root/Background").GetComponent<Renderer>().material.mainTexture.width);
    }

    [Fact]
    public void ATargetClosedWhileLoadingAndFoundAgainLoadsAfresh()
    {
        var s = Phone.Start();
        SceneBuilder.See("poster");
        // The target is closed and lost in the same frame it was found, before any download step;
        // the next find must start loading again and finish.
        LocalTargetTests.Manager(s).OnClick_CloseCurrentTarget();
        SceneBuilder.Lose("poster");
        SceneBuilder.See("poster");
        Host.Run(1.5f);
        var poster = GameObject.Find("poster");
        Assert.False(poster.transform.Find("root/Loading").gameObject.activeSelf);
        Assert.Equal(Playing, poster.GetComponentInChildren<VideoPlaybackBehaviour>().CurrentState);
    }

    [Fact]
    public void AFailedDownloadNeverShowsTheTarget()
    {
        Phone.Start();
        // With the video missing from the server, the poster stays on Loading, its video never
        // plays or shows, nothing partial is cached, and its buttons stay at zero scale.
        File.Delete(Served("clip.mp4"));
        SceneBuilder.See("poster");
        Host.Run(3);
        var poster = GameObject.Find("poster");
        Assert.True(poster.transform.Find("root/Loading").gameObject.activeSelf);
        var video = poster.GetComponentInChildren<VideoPlaybackBehaviour>();
        Assert.NotEqual(Playing, video.CurrentState);
        Assert.False(video.GetComponent<Renderer>().enabled);
        Assert.False(File.Exists(Cached("Video/clip.mp4")));
        Assert.Equal(Vector3.zero, poster.GetComponentInChildren<eButtonAnimation>().transform.localScale);
    }
}
