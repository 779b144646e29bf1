/*
 * Covers the screenshot flow with sharing off and on. A shot hides the UI root for one frame and
 * captures the screen. With sharing off it writes a PNG into the DCIM folder, asks for an album
 * refresh, restores the UI and fades in a result tip. With sharing on, the capture goes to the
 * share image and no file or tip appears.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ScreenshotTests
{
    [Fact]
    public void AShotIsSavedAsAPngUnderDcimAndTheResultTipFadesIn()
    {
        var s = Phone.Start(1f);
        var shot = Object.FindObjectOfType<AppScreenShot>();
        shot.bCanShare = false;
        var tip = UIController.GetUiController.resultTips;
        var ui = s.appManager.GetComponent<eUiManager>();
        ui.ctrlRoot.SetActive(false);
        Host.SetScreen(120, 200);
        // Only the first pixel is red, so reading it back at (0,0) shows that the saved image
        // keeps the screen's pixel layout.
        Host.ScreenPixels = new Color[120 * 200];
        Host.ScreenPixels[0] = new Color(1, 0, 0, 1);

        shot.OnScreenShot();
        Host.Step();
        // After one frame the UI root is hidden for the capture, and after the next the file
        // exists and the UI is back.
        Assert.False(shot.uiroot.activeSelf);
        Host.Step();
        var file = Assert.Single(Directory.GetFiles(Host.PhoneRoot + "/sdcard/DCIM/IxvaLin"));
        Assert.StartsWith("IxvaLin_ScreenShot_", Path.GetFileName(file));
        Assert.EndsWith(".png", file);
        var png = new Texture2D(1, 1);
        Assert.True(png.LoadImage(File.ReadAllBytes(file)));
        Assert.Equal((120, 200), (png.width, png.height));
        Assert.Equal(new Color(1, 0, 0, 1), png.GetPixel(0, 0));
        Assert.Equal(file, Path.GetFullPath(Assert.Single(Host.RefreshedAlbumPaths)));
        Assert.True(shot.uiroot.activeSelf);
        Assert.True(ui.ctrlRoot.activeSelf);
        Assert.False(shot.ri.gameObject.activeSelf);

        Assert.True(tip.gameObject.activeSelf);
        // After 0.5 s the tip's alpha is between 0.5 and 1. After a further 3 s the tip is
        // inactive again.
        Host.Run(0.5f);
        Assert.InRange(tip.GetComponent<CanvasGroup>().alpha, 0.5f, 1f);
        Host.Run(3f);
        Assert.False(tip.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WithSharingOnTheShotGoesToTheShareImageInstead()
    {
        Phone.Start(1f);
        var shot = Object.FindObjectOfType<AppScreenShot>();
        Host.SetScreen(120, 200);
        shot.OnScreenShot();
        Host.Run(0.1f);
        Assert.True(shot.ri.gameObject.activeSelf);
        // The texture's height matches the 200-pixel screen, so the share image holds the full
        // capture.
        Assert.Equal(200, Assert.IsType<Texture2D>(shot.ri.texture).height);
        Assert.Empty(Directory.GetFiles(Host.PhoneRoot + "/sdcard/DCIM/IxvaLin"));
        Assert.False(UIController.GetUiController.resultTips.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
