/*
 * Plays the video on the scene's media player, built by Phone.Start(0.5f), and feeds it taps and
 * touches at the player's screen position. A single tap takes effect only after a short wait: it
 * pauses or resumes the video. Taps away from the player and drags leave playback running, a tap
 * after the video ends replays it, and two quick taps switch VideoPlaybackController to full
 * screen. The test then checks that 2D buttons added during full screen are not drawn until
 * CloseFull.
 */
using UnityEngine;
using Xunit;
using static MediaPlayerCtrl.MEDIAPLAYER_STATE;

public class VideoTapTests
{
    [Fact]
    public void TapsPauseResumeAndReplayADoubleTapGoesFullScreenAndClosingHidesItAndReopensTheButtons()
    {
        var s = Phone.Start(0.5f);
        var player = s.mediaPlayer.GetComponent<MediaPlayerCtrl>();
        var playback = Object.FindObjectOfType<VideoPlaybackController>();
        var at = SceneBuilder.ScreenPoint(s.mediaPlayer.transform.position);
        // Waiting 0.6 s lets each single tap resolve before the state is checked.
        void Tap(float y) { SceneBuilder.Tap(at.x, y); Host.Run(0.6f); }
        Assert.Equal(PLAYING, player.GetCurrentState());

        SceneBuilder.Tap(at.x, at.y);
        // At 0.3 s the video is still playing, because a single tap waits to see whether a second
        // tap follows.
        Host.Run(0.3f);
        Assert.Equal(PLAYING, player.GetCurrentState());
        Host.Run(0.3f);
        Assert.Equal(PAUSED, player.GetCurrentState());
        Assert.True(player.pasue.activeSelf);
        Tap(at.y);
        Assert.Equal(PLAYING, player.GetCurrentState());
        Assert.False(player.pasue.activeSelf);
        // A tap 300 pixels off the player does not pause it.
        Tap(at.y + 300);
        Assert.Equal(PLAYING, player.GetCurrentState());
        // A touch that moves 50 pixels between Began and Ended counts as a drag, not a tap.
        Host.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
        Host.Step();
        Host.SetTouches(new Touch { position = at + new Vector2(50, 0), phase = TouchPhase.Moved });
        Host.Step();
        Host.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
        Host.Run(0.6f);
        Assert.Equal(PLAYING, player.GetCurrentState());
        // Once the video reaches its end, a tap replays it instead of pausing.
        PluginHost.ReachEnd(player);
        Tap(at.y);
        Assert.Equal(PLAYING, player.GetCurrentState());

        // Two taps in the same frame count as a double tap, which goes full screen and leaves the
        // video playing.
        SceneBuilder.Tap(at.x, at.y);
        SceneBuilder.Tap(at.x, at.y);
        Host.Run(0.6f);
        Assert.Equal(PLAYING, player.GetCurrentState());
        Assert.True(player.m_bFullScreen);
        Assert.True(playback.mpc_full.activeSelf);
        Assert.Same(player.GetVideoTexture(), playback.rawimage.texture);

        var buttons = Object.FindObjectOfType<VideoRoot>().bm;
        var style = new GUIStyle();
        // The custom style makes the added button's draws easy to find in Host.GuiDrawn.
        buttons.uiSkin.skin = new GUISkin { customStyles = new[] { style } };
        buttons.Add2DButton();
        Host.Step();
        Assert.DoesNotContain(Host.GuiDrawn, g => g.style == style);
        playback.CloseFull();
        Host.Step();
        Assert.False(player.m_bFullScreen || playback.mpc_full.activeSelf);
        Assert.Single(Host.GuiDrawn, g => g.style == style);
        Assert.Empty(Host.Errors);
    }
}
