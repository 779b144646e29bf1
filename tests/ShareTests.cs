/*
 * Checks sharing through Weibo and WeChat. Both SDKs are registered when the scene starts, and if
 * either refuses, the app quits but the other is still registered. After a shot, one request per
 * share button is recorded. WeChat shares are skipped when no shot exists. The WeChat wrapper also
 * answers its app calls and builds text, page and video requests.
 */
using System.Linq;
using IxvaLin.Core.WeChat;
using UnityEngine;
using Xunit;

public class ShareTests
{
    [Fact]
    public void RegisteredAtStartTheShotIsSentToWeiboAndWeChatFriendsAndTimeline()
    {
        Phone.Start(0.1f);
        Assert.Contains("Phone: Weibo registered app YOUR_WEIBO_APP_KEY", Host.Logs);
        Assert.Contains("Phone: WeChat registered app YOUR_WECHAT_APP_ID", Host.Logs);
        Assert.False(Host.Quitted);

        Host.SetScreen(40, 60);
        // A shot must exist before sharing, because the WeChat shares send nothing without one.
        GameObject.Find("AppScreenShot").SendMessage("OnScreenShot");
        Host.Run(0.1f);
        var ui = UIController.GetUiController;
        ui.SinaShare();
        ui.WeChatFriendsShare();
        ui.WeChatTimelineShare();
        var sent = Host.SharedRequests;
        Assert.Equal(3, sent.Count);
        // Weibo carries the fixed text and a non-empty image. WeChat friends uses scene 0 and the
        // timeline uses scene 1.
        Assert.Matches("^Weibo .*text=\"#SW1960#\".*imageData=[1-9][0-9]* bytes", sent[0]);
        Assert.Matches("^WeChat .*imageData=[1-9][0-9]* bytes.*scene=0", sent[1]);
        Assert.Matches("^WeChat .*scene=1", sent[2]);
        Assert.Contains("The code is : Success", Host.Logs);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("Weibo", "WeChat")]
    [InlineData("WeChat", "Weibo")]
    public void TheAppQuitsWhenAnSdkRefusesItAndStillRegistersTheOther(string refusing, string other)
    {
        // The refusal is set after the reset and before the scene is built, so it applies to
        // registration at start.
        string url = Phone.Reset();
        Host.RefusedRegistrations.Add(refusing);
        SceneBuilder.Build(url);
        Assert.True(Host.Quitted);
        Assert.Contains(Host.Logs, l => l.StartsWith("Phone: " + other + " registered"));
    }

    [Fact]
    public void WeChatSharesAreSkippedWithoutAShot()
    {
        Phone.Start(0.1f);
        UIController.GetUiController.WeChatFriendsShare();
        UIController.GetUiController.WeChatTimelineShare();
        Assert.Empty(Host.SharedRequests);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WeChatAnswersItsAppCallsAndSendsTextPageAndVideo()
    {
        Phone.Reset();
        var wechat = WeChatWrapper.Instance;
        // Register, the install and API checks, and Open all return true here, and opening is
        // logged.
        Assert.True(wechat.Register("APP"));
        Assert.True(wechat.IsInstalled());
        Assert.True(wechat.IsAPISupported());
        Assert.True(wechat.Open());
        Assert.Contains("Phone: WeChat opened", Host.Logs);

        Assert.True(wechat.SendText("hello, world", WeChatWrapper.Scene.Contact, null));
        Assert.True(wechat.SendUrl("https://example.com/a", "A page", "about it", WeChatWrapper.Scene.Timeline, null));
        Assert.True(wechat.SendVideo("https://example.com/v.mp4", "A clip", "short", WeChatWrapper.Scene.Contact, null));
        var sent = Host.SharedRequests;
        Assert.Equal(3, sent.Count);
        // Contact maps to scene 0 and Timeline to scene 1. A text request repeats its text as the
        // description, while page and video requests carry a title and description.
        Assert.Matches("transaction=\"text.*WXTextObject\\{text=\"hello, world\"}, description=\"hello, world\"}, scene=0}$", sent[0]);
        Assert.Matches("WXWebpageObject\\{webpageUrl=\"https://example.com/a\"}, description=\"about it\", title=\"A page\"}, scene=1}$", sent[1]);
        Assert.Matches("WXVideoObject\\{videoUrl=\"https://example.com/v.mp4\"}, description=\"short\", title=\"A clip\"}, scene=0}$", sent[2]);
    }
}
