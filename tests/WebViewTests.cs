/*
 * Taps a poster's link button and checks that the web view opens with a bar of four buttons. It
 * then clicks the bar at fixed x positions along y 67 and compares the full list of URLs opened.
 * Bar returns the text of each button drawn, in draw order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WebViewTests
{
    static string[] Bar() => Host.GuiDrawn.Where(g => g.kind == "Button").Select(g => g.text).ToArray();

    [Fact]
    public void APosterButtonOpensItsLinkTheBarGoesBackForwardAndReloadsAndItsCloseButtonClosesIt()
    {
        var s = Phone.Start();
        var web = s.webView.GetComponent<OpenWebView>();
        // The test waits until the poster is seen and the link button has scaled to full size, so
        // the tap lands on it.
        FavouriteTests.Until(() => GameObject.Find("poster") && SceneBuilder.See("poster"));
        eButton site = null;
        FavouriteTests.Until(() => (site = Object.FindObjectsOfType<eButton>().FirstOrDefault(b => b.webUrl == "https://example.com/"))
            && site.transform.parent.localScale == Vector3.one);
        var at = SceneBuilder.ScreenPoint(site.transform.position);
        SceneBuilder.Tap(at.x, at.y);
        Assert.Equal(new[] { "https://example.com/" }, Host.OpenedUrls);
        Assert.True(web.IsWebOpen());
        Assert.Equal(new[] { "close", "back", "forward", "reload" }, Bar());

        web.Open("https://example.com/shop", true);
        // The positions act as back, forward, reload and close at x 135, 405, 675 and 945. Back on
        // the first page and forward on the last page open nothing, so these six clicks add only
        // four URLs.
        foreach (var x in new[] { 135, 135, 405, 405, 675, 135 }) { Host.Click(x, 67); Host.Step(); }
        web.Open("https://example.com/news", true);
        Host.Click(405, 67);
        Host.Step();
        Assert.Equal(new[] { "/", "/shop", "/", "/shop", "/shop", "/", "/news" }.Select(p => "https://example.com" + p), Host.OpenedUrls);
        Assert.True(web.IsWebOpen());
        Host.Click(945, 67);
        Host.Step();
        Assert.False(web.IsWebOpen());
        Host.Step();
        Assert.Empty(Bar());

        // Opening with false shows a bar with only the close button.
        web.Open("https://example.com/shop", false);
        Host.Step();
        Assert.Equal(new[] { "close" }, Bar());
        Assert.Empty(Host.Errors);
    }
}
