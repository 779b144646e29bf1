/*
 * Checks every show and hide method of the panel manager against a table of expected animator
 * states and hide timings, and checks that the share panel ignores both directions when sharing is
 * off. Each case starts a fresh phone scene, turns every panel on and clears its recorded states.
 * It then calls the named method by reflection with the enter flag. Panels listed in hiddenNow
 * must be inactive after 0.5 s, and those in hiddenLater only after a further 0.1 s.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PanelTests
{
    /// <summary>
    /// The order of this array sets the order used when hidden panel names are compared, so both
    /// sides are built from it.
    /// </summary>
    static readonly string[] Panels = { "MenuScreen", "BlackMask", "BottomMenu", "Close", "Scanning", "Collect", "About", "CtrlRoot", "Scan" };

    [Theory]
    [InlineData("IntoScanner", true, "MenuScreen=MenuScreen_E Scanning=Scanning_E", "", "MenuScreen")]
    [InlineData("IntoScanner", false, "MenuScreen=MenuScreen_B Scanning=Scanning_B", "Scan", "Scanning")]
    [InlineData("GameToScanner", true, "Scanning=Scanning_E", "", "MenuScreen")]
    [InlineData("GameToScanner", false, "Scanning=Scanning_B", "", "Scanning")]
    [InlineData("IntoCollect", true, "Collect=Collect_E BlackMask=BlackMask_B MenuScreen=MenuScreen_E", "", "BlackMask MenuScreen")]
    [InlineData("IntoCollect", false, "Collect=Collect_B BlackMask=BlackMask_E MenuScreen=MenuScreen_B", "", "Collect")]
    [InlineData("GameToCollect", true, "Collect=Collect_E BlackMask=BlackMask_B", "", "BlackMask MenuScreen")]
    [InlineData("GameToCollect", false, "Collect=Collect_B BlackMask=BlackMask_E", "", "Collect")]
    [InlineData("IntoMenu", true, "BlackMask=BlackMask_E", "", "")]
    [InlineData("IntoMenu", false, "BlackMask=BlackMask_B", "", "BlackMask")]
    [InlineData("IntoMainScreen", true, "MenuScreen=MenuScreen_E", "", "")]
    [InlineData("IntoMainScreen", false, "BlackMask=BlackMask_B", "", "")]
    [InlineData("IntoAbout", true, "BlackMask=BlackMask_B MenuScreen=MenuScreen_E About=About_E", "", "MenuScreen BlackMask")]
    [InlineData("IntoAbout", false, "About=About_B MenuScreen=MenuScreen_B BlackMask=BlackMask_E", "", "About")]
    [InlineData("CollectToInstance", true, "Collect=Collect_B", "", "Collect")]
    [InlineData("CollectToInstance", false, "Collect=Collect_E", "", "")]
    [InlineData("IntoShare", true, "BottomMenu=BottomMenu_B", "", "")]
    [InlineData("IntoShare", false, "BottomMenu=BottomMenu_E", "", "BottomMenu")]
    [InlineData("RecoverCtr", true, "CtrlRoot=ModelCol_OUT", "", "CtrlRoot")]
    [InlineData("RecoverCtr", false, "CtrlRoot=ModelCol_IN", "", "")]
    [InlineData("OnImageTargetCloseButton", true, "Close=CloseHide_E", "Scan", "")]
    [InlineData("OnImageTargetCloseButton", false, "Close=CloseHide_B", "Scan Close", "")]
    public void PanelsPlayTheirStatesAndHideAfterTheirDelay(string method, bool enter, string played, string hiddenNow, string hiddenLater)
    {
        // Running 0.1 s lets the scene wake before the panels are touched.
        var s = Phone.Start(0.1f);
        var ui = s.appManager.GetComponent<eUiManager>();
        // The scan object is read from the manager because it is not looked up under the canvas
        // like the others.
        var objects = Panels.ToDictionary(n => n, n => n == "Scan" ? ui.scan : GameObject.Find("Canvas/" + n));
        // Every panel starts active with an empty played list, so only the states and hides caused
        // by the invoked method are counted. Panels without an Animator skip the clear.
        foreach (var o in objects.Values) { o.SetActive(true); o.GetComponent<Animator>()?.played.Clear(); }

        typeof(eUiManager).GetMethod(method).Invoke(ui, new object[] { enter });
        // For each panel the expected states are the played entries prefixed with its name. For
        // example, "IntoCollect" with false gives BlackMask the list ["BlackMask_E"] and Close an
        // empty list.
        foreach (var p in Panels)
            Assert.Equal(played.Split(' ').Where(x => x.StartsWith(p + "=")).Select(x => x.Substring(p.Length + 1)),
                objects[p].GetComponent<Animator>()?.played ?? new System.Collections.Generic.List<string>());
        // Builds the names of inactive panels in Panels order.
        string Hidden() => string.Join(" ", Panels.Where(p => !objects[p].activeSelf));
        // Reorders a space-separated name list into Panels order, so "BlackMask MenuScreen"
        // becomes "MenuScreen BlackMask". An empty string matches no panel and gives "".
        string Sorted(string names) => string.Join(" ", Panels.Where(names.Split(' ').Contains));
        // At 0.5 s only the immediate hides may have happened. By 0.6 s the delayed ones must have
        // followed.
        Host.Run(0.5f);
        Assert.Equal(Sorted(hiddenNow), Hidden());
        Host.Run(0.1f);
        Assert.Equal(Sorted(hiddenNow + " " + hiddenLater), Hidden());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheSharePanelIgnoresBothWaysWhenSharingIsOff()
    {
        var s = Phone.Start(0.1f);
        var ui = s.appManager.GetComponent<eUiManager>();
        // With sharing off, neither IntoShare(true) nor IntoShare(false) may play a state on the
        // bottom menu.
        Object.FindObjectOfType<AppScreenShot>().bCanShare = false;
        ui.bottomMenu.played.Clear();
        ui.IntoShare(true);
        ui.IntoShare(false);
        Assert.Empty(ui.bottomMenu.played);
    }
}
