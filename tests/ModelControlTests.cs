/*
 * Tests how a drag turns, moves or scales a target's model through eTargetController and the
 * standalone TargetController, and how the mode buttons show the mode. Controller builds a bare,
 * enabled controller with a pos transform that holds a rotation child. The theory drags by dx, dy
 * and compares pos or rotation with the expected values for each mix of screen mode, state, scenes
 * and front camera. Off measures how far apart two rotations are.
 */
using UnityEngine;
using Xunit;

public class ModelControlTests
{
    [Fact]
    public void AFoundTargetsModelTurnsMovesAndScalesWithADragAndTheButtonsFollowTheMode()
    {
        var s = LocalTargetTests.SeeLocal();
        var c = s.imageTargetManager.GetComponent<eTargetController>();
        var ui = s.appManager.GetComponent<eUiManager>();
        var pos = s.localTarget.transform.Find("root/pos");
        var rotation = pos.Find("rotation");
        Assert.True(ui.ctrlRoot.activeSelf);
        Assert.True(ui.modelRotButton_Push.activeSelf);
        // Rotation is the default mode, as the pushed rotate button shows.
        SceneBuilder.Drag(30, 0, 3);
        Assert.True(Off(Quaternion.identity, rotation.localRotation) > 1e-4f);
        c.OnSetPositionState();
        SceneBuilder.Drag(10, 0, 1);
        Assert.True(pos.localPosition.x > 0);
        c.OnSetScaleState();
        SceneBuilder.Drag(0, 3000, 3);
        // A very large upward drag stops scale at 8.
        Assert.Equal(8f, pos.localScale.x);
    }

