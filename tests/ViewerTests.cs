/*
 * Builds an inactive IxvalinUIViewerOperat with its CanvasGroup at alpha zero, and counts calls to
 * its addItemFunction in added. OnViewerTrigger(false) opens the viewer and OnViewerTrigger(true)
 * closes it. The tests check fade or scale progress partway through and at the end, one callback
 * per open or close, and that the viewer is deactivated after closing.
 */
using UnityEngine;
using Xunit;

public class ViewerTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so the count starts at zero every time.
    /// </summary>
    int added;

    IxvalinUIViewerOperat Viewer(ViewerSettings settings)
    {
        Phone.Reset();
        var go = new GameObject("Viewer", typeof(RectTransform));
        go.SetActive(false);
        go.AddComponent<CanvasGroup>().alpha = 0;
        var viewer = go.AddComponent<IxvalinUIViewerOperat>();
        viewer.viewSettings = settings;
        viewer.addItemFunction = () => added++;
        return viewer;
    }

    [Fact]
    public void TheViewerFadesInOnOpenAndOutOnCloseThenHidesCallingBackEachTime()
    {
        var viewer = Viewer(new ViewerSettings { fadeSpeed = 0.05f, fadeTime = 0.5f });
        var (go, cg) = (viewer.gameObject, viewer.GetComponent<CanvasGroup>());

        viewer.OnViewerTrigger(false);
        Assert.True(go.activeSelf);
        Host.Run(0.2f);
        // With fadeSpeed 0.05 and fadeTime 0.5, alpha is between 0.2 and 0.4 at 0.2 s and only
        // between 0.7 and 0.85 at 0.7 s; the callback has already run and the viewer stays active.
        Assert.InRange(cg.alpha, 0.2f, 0.4f);
        Host.Run(0.5f);
        Assert.InRange(cg.alpha, 0.7f, 0.85f);
        Assert.Equal(1, added);
        Assert.True(go.activeSelf);

        // Alpha is set to 1 so the close starts from fully shown.
        cg.alpha = 1;
        viewer.OnViewerTrigger(true);
        Host.Run(0.2f);
        Assert.True(go.activeSelf);
        Assert.InRange(cg.alpha, 0.6f, 0.8f);
        Host.Run(0.5f);
        Assert.Equal(2, added);
        Assert.False(go.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(ViewerSettings.PopAnimation.Line)]
    [InlineData(ViewerSettings.PopAnimation.Pop)]
    public void ALineOrPopViewerScalesOpenAndShutThenHidesCallingBackEachTime(ViewerSettings.PopAnimation how)
    {
        var viewer = Viewer(new ViewerSettings { scallingSpeed = 10, fadeTime = 0.5f, popAnimation = how });
        // A y scale of zero makes the open grow from flat, so partial and full scale can be told
        // apart.
        viewer.transform.localScale = new Vector3(1, 0, 1);
        viewer.OnViewerTrigger(false);
        Host.Run(0.2f);
        Assert.InRange(viewer.transform.localScale.y, 0.5f, 0.99f);
        Host.Run(0.5f);
        Assert.True(viewer.transform.localScale.y > 0.99f);
        Assert.Equal(1, added);

        viewer.OnViewerTrigger(true);
        Host.Run(0.7f);
        Assert.True(viewer.transform.localScale.y < 0.01f);
        Assert.Equal(2, added);
        Assert.False(viewer.gameObject.activeSelf);
    }
}
