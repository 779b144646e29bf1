using UnityEngine;
using Xunit;

public class ViewerTests
{
    [Fact]
    public void TheViewerFadesInOnOpenAndOutOnCloseThenHidesCallingBackEachTime()
    {
        Phone.Reset();
        var go = new GameObject("Viewer", typeof(RectTransform));
        go.SetActive(false);
        var cg = go.AddComponent<CanvasGroup>();
        cg.alpha = 0;
        var viewer = go.AddComponent<IxvalinUIViewerOperat>();
        viewer.viewSettings = new ViewerSettings { fadeSpeed = 0.05f, fadeTime = 0.5f };
        int added = 0;
        viewer.addItemFunction = () => added++;

        viewer.OnViewerTrigger(false);
        Assert.True(go.activeSelf);
        Host.Run(0.2f);
        Assert.InRange(cg.alpha, 0.2f, 0.4f);
        Host.Run(0.5f);
        Assert.InRange(cg.alpha, 0.7f, 0.85f);
        Assert.Equal(1, added);
        Assert.True(go.activeSelf);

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
}