    /// <summary>
    /// One minus the absolute dot product: 0 for the same rotation whatever the quaternion's sign,
    /// growing as the rotations differ.
    /// </summary>
    static float Off(Quaternion a, Quaternion b) => 1 - Mathf.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);

    static (Transform p, Transform r, eTargetController c) Controller(int scenes, int screenState)
    {
        Phone.Reset();
        var c = new GameObject("controller").AddComponent<eTargetController>();
        Host.Step();
        var p = new GameObject("pos").transform;
        var r = new GameObject("rotation").transform;
        r.SetParent(p, false);
        c.InitController(p, r, scenes, screenState);
        c.EnabledController(true);
        return (p, r, c);
    }

    /// <summary>
    /// Columns: mode (0 position, 1 rotation, 2 scale), screen mode, state, scenes, front camera,
    /// drag dx and dy, then expected x, y and z. In position mode, (10, 20) moves (5, 0, 10), and
    /// the front camera flips x. In rotation mode, a 30-pixel drag turns 5 degrees. Scale is 2
    /// after dy 600, 8 after 6000, and 0.2 after -600.
    /// </summary>
    [Theory]
    [InlineData(0, false, 0, 0, false, 10, 20, 5, 0, 10)]
    [InlineData(0, false, 0, 0, true, 10, 20, -5, 0, 10)]
    [InlineData(0, true, 0, 0, false, 10, 20, 5, 0, 10)]
    [InlineData(0, true, 1, 0, false, 10, 20, -10, 0, 5)]
    [InlineData(0, true, 1, 0, true, 10, 20, -10, 0, -5)]
    [InlineData(0, true, 2, 0, false, 10, 20, 5, 10, 0)]
    [InlineData(0, true, 2, 0, true, 10, 20, -5, 10, 0)]
    [InlineData(1, false, 0, 0, false, 30, 0, 0, 0, -5)]
    [InlineData(1, false, 0, 0, true, 30, 0, 0, 0, 5)]
    [InlineData(1, false, 0, 0, false, 0, 30, 5, 0, 0)]
    [InlineData(1, false, 0, 1, false, 30, 0, 0, -5, 0)]
    [InlineData(1, true, 1, 0, true, 30, 0, 0, 5, 0)]
    [InlineData(1, true, 2, 0, false, 30, 0, 0, -5, 0)]
    [InlineData(2, false, 0, 0, true, 0, 600, 2, 2, 2)]
    [InlineData(2, true, 1, 0, false, 600, 0, 2, 2, 2)]
    [InlineData(2, false, 0, 0, false, 0, 6000, 8, 8, 8)]
    [InlineData(2, false, 0, 0, false, 0, -600, 0.2f, 0.2f, 0.2f)]
    public void ADragMovesTurnsOrScalesByScreenModeAndMirrorsForTheFrontCamera(int mode, bool screen, int state, int scenes, bool front, float dx, float dy, float x, float y, float z)
    {
        var (p, r, c) = Controller(scenes, state);
        c.EnabledScreenMode(screen);
        c.EnabledFrontCamrea(front);
        // Rotation is the default, so mode 1 calls no setter.
        if (mode == 0) c.OnSetPositionState();
        if (mode == 2) c.OnSetScaleState();
        SceneBuilder.Drag(dx, dy, 1);
        var expected = new Vector3(x, y, z);
        if (mode == 0) Assert.True(Vector3.Distance(expected, p.localPosition) < 1e-3f, p.localPosition.ToString());
        if (mode == 1) Assert.True(Off(Quaternion.Euler(expected), r.localRotation) < 1e-6f);
        if (mode == 2) Assert.True(Vector3.Distance(expected, p.localScale) < 1e-3f, p.localScale.ToString());
    }

    [Fact]
    public void RestStateResetsOnlyTheCurrentModesTransformAndNothingWithoutControl()
    {
        var (p, r, c) = Controller(0, 0);
        // Bend moves every transform off its rest value, so each reset shows which parts it
        // touched.
        void Bend() { p.localPosition = Vector3.one; r.localRotation = Quaternion.Euler(new Vector3(0, 30, 0)); p.localScale = Vector3.one * 2; }
        Bend();
        c.OnSetPositionState();
        // Rest in position mode zeroes the position only; scale 2 stays.
        c.OnSetRestState();
        Assert.Equal((Vector3.zero, 2f), (p.localPosition, p.localScale.x));
        Bend();
        c.OnSetRotationState();
        c.OnSetRestState();
        Assert.Equal((Quaternion.identity, Vector3.one), (r.localRotation, p.localPosition));
        Bend();
        c.OnSetScaleState();
        c.OnSetRestState();
        Assert.Equal(Vector3.one, p.localScale);
        Assert.True(Off(Quaternion.Euler(new Vector3(0, 30, 0)), r.localRotation) < 1e-6f);
        // With control disabled, a drag leaves scale alone.
        c.EnabledController(false);
        SceneBuilder.Drag(0, 600, 1);
        Assert.Equal(Vector3.one, p.localScale);
    }

    [Fact]
    public void TheModelButtonsShowTheCurrentModePushed()
    {
        var s = Phone.Start(0.5f);
        var c = s.imageTargetManager.GetComponent<eTargetController>();
        var ui = s.appManager.GetComponent<eUiManager>();
        var modes = new System.Action[] { c.OnSetPositionState, c.OnSetRotationState, c.OnSetScaleState };
        var buttons = new[] { ui.modelPosButton, ui.modelRotButton, ui.modelScaButton };
        var pushed = new[] { ui.modelPosButton_Push, ui.modelRotButton_Push, ui.modelScaButton_Push };
        for (int m = 0; m < 3; m++)
        {
            modes[m]();
            ui.OnUpdateTargetControllerState();
            // Only the current mode's pushed image is shown and its plain button hidden; the other
            // two are the reverse.
            for (int b = 0; b < 3; b++) Assert.Equal((b == m, b != m), (pushed[b].activeSelf, buttons[b].activeSelf));
        }
    }

    [Fact]
    public void TheStandaloneTargetControllerMovesScalesClampedAndIgnoresTheFrontCamera()
    {
        Phone.Reset();
        var c = new GameObject("controller").AddComponent<TargetController>();
        Host.Step();
        var p = new GameObject("pos").transform;
        var r = new GameObject("rotation").transform;
        c.InitController(p, r, 0, 0);
        c.EnabledController(true);
        // Here an upward drag of 30 turns 35 degrees about x, and a position drag of (10, 20)
        // moves a third as far as in eTargetController.
        SceneBuilder.Drag(0, 30, 1);
        Assert.True(Off(Quaternion.Euler(new Vector3(35, 0, 0)), r.localRotation) < 1e-6f);
        c.OnSetPositionState();
        SceneBuilder.Drag(10, 20, 1);
        Assert.True(Vector3.Distance(new Vector3(5, 0, 10) / 3, p.localPosition) < 1e-3f, p.localPosition.ToString());
        c.OnSetScaleState();
        SceneBuilder.Drag(0, 1500, 1);
        Assert.Equal(8f, p.localScale.x);
        // With frontCameraMode set, the downward drag leaves scale at 8.
        c.frontCameraMode = true;
        SceneBuilder.Drag(0, -1500, 1);
        Assert.Equal(8f, p.localScale.x);
        // Rest in scale mode returns scale to one, and RestTarget then zeroes the position.
        c.OnSetRestState();
        Assert.Equal(Vector3.one, p.localScale);
        c.RestTarget();
        Assert.Equal(Vector3.zero, p.localPosition);
    }
}
