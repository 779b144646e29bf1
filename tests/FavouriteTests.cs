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
        while (!done() && clock.ElapsedMilliseconds < 20000) { Host.Step(); Thread.Sleep(1); }
        Assert.True(done());
    }

    [Fact]
    public void AddingTheCurrentTargetRecordsItsNameDateAndBackgroundOnce()
    {
        var s = Phone.Start();
        var fav = s.favorites.GetComponent<eFavoriteManager>();
        var targets = s.imageTargetManager.GetComponent<eImageTargetManager>();
        targets.OnClick_AddFavoriteItem();
        Assert.Empty(fav._data.item);

        Until(() => GameObject.Find("poster") && SceneBuilder.See("poster"));
        var poster = GameObject.Find("poster").GetComponent<eImageTarget>();
        Until(() => poster.targetTexture != null);
        targets.OnClick_AddFavoriteItem();
        targets.OnClick_AddFavoriteItem();
        var item = Assert.Single(fav._data.item);
        Assert.Equal("poster", item.Name);
        Assert.InRange(DateTime.Now - DateTime.Parse(item.Date), TimeSpan.Zero, TimeSpan.FromMinutes(1));
        Assert.EndsWith("poster.png", item.Background);
        Assert.Equal(2, fav.GetFavoriteNum());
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
    public void WithoutSceneTargetsTheSavedRecordsLoadAndNoItemsAreListed()
    {
        var url = Phone.Reset();
        Directory.CreateDirectory(Host.PersistentDataPath + "/Favorite");
        File.WriteAllText(Host.PersistentDataPath + "/Favorite/favorite.xml",
            "<DATA><item><ITEM><Name>card</Name><Date>d</Date><Background>b</Background></ITEM></item></DATA>");
        var s = SceneBuilder.Build(url);
        var fav = s.favorites.GetComponent<eFavoriteManager>();
        fav.useSceneTarget = false;
        Host.Run(1f);
        Assert.Equal("card", Assert.Single(fav._data.item).Name);
        Assert.Equal(0, fav.GetFavoriteNum());
        Assert.Equal(0, fav.uiRoot.transform.childCount);
    }
}
