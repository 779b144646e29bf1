/*
 * Checks camera switching through eAppManager.ChangeCameraDirection on a scene built by
 * Phone.Start. After each switch, AssertFacing compares the direction reported by the Vuforia
 * camera device, eImageTargetManager, the overlay's rotation and the way a drag turns
 * eTargetController's model. The scene lives in a static field that each test sets before calling
 * AssertFacing.
 */
using UnityEngine;
using Vuforia;
using Xunit;
using Direction = Vuforia.CameraDevice.CameraDirection;

public class CameraTests
{
    static SceneBuilder.Scene scene;

    // The direction the camera ended on, as seen by the device, the target manager, the overlay
    // and the controller (a drag spins the model the other way with the front camera).
    static void AssertFacing(Direction direction)
    {
        // Front is −1 and back is 1: the value OnGetCurrentCamera must return and the sign that
        // the overlay's up vector must have.
        int code = direction == Direction.CAMERA_FRONT ? -1 : 1;
        Assert.Equal(direction, CameraDevice.Instance.GetCameraDirection());
        Assert.True(CameraDevice.Instance.IsStarted);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
        Assert.Equal(code, scene.imageTargetManager.GetComponent<eImageTargetManager>().OnGetCurrentCamera());
        Assert.Equal(code, (scene.camera.transform.Find("Overlay").localRotation * Vector3.up).y, 3);

        var controller = scene.imageTargetManager.GetComponent<eTargetController>();
        var spin = new GameObject("spin").transform;
        controller.InitController(new GameObject("move").transform, spin, 0, 0);
        controller.EnabledController(true);
        SceneBuilder.Drag(10, 0, 1);
        controller.EnabledController(false);
        // The drag tilts spin's right vector to negative y with the back camera (code 1) and to
        // positive y with the front (code −1).
        Assert.Equal(code, -System.Math.Sign((spin.localRotation * Vector3.right).y));
    }

    static void Switch() => scene.appManager.GetComponent<eAppManager>().ChangeCameraDirection();

    [Fact]
    public void SwitchingGoesToTheFrontCameraAndBack()
    {
        scene = Phone.Start(0.1f);
        var local = scene.localTarget.GetComponent<ImageTargetBehaviour>();
        // Tracking is closed before the switch; turning to the front camera must enable the local
        // image target again.
        scene.imageTargetManager.GetComponent<eImageTargetManager>().OnClick_CloseTracking();
        Assert.False(local.enabled);
        Switch();
        AssertFacing(Direction.CAMERA_FRONT);
        Assert.True(local.enabled);
        Switch();
        AssertFacing(Direction.CAMERA_BACK);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ADirectionThatFailsToOpenFallsBackToTheOldOne()
    {
        scene = Phone.Start(0.1f);
        // A front camera that fails to open leaves the back one running; later, with back failing,
        // a switch from front must stay on front.
        VuforiaHost.FailingDirections.Add(Direction.CAMERA_FRONT);
        Switch();
        AssertFacing(Direction.CAMERA_BACK);
        VuforiaHost.FailingDirections.Clear();
        Switch();
        VuforiaHost.FailingDirections.Add(Direction.CAMERA_BACK);
        Switch();
        AssertFacing(Direction.CAMERA_FRONT);
    }
}
