/*
 * Runs app start-up against a local service reply, where Phone.Reset returns a file URL and each
 * case rewrites the version, availability and forced-update values in that file before
 * SceneBuilder.Build. An outcome is judged by three signs: whether the scan texture is drawn,
 * whether user.xml and the poster object exist, and which tip objects under Canvas are present.
 * Setting Host.Reachability simulates losing the network, and moving a server file aside simulates
 * a failed request, which a Restart click retries once the file or network is back.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class VersionTests
{
    /// <summary>
    /// Recognition counts as running when any GUI draw uses a texture named scan.
    /// </summary>
    static bool Scanning() => Host.GuiDrawn.Any(g => g.texture != null && g.texture.name == "scan");

    /// <summary>
    /// The order of this array fixes the order of names in the space-joined string that Loaded
    /// compares with shown.
    /// </summary>
    static readonly string[] Tips = { "LinkTip", "NetErrorTip", "CanUseTip", "UpdateTip", "UpdateTip/Cancel", "MenuButton" };

    /// <summary>
    /// Columns are version, canUse, forced, cloud, online, recognises, dataSet, shown and button.
    /// For example, version 2.0 with forced false shows UpdateTip with its Cancel button, and
    /// clicking Cancel goes on to load the data set and show MenuButton.
    /// </summary>
    [Theory]
    [InlineData("1.0", "true", "false", true, true, true, true, "MenuButton", null)]
    [InlineData("1.0", "true", "false", false, true, true, false, "", null)]
    [InlineData("2.0", "true", "false", true, true, false, false, "UpdateTip UpdateTip/Cancel", "UpdateTip/Cancel")]
    [InlineData("2.0", "true", "true", true, true, false, false, "UpdateTip", null)]
    [InlineData("1.0", "false", "false", true, true, false, false, "CanUseTip", null)]
    [InlineData("1.0", "true", "false", true, false, false, false, "NetErrorTip", "NetErrorTip/Restart")]
    [InlineData("1.0", "true", "false", false, false, true, false, "", null)]
    public void TheServiceReplyDecidesWhatFollows(string version, string canUse, string forced, bool cloud, bool online, bool recognises, bool dataSet, string shown, string button)
    {
        string url = Phone.Reset();
        // Stripping the file scheme leaves the file-system path of the reply, which is rewritten
        // in place.
        string reply = url.Substring("file://".Length);
        // String.Replace changes every occurrence of each quoted value in the file. The
        // forced-update replacement runs last and matches only its own key.
        File.WriteAllText(reply, File.ReadAllText(reply).Replace("\"1.0\"", "\"" + version + "\"").Replace("\"true\"", "\"" + canUse + "\"")
            .Replace("\"forced to update\": \"false\"", "\"forced to update\": \"" + forced + "\""));
        if (!online) Host.Reachability = NetworkReachability.NotReachable;
        var scene = SceneBuilder.Build(url, cloud);
        var ui = scene.appManager.GetComponent<eUiManager>();
        Host.Step();
        scene.imageTargetManager.GetComponent<eImageTargetManager>().OneRecognition(false);
        Host.Run(0.3f);
        // At 0.3 s the link tip shows the data-set text only in cases that load the data set.
        Assert.Equal(dataSet, ui.linkTip.activeSelf && ui.linkTipText.text.Contains("数据-"));
        Host.Run(2.7f);
        Assert.Equal(recognises, Scanning());
        Loaded(dataSet, shown);
        if (version == "2.0") Assert.Equal("当前版本: 1\n最新版本: 2\nScanner 1.0", ui.updateTipText.text);
        scene.appManager.GetComponent<eVersionUpdate>().OnClickUpdate();
        // The update link is opened only when the network is reachable.
        Assert.Equal(online ? new[] { "https://example.com/app.apk" } : new string[0], Host.OpenedUrls);
        if (button != null)
        {
            // Declining the update, or restarting once the network is back, goes on to the data set.
            void Click() { Host.ClickButton(GameObject.Find("Canvas/" + button).GetComponent<UnityEngine.UI.Button>()); Host.Run(3f); }
            // Offline, the first Restart still fails and loads nothing; the network is then
            // restored, so the second click loads the data set.
            if (!online) { Click(); Loaded(false, shown); Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
            Click();
            Assert.True(Scanning());
            Loaded(true, "MenuButton");
        }
        Assert.Empty(Host.Errors);
    }

    static void Loaded(bool dataSet, string shown)
    {
        // The data set file, the poster object and the shown tips must all agree with the expected
        // outcome.
        Assert.Equal(dataSet, File.Exists(Path.Combine(Host.PersistentDataPath, "DataSet", "user.xml")));
        Assert.Equal(dataSet, GameObject.Find("poster") != null);
        Assert.Equal(shown, string.Join(" ", Tips.Where(t => GameObject.Find("Canvas/" + t) != null)));
    }

    [Theory]
    [InlineData("service.json", true)]
    [InlineData("service.json", false)]
    [InlineData("datasets.json", true)]
    public void AFailedRequestShowsTheNetworkTipOrStartsAnAppWithoutCloudData(string failing, bool cloud)
    {
        string url = Phone.Reset();
        string file = Path.Combine(Phone.Root, "server", failing);
        // Moving the file aside makes its request fail, and it is moved back before Restart so the
        // retry succeeds.
        File.Move(file, file + ".away");
        var scene = SceneBuilder.Build(url, cloud);
        Host.Step();
        scene.imageTargetManager.GetComponent<eImageTargetManager>().OneRecognition(false);
        Host.Run(3f);
        // Without cloud data a failed request does not stop scanning, and no tip is shown.
        Assert.Equal(!cloud, Scanning());
        Loaded(false, cloud ? "NetErrorTip" : "");
        if (!cloud) return;
        File.Move(file + ".away", file);
        Host.ClickButton(GameObject.Find("Canvas/NetErrorTip/Restart").GetComponent<UnityEngine.UI.Button>());
        Host.Run(3f);
        Assert.True(Scanning());
        Loaded(true, "MenuButton");
    }
}
