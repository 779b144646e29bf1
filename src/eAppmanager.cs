/*
 * Sets up the local data folders, camera focus and front/back camera switching for the AR scene.
 * Start creates the Java helper on Android, builds the project path, caches the image target
 * manager and the overlay, and starts a focus coroutine. On iOS and in the Windows editor the path
 * is set at once from Unity's data folders. On Android, the Java call only receives the game
 * object's name, and ReturePath builds the path from a string and creates the folders.
 * ChangeCameraDirection reinitialises the camera facing the other way, falls back to the old
 * direction if that fails, tells the target manager and the overlay which side is active, and then
 * resets every tracking handler and image target. Pressing Escape quits the application.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class eAppManager : MonoBehaviour {

    public string _serverAddress;

    public string _probjectName = "IxvaLin";
    /// <summary>
    /// Static and created only on Android in Start; CreateProbjectPath uses it only on that
    /// platform.
    /// </summary>
    private static AndroidJavaClass PathJavaClass;
    public float _currentVersion = 1.0f;

    /// <summary>
    /// Stays null until a platform branch or ReturePath assigns it; on platforms other than iOS and
    /// the Windows editor, that means until ReturePath runs. GetProbjectPath returns it as it
    /// stands.
    /// </summary>
    private string _probjectPath;

    eImageTargetManager targetManager;
    Change2DOverlay changeOverlay;
    public bool IsCloudData = false;
    public bool IsExhibition = false;
    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            PathJavaClass = new AndroidJavaClass("com.t.getsdpath.GetSdPath");
        }
        // Must follow the Java class creation, because on Android CreateProbjectPath calls into
        // that class.
        CreateProbjectPath();
        // These cached references are used without null checks by ChangeCameraDirection and
        // OnAllTracking.
        targetManager = FindObjectOfType<eImageTargetManager>();
        changeOverlay = FindObjectOfType<Change2DOverlay>();
        
        StartCoroutine(TriggerAutoFocusAndEnableContinuousFocusIfSet());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public string GetProbjectPath()
    {
        return _probjectPath;
    }

    /// <summary>
    /// Throughout this method, 1 marks the back camera and -1 the front. For example, with the
    /// front camera active and a successful back init, both the manager and the overlay receive 1.
    /// If the back init fails, the front camera is reinitialised and -1 is sent. If the current
    /// direction is neither front nor back, no switch happens, but tracking is still reset and
    /// continuous focus is set.
    /// </summary>
    public void ChangeCameraDirection()
    {

        if (Vuforia.CameraDevice.Instance.GetCameraDirection() == Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT)
        {
            if (ChangeCamera(Vuforia.CameraDevice.CameraDirection.CAMERA_BACK))
            {
                targetManager.OnSetCurrentCamera(1);
                changeOverlay.ChangeOverlay(1);
            }
            else
            {
                // The return value of this retry is ignored, and -1 is reported whatever happens.
                ChangeCamera(Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT);
                targetManager.OnSetCurrentCamera(-1);
                changeOverlay.ChangeOverlay(-1);
            }
        }

        else if (Vuforia.CameraDevice.Instance.GetCameraDirection() == Vuforia.CameraDevice.CameraDirection.CAMERA_BACK)
        {
            if (ChangeCamera(Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT))
            {
                targetManager.OnSetCurrentCamera(-1);
                changeOverlay.ChangeOverlay(-1);
            }
            else
            {

                ChangeCamera(Vuforia.CameraDevice.CameraDirection.CAMERA_BACK);
                targetManager.OnSetCurrentCamera(1);
                changeOverlay.ChangeOverlay(1);
            }
        }
        // A camera change invalidates the current tracking, so handlers are reset and spawned
        // target objects are destroyed.
        OnAllTracking(true);

        // Continuous autofocus is requested again after the camera has been restarted.
        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    /// <summary>
    /// Always stops and deinitialises the current camera before trying the new direction, and
    /// always calls Start afterwards; the result reports only whether Init succeeded.
    /// </summary>
    bool ChangeCamera(Vuforia.CameraDevice.CameraDirection direction)
    {
        bool isChange = false;
        Vuforia.CameraDevice.Instance.Stop();
        Vuforia.CameraDevice.Instance.Deinit();
        if (Vuforia.CameraDevice.Instance.Init(direction))
        {
            isChange = true;
        }
        Vuforia.CameraDevice.Instance.Start();
        return isChange;
    }

    /// <summary>
    /// Triggers a single autofocus, waits two seconds, then switches to continuous autofocus.
    /// </summary>
    private IEnumerator TriggerAutoFocusAndEnableContinuousFocusIfSet()
    {
        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
        yield return new WaitForSeconds(2);
        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    /// <summary>
    /// The flag is passed to every trackable handler, but every image target's object is destroyed
    /// whatever the flag, and OneRecognition on the manager runs last.
    /// </summary>
    void OnAllTracking(bool open)
    {
        // Update all eTrackHandle
        eTrackableEventHandler[] eHandlers = FindObjectsOfType<eTrackableEventHandler>();
        foreach (eTrackableEventHandler handler in eHandlers)
        {
            handler.OnTrackable(open);
        }

        // Update all models
        eImageTarget[] targets = FindObjectsOfType<eImageTarget>();
        foreach (eImageTarget target in targets)
        {
            target.DestroyTargetObject();
        }

        targetManager.OneRecognition(open);
    }


    void CreateProbjectPath()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Only the game object's name is passed here; this branch does not set _probjectPath.
            PathJavaClass.CallStatic("GetSdcardPath", gameObject.name);
        }

        // On iOS the DATA subfolders sit under persistentDataPath, and Favorite sits directly
        // under persistentDataPath.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _probjectPath = Application.persistentDataPath;

            System.IO.DirectoryInfo diTarget = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Target/");
            System.IO.DirectoryInfo diVideo = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Video/");
            System.IO.DirectoryInfo diAudio = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Audio/");
            System.IO.DirectoryInfo diImage = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Image/");
            System.IO.DirectoryInfo diModel = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Model/");
            System.IO.DirectoryInfo diFavorite = new System.IO.DirectoryInfo(Application.persistentDataPath + "/Favorite/");
            if (!diTarget.Exists) diTarget.Create();
            if (!diVideo.Exists) diVideo.Create();
            if (!diAudio.Exists) diAudio.Create();
            if (!diImage.Exists) diImage.Create();
            if (!diModel.Exists) diModel.Create();
            if (!diFavorite.Exists) diFavorite.Create();

        }
        // In the Windows editor Favorite goes inside DATA under dataPath, unlike the other two
        // branches.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            _probjectPath = Application.dataPath;

            System.IO.DirectoryInfo diTarget = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Target/");
            System.IO.DirectoryInfo diVideo = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Video/");
            System.IO.DirectoryInfo diAudio = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Audio/");
            System.IO.DirectoryInfo diImage = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Image/");
            System.IO.DirectoryInfo diModel = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Model/");
            System.IO.DirectoryInfo diFavorite = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Favorite/");
            if (!diTarget.Exists) diTarget.Create();
            if (!diVideo.Exists) diVideo.Create();
            if (!diAudio.Exists) diAudio.Create();
            if (!diImage.Exists) diImage.Create();
            if (!diModel.Exists) diModel.Create();
            if (!diFavorite.Exists) diFavorite.Create();
        }
    }

    /// <summary>
    /// A non-empty path becomes path + "/" + _probjectName, for example "/sdcard" gives
    /// "/sdcard/IxvaLin". An empty path falls back to persistentDataPath with no project name. A
    /// null path is not empty and yields "/IxvaLin".
    /// </summary>
    void ReturePath(string path)
    {
        if (path != string.Empty)
        {
            _probjectPath = path + "/" + _probjectName;
        }
        else
        {
            _probjectPath = Application.persistentDataPath;
        }


        System.IO.DirectoryInfo diTarget = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Target/");
        System.IO.DirectoryInfo diVideo = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Video/");
        System.IO.DirectoryInfo diAudio = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Audio/");
        System.IO.DirectoryInfo diImage = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Image/");
        System.IO.DirectoryInfo diModel = new System.IO.DirectoryInfo(_probjectPath + "/DATA/Model/");
        // Favorite always sits under persistentDataPath, whatever the project path is.
        System.IO.DirectoryInfo diFavorite = new System.IO.DirectoryInfo(Application.persistentDataPath + "/Favorite/");
        // Each folder is created only when missing; DirectoryInfo.Create also creates missing
        // parent folders, so the project and DATA folders appear as well.
        if (!diTarget.Exists) diTarget.Create();
        if (!diVideo.Exists) diVideo.Create();
        if (!diAudio.Exists) diAudio.Create();
        if (!diImage.Exists) diImage.Create();
        if (!diModel.Exists) diModel.Create();
        if (!diFavorite.Exists) diFavorite.Create();
    }

}
