using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ButtonTests
{
    [Fact]
    public void ThreeDButtonsOpenOneAfterAnotherAndClose()
    {
        Phone.Reset();
        var bm = new GameObject("bm").AddComponent<eButtonManager>();
        bm.useUiMod = UIDATA.UIStyle.Use3DUI;
        bm.uiPlayMod = UIDATA.Player.XYZ;
        bm.uiPlaySpeed = 8;
        bm.uiPlaySpace = 0.2f;
        var planes = new List<Renderer>();
        for (int i = 0; i < 2; i++)
        {
            // Each button carries eButtonAnimation and one MeshRenderer plane as its child; the
            // asserts read the button's scale through the plane's parent.
            var b = new GameObject("b" + i, typeof(eButtonAnimation));
            b.transform.SetParent(bm.transform, false);
            planes.Add(new GameObject("p", typeof(MeshRenderer)).GetComponent<Renderer>());
            planes[i].transform.SetParent(b.transform, false);
        }
        // One frame before OpenUI: the buttons start closed, at zero scale with their planes
        // hidden.
        Host.Step();
        Assert.Equal(Vector3.zero, planes[0].transform.parent.localScale);
        Assert.False(planes[0].enabled);

        bm.OpenUI();
        // At 0.3 s in, the first plane is on and the second still off; by 1.8 s both buttons are
        // at full scale.
        Host.Run(0.3f);
        Assert.True(planes[0].enabled);
        Assert.False(planes[1].enabled);
        Host.Run(1.5f);
        Assert.All(planes, p => Assert.Equal(Vector3.one, p.transform.parent.localScale));

        bm.CloseUI();
        // Closing also runs in order: at 0.3 s the first plane is still shown, and by 2.3 s both
        // are hidden at zero scale.
        Host.Run(0.3f);
        Assert.True(planes[0].enabled);
        Host.Run(2f);
        Assert.All(planes, p => { Assert.False(p.enabled); Assert.Equal(Vector3.zero, p.transform.parent.localScale); });
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TwoDButtonLaidOutFromScreenFractionsSendsItsMessageUntilTheMenuHidesIt()
    {
        Phone.Reset();
        var ui = new GameObject("ui").AddComponent<eUiManager>();
        var got = new GameObject("r").AddComponent<Recorder>();
        var bm = new GameObject("bm").AddComponent<eButtonManager>();
        bm.uiSkin.skin = new GUISkin { customStyles = new[] { new GUIStyle(), new GUIStyle() } };
        bm.uiSkin.button.Add(new UIDATA.Button
        {
            widthStyle = UIDATA.ButtonStyle.UseScreenWidth, heightStyle = UIDATA.ButtonStyle.UseScreenHeight,
            posX = 0.5f, posY = 0.25f, width = 0.2f, height = 0.1f, useStyle = 1,
            pushMono = new List<ACTIONDATA.MonoScript> { MonoScriptTo(got, "Hit", 0), MonoScriptTo(got, "Hit", 1) },
        });
        bm.uiSkin.button[0].pushMono[0].monoMod = ACTIONDATA.MonoMsgMod.Integer;
        bm.uiSkin.button[0].pushMono[0].intParameters = 7;
        Host.Step();
        // Worked layout on a 1080×1920 screen, with posX/posY as the centre: width 0.2×1080 = 216,
        // height 0.1×1920 = 192, x 540−108 = 432, y 480−96 = 384.
        Assert.Equal(new Rect(432, 384, 216, 192), bm.uiSkin.button[0].rect);

        // Host clicks have a bottom-left origin and GUI.Button flips y with Screen.height, so
        // 1920−1440 = 480 lands inside the rect's 384..576 band.
        void ClickInside() { Host.Click(540, 1920 - 480); Host.Step(); }
        ClickInside();
        // Before OpenUI the button isn't live, so this click records nothing.
        Assert.Empty(got.got);
        bm.OpenUI();
        ClickInside();
        Assert.Equal(new object[] { 7 }, got.got);
        // useStyle 1 picks customStyles[1], and the frame's only IMGUI call is this button.
        Assert.Same(bm.uiSkin.skin.customStyles[1], Host.GuiDrawn.Single().style);
        // GUI y 1920−1540 = 380 lies just above the rect's top edge at 384, so this click misses.
        Host.Click(540, 1920 - 380); Host.Step();
        Assert.Single(got.got);

        // While the menu is on, the button isn't drawn and clicks send nothing; OffMenu brings it
        // back.
        ui.OnMenu();
        ClickInside();
        Assert.Empty(Host.GuiDrawn);
        Assert.Single(got.got);
        ui.OffMenu();
        ClickInside();
        Assert.Equal(2, got.got.Count);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Builds a MonoScript aimed at one method of m's component on m's object, passing methodSelect
    /// through as given.
    /// </summary>
    internal static ACTIONDATA.MonoScript MonoScriptTo(MonoBehaviour m, string method, int methodSelect) => new ACTIONDATA.MonoScript
    { gameobject = m.gameObject, monos = new[] { m }, method = new[] { method }, methodSelect = methodSelect };
}

public class Recorder : MonoBehaviour
{
    public List<object> got = new List<object>();
    void Hit(object v) { got.Add(v); }
}
