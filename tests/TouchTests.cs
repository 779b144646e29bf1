/*
 * Checks what tapping does on a tracked target. A tapped button sends its messages to their
 * receivers, opens its link in the web view and places a touch effect where the ray hits. The
 * local target reuses one effect, which taps and drags move, and the card makes a new one per tap.
 * In surface-only mode a tap that hits nothing makes no effect and a hit parents the effect to
 * what it struck.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TouchTests
{
    /// <summary>
    /// Its methods are private and are reached only by name through the button's messages.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public readonly List<string> heard = new List<string>();
        void Ping() => heard.Add("ping");
        void Flag(bool b) => heard.Add("flag " + b);
        void Count(int n) => heard.Add("count " + n);
    }

    /// <summary>
    /// Builds a message naming one of three methods by index. The bool and int arguments are fixed,
    /// so Flag hears True and Count hears 7.
    /// </summary>
    static ACTIONDATA.MonoScript Message(Receiver r, ACTIONDATA.MonoMsgMod mod, int method) => new ACTIONDATA.MonoScript
    {
        gameobject = r.gameObject, monos = new MonoBehaviour[] { r }, method = new[] { "Ping", "Flag", "Count" },
        methodSelect = method, monoMod = mod, boolParameters = true, intParameters = 7
    };

    static ObjectDestroy[] Effects() => Object.FindObjectsOfType<ObjectDestroy>();
    static readonly Vector2 Centre = new Vector2(540, 960);

    [Fact]
    public void TappingAButtonSendsItsMessagesOpensItsLinkAndPlacesTheTouchEffectAtTheHit()
    {
        var s = LocalTargetTests.SeeLocal();
        Host.Run(1.5f);
        var button = s.localTarget.GetComponentInChildren<eButton>();
        var r = new GameObject("receiver").AddComponent<Receiver>();
        button.monoScript.AddRange(new[] { Message(r, ACTIONDATA.MonoMsgMod.No_Parameters, 0), Message(r, ACTIONDATA.MonoMsgMod.Boolean, 1),
            Message(r, ACTIONDATA.MonoMsgMod.Integer, 2), Message(r, ACTIONDATA.MonoMsgMod.Integer, 3), new ACTIONDATA.MonoScript() });
        var at = SceneBuilder.ScreenPoint(button.transform.position);
        SceneBuilder.Tap(at.x, at.y);
        Assert.Equal(new[] { "ping", "flag True", "count 7" }, r.heard);
        Assert.Equal(new[] { "https://example.com/local" }, Host.OpenedUrls);
        Assert.True(s.webView.GetComponent<OpenWebView>().IsWebOpen());
        var effect = Assert.Single(Effects());
        Assert.True(Vector3.Distance(s.localTarget.transform.position, effect.transform.position) < 0.01f);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// A point 400 units along the camera ray through a screen position, where an effect lands when
    /// a tap hits nothing.
    /// </summary>
    static Vector3 Far(Vector2 screen) => Camera.main.ScreenPointToRay(screen).GetPoint(400);

    [Fact]
    public void TheLocalTargetReusesOneEffectWhichADragMoves()
    {
        var s = LocalTargetTests.SeeLocal();
        SceneBuilder.Tap(Centre.x, Centre.y);
        var effect = Assert.Single(Effects());
        Assert.True(Vector3.Distance(s.localTarget.transform.position, effect.transform.position) < 0.01f);
        // With the video collider off, the tap at (100,100) hits nothing. The single existing
        // effect moves to the far point instead of a new one being made.
        s.localTarget.GetComponentInChildren<eVideoPlayer>().GetComponent<Collider>().enabled = false;
        SceneBuilder.Tap(100, 100);
        Assert.Same(effect, Assert.Single(Effects()));
        Assert.True(Vector3.Distance(Far(new Vector2(100, 100)), effect.transform.position) < 0.1f);
        // After the drag there is still a single effect, still within 0.1 of the far point under
        // (100,100).
        SceneBuilder.Drag(-440, -860, 1);
        Assert.Single(Effects());
        Assert.True(Vector3.Distance(Far(new Vector2(100, 100)), effect.transform.position) < 0.1f);
    }

    [Fact]
    public void TheCardMakesANewEffectForEachTap()
    {
        Phone.Start();
        SceneBuilder.See("card");
        Host.Run(1.5f);
        SceneBuilder.Tap(Centre.x, Centre.y);
        SceneBuilder.Tap(100, 100);
        // Two taps give two effects, each a clone of the spark prefab.
        Assert.Equal(2, Effects().Length);
        Assert.All(Effects(), e => Assert.Equal("spark(Clone)", e.gameObject.name));
    }

    [Fact]
    public void OnASurfaceOnlyEffectsMissAnEmptyTapAndStickToWhatTheyHit()
    {
        var s = LocalTargetTests.SeeLocal();
        var touch = s.imageTargetManager.GetComponent<eTouchController>();
        // Turns on the surface-only effect mode with all three flags set.
        touch.OnTouchEffect(s.localTarget.GetComponent<eImageTarget>().touchPrefab, true, true, true);
        var video = s.localTarget.GetComponentInChildren<eVideoPlayer>().GetComponent<Collider>();
        video.enabled = false;
        // With the video collider off the tap hits nothing, so no effect appears. With it on, the
        // effect becomes a child of the video's transform.
        SceneBuilder.Tap(100, 100);
        Assert.Empty(Effects());
        video.enabled = true;
        SceneBuilder.Tap(Centre.x, Centre.y);
        Assert.Same(video.transform, Assert.Single(Effects()).transform.parent);
        // After the effect is turned off, another tap adds no second effect.
        touch.OffTouchEffect();
        SceneBuilder.Tap(Centre.x, Centre.y);
        Assert.Single(Effects());
    }
}
