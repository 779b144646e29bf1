/*
 * Exercises the timed action players. A target player runs a list of timed actions that switch
 * renderers and objects or send messages, and what happens when a list ends depends on its play
 * mode. One case uses a scene target whose inside video starts after it appears. An animation
 * event applies one indexed event's switches, instantiations and messages at once.
 */
using UnityEngine;
using Vuforia;
using Xunit;
using static ACTIONDATA;

public class SequenceTests
{
    /// <summary>
    /// Builds one action at the given time that switches a single object in the given mode.
    /// </summary>
    static Action At(float time, GameObject o, EnabledMod mode)
    {
        var a = new Action { time = time };
        a.objectEnabled.Add(new ObjectEnabled { objects = o, enabledMode = mode });
        return a;
    }

    [Theory]
    [InlineData(PlayMode.Once, false, true)]
    [InlineData(PlayMode.Loop, true, true)]
    [InlineData(PlayMode.Custom, false, false)]
    public void TargetPlayerTimesItsActionsThenStopsLoopsOrJumps(PlayMode mode, bool shownAgain, bool otherActive)
    {
        // The first list shows the model at 0.2 s and hides it at 0.5 s, and is 1 s long with
        // loopIndex 1. The second list turns "other" off at 0.1 s.
        Phone.Reset();
        var p = new GameObject("player").AddComponent<eTargetPlayer>();
        var model = new GameObject("model", typeof(MeshRenderer)).GetComponent<Renderer>();
        model.transform.SetParent(p.transform, false);
        var other = new GameObject("other");
        var list = new ActionList { playMode = mode, loopIndex = 1, length = 1f };
        list.action.Add(At(0.2f, model.gameObject, EnabledMod.Renderer_ON));
        list.action.Add(At(0.5f, model.gameObject, EnabledMod.Renderer_OFF));
        var next = new ActionList { length = 5f };
        next.action.Add(At(0.1f, other, EnabledMod.Enabled_OFF));
        p.actionList.Add(list);
        p.actionList.Add(next);
        Host.Step();
        // A single frame after creation the child renderer is already off, before anything is
        // played.
        Assert.False(model.enabled);

        p.Play(0);
        Host.Run(0.1f);
        Assert.False(model.enabled);
        Host.Run(0.2f);
        Assert.True(model.enabled);
        Host.Run(0.3f);
        Assert.False(model.enabled);
        // At 1.3 s the first list has ended. Loop replays it and shows the model again at 1.2 s.
        // Once stops, leaving the model hidden and "other" active. Custom jumps to list 1, which
        // turns "other" off at 1.1 s.
        Host.Run(0.7f);
        Assert.Equal(shownAgain, model.enabled);
        Assert.Equal(otherActive, other.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TargetPlayerSendsMessagesUntilAnOutOfRangePlayStopsIt()
    {
        Phone.Reset();
        var p = new GameObject("player").AddComponent<eTargetPlayer>();
        var got = p.gameObject.AddComponent<Recorder>();
        var ms = ButtonTests.MonoScriptTo(got, "Hit", 0);
        ms.monoMod = MonoMsgMod.Boolean;
        ms.boolParameters = true;
        var a = new Action { time = 0.1f };
        a.monoScript.Add(ms);
        var list = new ActionList { playMode = PlayMode.Loop, length = 0.5f };
        list.action.Add(a);
        p.actionList.Add(list);
        Host.Step();
        p.Play(0);
        // The list is 0.5 s long with its action at 0.1 s, so looping for 1 s fires at 0.1 and
        // 0.6, giving two messages.
        Host.Run(1f);
        Assert.Equal(new object[] { true, true }, got.got);
        // Playing index 9, which is past the one list, stops the loop: no further messages arrive
        // and nothing is logged as an error.
        p.Play(9);
        Host.Run(1f);
        Assert.Equal(2, got.got.Count);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheCardsRobotShowsItselfThenPlaysItsInsideVideo()
    {
        Phone.Start();
        SceneBuilder.See("card");
        Host.Run(1f);
        var screen = GameObject.Find("card").GetComponentInChildren<eTargetPlayer>().transform.Find("screen");
        // At 1 s the screen renderer is on but its video is not yet playing. By 2 s it is playing.
        Assert.True(screen.GetComponent<Renderer>().enabled);
        Assert.NotEqual(VideoPlayerHelper.MediaState.PLAYING, screen.GetComponent<VideoPlaybackBehaviour>().CurrentState);
        Host.Run(1f);
        Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, screen.GetComponent<VideoPlaybackBehaviour>().CurrentState);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnimationEventSwitchesObjectsAndSendsItsMessage()
    {
        Phone.Reset();
        var ev = new GameObject("ev").AddComponent<eAnimationEvent>();
        ev.transform.position = new Vector3(1, 2, 3);
        var got = ev.gameObject.AddComponent<Recorder>();
        var shown = new GameObject("shown", typeof(MeshRenderer)).GetComponent<Renderer>();
        var hidden = new GameObject("hidden");
        hidden.SetActive(false);
        var e = At(0, shown.gameObject, EnabledMod.Renderer_OFF);
        e.objectEnabled.Add(new ObjectEnabled { objects = hidden, enabledMode = EnabledMod.Enabled_ON });
        e.objectEnabled.Add(new ObjectEnabled { objects = Host.AsPrefab(new GameObject("spark")), enabledMode = EnabledMod.Instantiate });
        var ms = ButtonTests.MonoScriptTo(got, "Hit", 0);
        ms.monoMod = MonoMsgMod.Integer;
        ms.intParameters = 3;
        e.monoScript.Add(ms);
        ev.events.Add(e);

        // Index 1 is past the single event, so nothing changes. Index 0 turns the renderer off,
        // activates "hidden", spawns the prefab at the event object's position and sends the
        // integer 3.
        ev.PlayAnimationEvents(1);
        Assert.True(shown.enabled);
        ev.PlayAnimationEvents(0);
        Assert.False(shown.enabled);
        Assert.True(hidden.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("spark(Clone)").transform.position);
        Assert.Equal(new object[] { 3 }, got.got);
        Assert.Empty(Host.Errors);
    }
}
