/*
 * Checks that a side slider moves its fading panels one at a time along one axis at a fixed
 * interval. The current panel slides out in the negative direction and parks at 512, while the
 * next slides in near 0 with full alpha and its label active. Without looping the run stops after
 * the last panel, and with looping the first comes back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SideSlidingTests
{
    /// <summary>
    /// Sets the private movement flag, a 1 s fade-in and fade speed 2 by reflection. Each panel
    /// gets an inactive label that should turn on only while it is current.
    /// </summary>
    static UIFade Panel(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var fade = go.AddComponent<UIFade>();
        foreach (var (field, value) in new (string, object)[] { ("isMovement", true), ("fadeInTime", 1f), ("fadeSpeed", 2f) })
            typeof(UIFade).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(fade, value);
        fade.selected = new GameObject(name + "Label");
        fade.selected.SetActive(false);
        return fade;
    }

    [Theory]
    [InlineData(false, UISideSliding.DirectType.Left)]
    [InlineData(true, UISideSliding.DirectType.Left)]
    [InlineData(true, UISideSliding.DirectType.Bottom)]
    public void PanelsSlideOutAndInAtTheIntervalAlongTheirSideLoopingOrNot(bool loop, UISideSliding.DirectType to)
    {
        Phone.Reset();
        var slider = new GameObject("Slider", typeof(RectTransform)).AddComponent<UISideSliding>();
        slider.ToEndDirect = to;
        slider.timeInterval = 2f;
        slider.loop = loop;
        var panels = new[] { "A", "B", "C" }.Select(n => Panel(n, slider.transform)).ToArray();
        slider.ufList = new List<UIFade>(panels);
        // The second panel starts transparent, so the later alpha check shows that it fades in as
        // it arrives.
        panels[1].GetComponent<CanvasGroup>().alpha = 0;
        // Left moves along x and Bottom along y. X reads a panel's position along that axis only.
        var way = to == UISideSliding.DirectType.Left ? Vector3.right : Vector3.up;
        float X(int i) => Vector3.Dot(panels[i].transform.localPosition, way);

        Host.Step();
        // After the first frame only the first panel sits at 0, and the rest wait at 512.
        Assert.Equal(new[] { 0f, 512f, 512f }, new[] { X(0), X(1), X(2) });
        // At 1.95 s nothing has moved, and one more frame past the 2 s interval starts panel 0
        // moving below 0.
        Host.Run(1.95f);
        Assert.Equal(0f, X(0));
        Host.Step();
        Assert.True(X(0) < 0);

        Host.Run(1f);
        Assert.Equal(512f, X(0));
        Assert.InRange(X(1), 0f, 40f);
        Assert.InRange(panels[1].GetComponent<CanvasGroup>().alpha, 0.9f, 1f);
        Assert.False(panels[0].selected.activeSelf);
        Assert.True(panels[1].selected.activeSelf);

        Host.Run(2f);
        Assert.Equal(512f, X(1));
        Assert.InRange(X(2), 0f, 40f);
        Host.Run(2f);
        Assert.Equal(512f, X(2));
        // After the third change, a looping slider brings panel 0 back near 0, while a non-looping
        // one leaves it at 512.
        Assert.InRange(X(0), loop ? 0f : 512f, loop ? 40f : 512f);
        Host.Run(2f);
        Assert.InRange(X(1), loop ? 0f : 512f, loop ? 40f : 512f);
        // Every panel has moved only along the chosen axis.
        Assert.All(panels, p => Assert.Equal(way * Vector3.Dot(p.transform.localPosition, way), p.transform.localPosition));
        Assert.Empty(Host.Errors);
    }
}
