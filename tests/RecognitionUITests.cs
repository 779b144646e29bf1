/*
 * Reads the scanning overlay from recorded GUI DrawTexture calls. Each frame the overlay ends with
 * the scan line and three fixed textures, and arrow sprites come before them. The test follows the
 * line's y over 11 s in portrait, checks its size in landscape, and checks that the overlay
 * vanishes once a target is tracked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RecognitionUITests
{
    static List<Host.GuiItem> Overlay() => Host.GuiDrawn.Where(g => g.kind == "DrawTexture").ToList();

    /// <summary>
    /// The last three textures drawn are fixed, and the one before them is the line. Anything
    /// earlier is an arrow, so the arrow count is the total minus 4.
    /// </summary>
    static Rect Line(out int dots)
    {
        var drawn = Overlay();
        Assert.Equal(new[] { "scan_u", "scan_d", "scan" }, drawn.Skip(drawn.Count - 3).Select(g => g.texture.name));
        dots = drawn.Count - 4;
        return drawn[dots].rect;
    }

    [Fact]
    public void TheScanLineSweepsDownAndBackWithAtMostFourArrowsInPortraitAndLandscapeUntilATargetIsFound()
    {
        var scene = Phone.Start(0.5f, cloud: false);
        var ys = new List<float>();
        int most = 0;
        // 110 steps of 0.1 s record 11 s of the sweep and the most arrows seen in any frame.
        for (int i = 0; i < 110; i++)
        {
            Host.Step(0.1f);
            var line = Line(out int dots);
            // On the 1080-wide portrait screen the line stays at x 108 with width 864 and height
            // 54, and only its y changes.
            Assert.Equal(new Rect(108, line.y, 864, 54), line);
            Assert.All(Overlay().Take(dots), d => Assert.InRange(d.rect.x, 108f, 972f));
            ys.Add(line.y);
            most = System.Math.Max(most, dots);
        }
        Assert.Equal(4, most);
        // Before y first reaches 1578 the values never decrease. After that the line comes back up
        // as far as 288.
        int bottom = ys.IndexOf(1578f);
        Assert.True(bottom > 0 && ys.Take(bottom).SequenceEqual(ys.Take(bottom).OrderBy(y => y)));
        Assert.Equal(288f, ys.Skip(bottom).Min());

        Host.SetScreen(1920, 1080, orientation: ScreenOrientation.LandscapeLeft);
        Host.Step(0.1f);
        float first = Line(out _).y;
        Host.Step(0.1f);
        var turned = Line(out int landscapeDots);
        Assert.Equal(new Rect(288, turned.y, 1344, 84), turned);
        Assert.NotEqual(first, turned.y);
        Assert.InRange(landscapeDots, 1, 4);

        // Once tracking opens and the local target is seen, a single frame is enough for the
        // overlay to stop drawing.
        scene.imageTargetManager.SendMessage("OnClick_OpenTracking");
        Assert.True(SceneBuilder.See("local"));
        Host.Step();
        Assert.Empty(Overlay());
        Assert.Empty(Host.Errors);
    }
}
