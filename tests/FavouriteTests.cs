/*
 * Tests the favourites list: adding the tracked target, opening a listed item, and loading saved
 * records with scene targets turned off. Until steps the host and sleeps until a condition holds
 * or 20 seconds pass, then asserts it. It is used for work that takes an unknown number of frames,
 * such as image loads. Checks cover the in-memory _data list, the UI rows under uiRoot (name in
 * child 2, date in child 3), the favorite.xml file, and the scene state after an item is clicked.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class FavouriteTests
{
    internal static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        // The one-millisecond sleep gives real time to work that runs beside the frame loop. The
        // final assert checks once more, so a timeout fails with the condition still false.
        while (!done() && clock.ElapsedMilliseconds < 20000) { Host.Step(); Thread.Sleep(1); }
        Assert.True(done());
    }

    [Fact]
    public void AddingTheCurrentTargetRecordsItOnceListsItAndSavesIt()
    {
        var s = Phone.Start();
        var fav = s.favorites.GetComponent<eFavoriteManager>();
        var targets = s.imageTargetManager.GetComponent<eImageTargetManager>();
        // Before any target has been found, adding records nothing.
        targets.OnClick_AddFavoriteItem();
        Assert.Empty(fav._data.item);

        Until(() => GameObject.Find("poster") && SceneBuilder.See("poster"));
        var poster = GameObject.Find("poster").GetComponent<eImageTarget>();
        Until(() => poster.targetTexture != null);
        // Called twice on the same target, yet exactly one item is recorded.
        targets.OnClick_AddFavoriteItem();
        targets.OnClick_AddFavoriteItem();
        var item = Assert.Single(fav._data.item);
        Assert.Equal("poster", item.Name);
        // Date is stored as text that DateTime.Parse reads back, and it must lie within a minute
        // of now.
        Assert.InRange(DateTime.Now - DateTime.Parse(item.Date), TimeSpan.Zero, TimeSpan.FromMinutes(1));
        Assert.EndsWith("poster.png", item.Background);
        // The count and the rows are 2: the one new item plus an entry listed before it, so the
        // new row is child 1.
        Assert.Equal(2, fav.GetFavoriteNum());
        Assert.Equal(2, fav.uiRoot.transform.childCount);
        var listed = fav.uiRoot.transform.GetChild(1);
        Assert.Equal("poster", listed.GetChild(2).GetComponent<Text>().text);
        Assert.Equal(item.Date, listed.GetChild(3).GetComponent<Text>().text);
        // The row's image arrives some frames later, so it is awaited rather than checked at once.
        Until(() => listed.GetComponentInChildren<RawImage>().texture != null);
        var saved = File.ReadAllText(Host.PersistentDataPath + "/Favorite/favorite.xml");
        Assert.Contains("<Name>poster</Name>", saved);
        Assert.Contains("<Background>" + item.Background + "</Background>", saved);

        // Clicking the row puts poster on screen: its background renders, root moves onto
        // Vertical0, and poster becomes the current target.
        Host.ClickButton(listed.GetComponent<Button>());
        var root = poster.transform.Find("root");
        Until(() => root.Find("Background").GetComponent<Renderer>().enabled
            && Vector3.Distance(GameObject.Find("Vertical0").transform.position, root.position) < 1e-4f);
        Assert.Same(poster.gameObject, targets.OnGetCurrentTarget());
        Assert.Equal("CloseHide_E", s.appManager.GetComponent<eUiManager>().close.currentState);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ClickingASceneTargetItemShowsItInFavouriteModeWithTrackingClosed()
    {
        var s = Phone.Start();
        var item = s.favorites.GetComponentInChildren<eFavoriteItem>();
        Assert.Equal("Local", item.transform.GetChild(2).GetComponent<Text>().text);
        Assert.Equal("A picture shipped with the app", item.transform.GetChild(3).GetComponent<Text>().text);
        Assert.Same(s.localTarget.GetComponent<Renderer>().material.mainTexture, item.GetComponentInChildren<RawImage>().texture);

        // A second after the click, tracking is off on every handler, the local target is current
        // with its background shown, and its video plays.
        Host.ClickButton(item.GetComponent<Button>());
        Host.Run(1f);
        var ui = s.appManager.GetComponent<eUiManager>();
        Assert.False(s.camera.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled);
        Assert.Equal("Collect_B", ui.collect.currentState);
        Assert.False(ui.collect.gameObject.activeSelf);
        Assert.True(UIController.GetUiController.cc.activeSelf);
        Assert.False(UIController.GetUiController.ca.activeSelf);
        Assert.True(ui.screenshot.activeSelf);
        Assert.True(s.imageTargetManager.GetComponent<eTargetController>().mIsController);
        foreach (eTrackableEventHandler h in UnityEngine.Object.FindObjectsOfType(typeof(eTrackableEventHandler)))
            Assert.False(h.GetComponent<ImageTargetBehaviour>().enabled);
        Assert.Same(s.localTarget, s.imageTargetManager.GetComponent<eImageTargetManager>().OnGetCurrentTarget());
        Assert.True(s.localTarget.transform.Find("root/Background").GetComponent<Renderer>().enabled);
        Assert.Equal("CloseHide_E", ui.close.currentState);
        Assert.True(ui.close.gameObject.activeSelf);
        Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, s.localTarget.GetComponentInChildren<VideoPlaybackBehaviour>().CurrentState);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WithoutSceneTargetsOnlySavedRecordsOfTargetsInTheSceneAreListed()
    {
        var url = Phone.Reset();
        Directory.CreateDirectory(Host.PersistentDataPath + "/Favorite");
        // Two saved records: card, with background b, and local, whose background is a file in the
        // server folder.
        File.WriteAllText(Host.PersistentDataPath + "/Favorite/favorite.xml", "<DATA><item>"
            + "<ITEM><Name>card</Name><Date>d1</Date><Background>b</Background></ITEM>"
            + "<ITEM><Name>local</Name><Date>d2</Date><Background>file://" + Phone.Root + "/server/shop.png</Background></ITEM></item></DATA>");
        var s = SceneBuilder.Build(url);
        var fav = s.favorites.GetComponent<eFavoriteManager>();
        // Set before the host runs, so the list is built with scene targets off.
        fav.useSceneTarget = false;
        Host.Run(1f);
        // Both records load into _data, but only local is listed, and its background file is
        // copied into the phone's image folder.
        Assert.Equal(2, fav._data.item.Count);
        Assert.Equal(1, fav.GetFavoriteNum());
        var listed = Assert.Single(fav.uiRoot.GetComponentsInChildren<eFavoriteItem>());
        Assert.Equal("local", listed.transform.GetChild(2).GetComponent<Text>().text);
        Assert.Equal("d2", listed.transform.GetChild(3).GetComponent<Text>().text);
        Assert.NotNull(listed.GetComponentInChildren<RawImage>().texture);
        Assert.True(File.Exists(Host.PhoneRoot + "/sdcard/IxvaLin/DATA/Image/shop.png"));
        Assert.Empty(Host.Errors);
    }
}
