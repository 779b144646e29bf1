using System.Linq;
using UnityEngine;
using Xunit;

public class WebViewTests
{
    static string[] Bar() => Host.GuiDrawn.Where(g => g.kind == "Button").Select(g => g.text).ToArray();

    [Fact]
    public void APosterButtonOpensItsLinkAndTheBarsCloseButtonClosesIt()
    {
        var s = Phone.Start();
        var web = s.webView.GetComponent<OpenWebView>();
        FavouriteTests.Until(() => GameObject.Find("poster") && SceneBuilder.See("poster"));
        eButton site = null;
        FavouriteTests.Until(() => (site = ((eButton[])Object.FindObjectsOfType(typeof(eButton))).FirstOrDefault(b => b.webUrl == "https://example.com/"))
            && site.transform.parent.localScale == Vector3.one);
        var at = SceneBuilder.ScreenPoint(site.transform.position);
        SceneBuilder.Tap(at.x, at.y);
        Assert.Equal(new[] { "https://example.com/" }, Host.OpenedUrls);
        Assert.True(web.IsWebOpen());
        Assert.Equal(new[] { "close", "back", "forward", "reload" }, Bar());

        Host.Click(135, 67);
        Host.Step();
        Assert.True(web.IsWebOpen());
        Host.Click(945, 67);
        Host.Step();
        Assert.False(web.IsWebOpen());
        Host.Step();
        Assert.Empty(Bar());

        web.Open("https://example.com/shop", false);
        Host.Step();
        Assert.Equal(new[] { "close" }, Bar());
        Assert.Empty(Host.Errors);
    }
}
