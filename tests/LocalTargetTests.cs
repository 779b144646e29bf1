/*
 * Tests what happens when the local target is found and lost, in scan mode and in exhibition mode.
 * SeeLocal starts the app, opens tracking, makes the camera see the local target and steps once.
 * ModelControlTests reuse it. Manager fetches the image target manager from the scene.
 */
using UnityEngine;
using Vuforia;
using Xunit;

public class LocalTargetTests
{
    /// <summary>The start's scene with tracking opened and the camera on the local target.</summary>
    public static SceneBuilder.Scene SeeLocal(bool exhibition = false)
    {
        var s = Phone.Start(exhibition: exhibition);
        Manager(s).OnClick_OpenTracking();
        // See reports whether the target was found, so later steps can rely on local being
        // tracked.
        Assert.True(SceneBuilder.See("local"));
        Host.Step();
        return s;
    }

    public static eImageTargetManager Manager(SceneBuilder.Scene s) => s.imageTargetManager.GetComponent<eImageTargetManager>();

    const VideoPlayerHelper.MediaState Playing = VideoPlayerHelper.MediaState.PLAYING;

    [Fact]
    public void FoundBecomesCurrentTurnsOtherTrackingOffAndPlaysAfterHalfASecond()
    {
        var s = SeeLocal();
        Assert.Same(s.localTarget, Manager(s).OnGetCurrentTarget());
        Assert.False(SceneBuilder.See("poster"));
        Assert.False(SceneBuilder.See("card"));
        var video = s.localTarget.GetComponentInChildren<VideoPlaybackBehaviour>();
        var audio = s.localTarget.GetComponentInChildren<AudioSource>();
        var button = s.localTarget.GetComponentInChildren<eButtonAnimation>().transform;
        Assert.NotNull(s.localTarget.GetComponentInChildren<eTargetPlayer>());
        // At 0.4 s nothing has started. By 1.4 s the video and audio play and the button has
        // scaled up from zero.
        Host.Run(0.4f);
        Assert.NotEqual(Playing, video.CurrentState);
        Assert.False(audio.isPlaying);
        Assert.Equal(Vector3.zero, button.localScale);
        Host.Run(1f);
        Assert.Equal(Playing, video.CurrentState);
        Assert.True(audio.isPlaying);
        Assert.True(button.localScale.x > 0.9f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LostInScanModeGoesToTheScreenWithCloseShownAndComesBackWhenFound()
    {
        var s = SeeLocal();
        Host.Run(1);
        var root = s.localTarget.transform.Find("root");
        var close = s.appManager.GetComponent<eUiManager>().close;
        // In scan mode, losing the target moves root onto the screen point Vertical0 with its
        // background shown and the video still playing.
        SceneBuilder.Lose("local");
        Host.Run(1);
        Assert.True(Vector3.Distance(GameObject.Find("Vertical0").transform.position, root.position) < 1e-4f);
        Assert.True(root.Find("Background").GetComponent<Renderer>().enabled);
        Assert.True(close.gameObject.activeSelf);
        Assert.Equal("CloseHide_E", close.currentState);
        Assert.Equal(Playing, s.localTarget.GetComponentInChildren<VideoPlaybackBehaviour>().CurrentState);

        // Found again, root is back on the target within three seconds, and the background and
        // close are hidden.
        SceneBuilder.See("local");
        Host.Run(3);
        Assert.True(root.localPosition.magnitude < 0.01f);
        Assert.False(root.Find("Background").GetComponent<Renderer>().enabled);
        Assert.False(close.gameObject.activeSelf);
    }

    [Fact]
    public void InExhibitionALostTargetIsDestroyedAfterLostTrackingTimeUnlessFoundAgain()
    {
        var s = SeeLocal(exhibition: true);
        // In exhibition, no target becomes current and tracking stays on for the others.
        Assert.Null(Manager(s).OnGetCurrentTarget());
        Assert.True(GameObject.Find("card").GetComponent<ImageTargetBehaviour>().enabled);
        Host.Run(1);
        var video = s.localTarget.GetComponentInChildren<eVideoPlayer>();
        SceneBuilder.Lose("local");
        // Lost for 1.5 s, then found: the video survives. Lost again, it is still there at 1.5 s
        // with root at zero, and gone by 2.5 s, so the destroy delay falls between those times.
        Host.Run(1.5f);
        SceneBuilder.See("local");
        Host.Run(3);
        Assert.True(video);

        SceneBuilder.Lose("local");
        Host.Run(1.5f);
        Assert.True(video);
        Assert.Equal(Vector3.zero, s.localTarget.transform.Find("root").localPosition);
        Host.Run(1);
        Assert.False(video);
        Assert.Null(s.localTarget.GetComponentInChildren<eButtonManager>());
    }
}
