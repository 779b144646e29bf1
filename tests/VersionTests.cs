using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class VersionTests
{
    static bool Scanning() => Host.GuiDrawn.Any(g => g.texture != null && g.texture.name == "scan");

    [Theory]
    [InlineData("1.0", "true", true, true, true, true)]
    [InlineData("1.0", "true", false, true, true, false)]
    [InlineData("2.0", "true", true, true, false, false)]
    [InlineData("1.0", "false", true, true, false, false)]
    [InlineData("1.0", "true", true, false, false, false)]
    [InlineData("1.0", "true", false, false, true, false)]
    public void TheServiceReplyDecidesWhatFollows(string version, string canUse, bool cloud, bool online, bool recognises, bool dataSet)
    {
        string url = Phone.Reset();
        string reply = url.Substring("file://".Length);
        File.WriteAllText(reply, File.ReadAllText(reply).Replace("\"1.0\"", "\"" + version + "\"").Replace("\"true\"", "\"" + canUse + "\""));
        if (!online) Host.Reachability = NetworkReachability.NotReachable;
        var scene = SceneBuilder.Build(url, cloud);
        Host.Step();
        scene.imageTargetManager.GetComponent<eImageTargetManager>().OneRecognition(false);
        Host.Run(3f);
        Assert.Equal(recognises, Scanning());
        Assert.Equal(dataSet, File.Exists(Path.Combine(Host.PersistentDataPath, "DataSet", "user.xml")));
        Assert.Equal(dataSet, GameObject.Find("poster") != null);
        scene.appManager.GetComponent<eVersionUpdate>().OnClickUpdate();
        Assert.Equal(online ? new[] { "https://example.com/app.apk" } : new string[0], Host.OpenedUrls);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnUnreachableServiceStartsNothing()
    {
        string url = Phone.Reset();
        var scene = SceneBuilder.Build(url + ".missing");
        Host.Step();
        scene.imageTargetManager.GetComponent<eImageTargetManager>().OneRecognition(false);
        Host.Run(3f);
        Assert.False(Scanning());
        Assert.Contains(Host.Logs, l => l.StartsWith("Link Servis Error"));
    }
}
