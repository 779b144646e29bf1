/*
 * Tests the UFK panel framework, in which a UIFrameworkManager binds buttons to Push or Pop
 * operations on target panels and UFKOperatAlpha components fade a panel through a CanvasGroup,
 * Image or Text. Panel builds an inactive, fully transparent panel wired to a trigger button, and
 * Alpha reads the alpha value from whichever component carries it. The tests click buttons,
 * advance time with Host.Run, and then check panel activity, the trigger button's interactable
 * flag, the stack count, and alpha ranges both partway through and after a fade.
 */
using UFK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UFKTests
{
    /// <summary>
    /// Both the CanvasGroup and, for Image or Text, the graphic colour start at alpha zero, so
    /// every type begins hidden. The CanvasGroup is not added here, so it must already be present
    /// once T is added.
    /// </summary>
    static T Panel<T>(string name, Button trigger, bool autoHide = false, AlphaSetting.ComponentType type = AlphaSetting.ComponentType.CanvasGroup) where T : UFKOperatAlpha
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var op = go.AddComponent<T>();
        op.alphaSetting = new AlphaSetting { componentType = type };
        op.autoSettings = new AutoHideSettings { autoHide = autoHide };
        op.triggerBtn = trigger;
        go.GetComponent<CanvasGroup>().alpha = 0;
        if (type != AlphaSetting.ComponentType.CanvasGroup)
            (type == AlphaSetting.ComponentType.Image ? go.AddComponent<Image>() : (Graphic)go.AddComponent<Text>()).color = new Color(1, 1, 1, 0);
        return op;
    }

    /// <summary>
    /// The Graphic colour is preferred, and the CanvasGroup is read only when there is no Image or
    /// Text.
    /// </summary>
    static float Alpha(Component op) => op.GetComponent<Graphic>()?.color.a ?? op.GetComponent<CanvasGroup>().alpha;

    static Button Button(string name) => new GameObject(name).AddComponent<Button>();

    [Fact]
    public void AButtonPushesItsPanelsWhichFadeInAndOnePopTakesBothAndReenablesTheButton()
    {
        Phone.Reset();
        Button open = Button("Open"), close = Button("Close");
        var mask = Panel<UFKOperatAlpha>("Mask", open);
        var panel = Panel<UFKOperatAlpha_BtnAction>("Panel", open);
        var ui = new GameObject("UI").AddComponent<UIFrameworkManager>();
        // Open pushes both mask and panel, while close pops only the panel; the assertions show
        // that one pop still empties the two-entry stack.
        foreach (var (btn, target, how) in new[] { (open, mask, UIFrameworkOperation.CurrentStauts.Push),
            (open, panel, UIFrameworkOperation.CurrentStauts.Push), (close, panel, UIFrameworkOperation.CurrentStauts.Pop) })
            ui.ufkEvent.Add(new UFKEvent { btn = btn, target = target.gameObject, currentStauts = how });
        Host.Step();

        Host.ClickButton(open);
        Assert.True(panel.gameObject.activeSelf);
        // While the pushed panels are on the stack, the trigger button is not interactable, and
        // the pop makes it interactable again.
        Assert.False(open.interactable);
        Assert.Equal(2, ui.ufkos.ufkStack.Count);
        // At 0.5 s the panel is mid-fade, between 0.5 and 0.99, and by 1.1 s in total both panels
        // are fully shown.
        Host.Run(0.5f);
        float half = panel.GetComponent<CanvasGroup>().alpha;
        Host.Run(0.6f);
        Assert.InRange(half, 0.5f, 0.99f);
        Assert.True(panel.GetComponent<CanvasGroup>().alpha > 0.99f);
        Assert.True(mask.GetComponent<CanvasGroup>().alpha > 0.99f);
        // Opening also writes the checked text to Host.Logs.
        Assert.Contains("分享", Host.Logs);

        Host.ClickButton(close);
        Assert.True(open.interactable);
        Assert.Empty(ui.ufkos.ufkStack);
        // A second pop on an empty stack must not log an error, and after 1.1 s each panel is
        // either inactive or transparent.
        Host.ClickButton(close);
        Host.Run(1.1f);
        Assert.All(new UFKOperatAlpha[] { mask, panel }, p => Assert.False(p.gameObject.activeSelf || Alpha(p) > 0.01f));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APopAfterASinglePushFadesThatPanelOut()
    {
        Phone.Reset();
        Button open = Button("Open"), close = Button("Close");
        var panel = Panel<UFKOperatAlpha>("Panel", open);
        var ui = new GameObject("UI").AddComponent<UIFrameworkManager>();
        ui.ufkEvent.Add(new UFKEvent { btn = open, target = panel.gameObject, currentStauts = UIFrameworkOperation.CurrentStauts.Push });
        ui.ufkEvent.Add(new UFKEvent { btn = close, target = panel.gameObject, currentStauts = UIFrameworkOperation.CurrentStauts.Pop });
        Host.Step();
        Host.ClickButton(open);
        Host.Run(1.1f);
        Host.ClickButton(close);
        Assert.True(open.interactable);
        Host.Run(1.1f);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void AnAutoHidingPanelShownAtSetupFadesOutAndStaysHidden()
    {
        Phone.Reset();
        // An auto-hiding panel needs no trigger button, so null is passed.
        var tip = Panel<UFKOperatAlpha>("Tip", null, autoHide: true);
        tip.gameObject.SetActive(true);
        tip.GetComponent<CanvasGroup>().alpha = 1;
        // Starting from fully shown, invoking the panel fades it out and deactivates it within 3
        // s.
        tip.UFKFuncInvoke(tip.gameObject);
        Host.Run(3f);
        Assert.False(tip.gameObject.activeSelf);
        Assert.True(Alpha(tip) < 0.01f);
    }

    [Theory]
    [InlineData(AlphaSetting.ComponentType.CanvasGroup)]
    [InlineData(AlphaSetting.ComponentType.Image)]
    [InlineData(AlphaSetting.ComponentType.Text)]
    public void AnAutoHidingPanelFadesInThenOutAndHidesAfterItsDelayAndCanBeShownAgain(AlphaSetting.ComponentType type)
    {
        Phone.Reset();
        var tip = Panel<UFKOperatAlpha>("Tip", null, autoHide: true, type);
        tip.UFKFuncInvoke(tip.gameObject);
        Host.Run(0.5f);
        Assert.InRange(Alpha(tip), 0.5f, 0.99f);
        Host.Run(0.9f);
        Assert.True(Alpha(tip) > 0.99f);
        Host.Run(1.2f);
        Assert.False(tip.gameObject.activeSelf);
        Assert.True(Alpha(tip) < 0.01f);

        tip.UFKFuncInvoke(tip.gameObject);
        Host.Run(1f);
        Assert.True(tip.gameObject.activeSelf);
        Assert.True(Alpha(tip) > 0.99f);
    }
}
