/*
 * Drives the target manager returned by LocalTargetTests.Manager in a scene built by Phone.Start
 * or LocalTargetTests.SeeLocal, simulating camera sightings with SceneBuilder.See and Lose and
 * advancing frames through Host. Each test closes or opens tracking and then checks three things:
 * what the manager reports as the current target, which content components remain under the local
 * target, and which UI objects are active. Most assertions follow a Host.Run or Host.Step call,
 * because destroyed components and activation changes are only observed after a frame has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class TrackingTests
{
    [Fact]
    public void ClosingTheCurrentTargetDestroysItsContentAndTurnsTrackingBackOn()
    {
        var s = LocalTargetTests.SeeLocal();
        Host.Run(1);
        var m = LocalTargetTests.Manager(s);
        var video = s.localTarget.GetComponentInChildren<eVideoPlayer>();
        m.OnClick_CloseCurrentTarget();
        // The close is followed by a frame because Unity destroys objects at the end of a frame,
        // not at the call.
        Host.Run(1);
        // Unity's bool conversion on the held reference returns false once the player is
        // destroyed, even though the C# variable still points at it.
        Assert.False(video);
        Assert.Null(s.localTarget.GetComponentInChildren<AudioSource>());
        Assert.Null(s.localTarget.GetComponentInChildren<eButtonManager>());
        Assert.Null(s.localTarget.GetComponentInChildren<eTargetPlayer>());
        Assert.Null(m.OnGetCurrentTarget());
        Assert.False(s.appManager.GetComponent<eUiManager>().ctrlRoot.activeSelf);
        // A second close with no current target must not log an error, and afterwards the card can
        // be seen again, so tracking is back on.
        m.OnClick_CloseCurrentTarget();
        Assert.True(SceneBuilder.See("card"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ClosingAFavouriteReturnsToTheListAndLeavesTrackingOff()
    {
        var s = Phone.Start();
        var m = LocalTargetTests.Manager(s);
        // Opening a favourite from the list makes the local target current without any camera
        // sighting.
        Host.ClickButton(s.favorites.GetComponentInChildren<eFavoriteItem>().GetComponent<Button>());
        Host.Run(1);
        Assert.Same(s.localTarget, m.OnGetCurrentTarget());
        Assert.True(s.localTarget.transform.Find("root/Background").GetComponent<Renderer>().enabled);
        m.OnClick_CloseCurrentTarget();
        // After one frame the collect panel is shown in state Collect_E, the content is gone, and
        // neither image can be seen, so tracking stays off.
        Host.Step();
        var collect = s.appManager.GetComponent<eUiManager>().collect;
        Assert.True(collect.gameObject.activeSelf);
        Assert.Equal("Collect_E", collect.currentState);
        Assert.Null(s.localTarget.GetComponentInChildren<eVideoPlayer>());
        Assert.False(SceneBuilder.See("local"));
        Assert.False(SceneBuilder.See("card"));
    }

    [Fact]
    public void TrackingIsOffAtStartUntilOpenedAndCloseTrackingDestroysContent()
    {
        var s = Phone.Start();
        var m = LocalTargetTests.Manager(s);
        // At start a sighting of local selects no target, because tracking begins off.
        SceneBuilder.See("local");
        Host.Step();
        Assert.Null(m.OnGetCurrentTarget());
        SceneBuilder.Lose("local");
        var ui = UIController.GetUiController;
        // cc is active while tracking is off and ca while it is on, and clicking either one swaps
        // them.
        Assert.Equal((true, false), (ui.cc.activeSelf, ui.ca.activeSelf));
        Host.ClickButton(ui.cc.GetComponent<Button>());
        Assert.Equal((false, true), (ui.cc.activeSelf, ui.ca.activeSelf));
        Assert.True(SceneBuilder.See("local"));
        Assert.Same(s.localTarget, m.OnGetCurrentTarget());
        Host.Run(1);
        var video = s.localTarget.GetComponentInChildren<eVideoPlayer>();
        Host.ClickButton(ui.ca.GetComponent<Button>());
        Host.Step();
        Assert.Equal((true, false), (ui.cc.activeSelf, ui.ca.activeSelf));
        Assert.False(video);
        Assert.False(SceneBuilder.See("poster"));
        Assert.False(SceneBuilder.See("card"));
    }

    [Fact]
    public void TheTrackerAndTargetObjectsCanBeSwitchedOff()
    {
        var s = Phone.Start();
        var m = LocalTargetTests.Manager(s);
        var card = GameObject.Find("card");
        // Passing false stops the card from being seen, and passing true enables its
        // ImageTargetBehaviour again.
        m.OnCloseTracker(false);
        Assert.False(SceneBuilder.See("card"));
        m.OnCloseTracker(true);
        Assert.True(card.GetComponent<ImageTargetBehaviour>().enabled);
        // This goes further than closing the tracker and deactivates the target objects
        // themselves, both card and the local target.
        m.OnOpenAllImageTarget(false);
        Assert.False(card.activeSelf);
        Assert.False(s.localTarget.activeSelf);
    }
}
