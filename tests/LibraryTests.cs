/*
 * Tests small shared pieces: the MonoMessenger singleton, the full-screen SampleAppUIBox, and
 * analytics at start-up. Messenger is a do-nothing receiver, so its Instance can be built. Drawer
 * draws its element from OnGUI each frame.
 */
using System.Linq;
using IxvaLin.Core;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    class Messenger : MonoMessenger<Messenger>
    {
        protected override void OnReceive(string msg) { }
    }

    class Drawer : MonoBehaviour
    {
        public ISampleAppUIElement element;
        void OnGUI() => element.Draw();
    }

    [Fact]
    public void MonoMessengerMakesItsInstanceOnceAndAgainAfterItsObjectIsDestroyed()
    {
        Phone.Reset();
        var first = Messenger.Instance;
        Assert.Same(first, Messenger.Instance);
        Assert.Equal(typeof(Messenger).FullName, first.gameObject.name);
        Assert.Equal(HideFlags.HideAndDontSave, first.gameObject.hideFlags);

        // Unity destroys objects at the end of the frame, so the step must come before Instance is
        // asked for a new one.
        Object.Destroy(first.gameObject);
        Host.Step();
        var second = Messenger.Instance;
        Assert.True(second);
        Assert.NotSame(first, second);
    }

    [Fact]
    public void SampleAppUIBoxCoversTheScreenAndFlagsGuiInputOnAPressOrRelease()
    {
        Phone.Reset();
        new GameObject("UI").AddComponent<Drawer>().element = new SampleAppUIBox();
        InputController.GUIInput = false;
        Host.Step();
        // The box spans the whole 1080 by 1920 screen. Drawing it alone does not set GUIInput.
        Assert.Equal(new Rect(0, 0, 1080, 1920), Host.GuiDrawn.Single(g => g.kind == "Box").rect);
        Assert.False(InputController.GUIInput);

        Host.Click(10, 10);
        Host.Step();
        Assert.True(InputController.GUIInput);
        InputController.GUIInput = false;
        // A second input case, with the mouse state set directly rather than through Click.
        Host.SetMouse(new Vector3(10, 10, 0), false, false, true);
        Host.Step();
        Assert.True(InputController.GUIInput);
    }

    [Fact]
    public void TheAppStartsItsAnalyticsSessionThenItsLevel()
    {
        Umeng.GA.StartedLevels.Clear();
        Phone.Start(0.1f);
        Assert.Equal("YOUR_UMENG_APP_KEY", Umeng.Analytics.AppKey);
        Assert.Equal(new[] { "IxvaLinScene_New" }, Umeng.GA.StartedLevels);
        // Exactly two Umeng log lines, the session first.
        var umeng = Host.Logs.Where(l => l.StartsWith("Umeng")).ToList();
        Assert.Equal(2, umeng.Count);
        Assert.Contains("session", umeng[0]);
    }
}
