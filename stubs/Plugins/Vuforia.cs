// Stand-in for the Vuforia SDK (camera, data sets, trackers, trackable behaviours) and the Vuforia sample scripts the code uses (VideoPlaybackBehaviour, VideoPlayerHelper, InputController), for running the scripts outside Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO }

        public static CameraDevice Instance { get; internal set; } = new();

        // The app starts with the back camera initialised and running.
        CameraDirection mDirection = CameraDirection.CAMERA_BACK;
        bool mInitialized = true;
        public bool IsStarted { get; private set; } = true;
        public FocusMode CurrentFocusMode { get; private set; } = FocusMode.FOCUS_MODE_NORMAL;

        public CameraDirection GetCameraDirection() => mDirection;

        // Fails for a direction the host made fail, keeping the last direction.
        public bool Init(CameraDirection direction)
        {
            if (VuforiaHost.FailingDirections.Contains(direction)) return false;
            mDirection = direction == CameraDirection.CAMERA_DEFAULT ? CameraDirection.CAMERA_BACK : direction;
            mInitialized = true;
            return true;
        }

        public bool Deinit()
        {
            bool was = mInitialized;
            mInitialized = IsStarted = false;
            return was;
        }

        public bool Start() => IsStarted = mInitialized;

        public bool Stop()
        {
            bool was = IsStarted;
            IsStarted = false;
            return was;
        }

        public bool SetFocusMode(FocusMode mode) { CurrentFocusMode = mode; return true; }
    }

    public static class VuforiaRuntimeUtilities
    {
        // Play mode is the Unity editor; on a phone it is false.
        public static bool IsPlayMode() => Application.platform == RuntimePlatform.WindowsEditor;
    }

    public class VuforiaUnity { public enum StorageType { STORAGE_ABSOLUTE } }

    public interface Trackable { string Name { get; } }
    public interface ImageTarget : Trackable { }

    class ImageTargetData(string name) : ImageTarget { public string Name { get; } = name; }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        // Every trackable behaviour made, in order, so inactive ones are found too.
        static readonly List<TrackableBehaviour> sAll = new();

        Status mStatus = Status.UNKNOWN;
        readonly List<ITrackableEventHandler> mHandlers = new();

        public TrackableBehaviour() { sAll.Add(this); }

        public Trackable Trackable { get; protected set; }
        public string TrackableName { get; protected set; } = "";

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { mHandlers.Add(handler); }

        // The camera's report: a disabled behaviour ignores it; handlers hear each change.
        internal bool OnTrackerUpdate(Status status)
        {
            if (!enabled) return false;
            Status previous = mStatus;
            mStatus = status;
            if (previous != status)
                foreach (ITrackableEventHandler handler in mHandlers.ToArray())
                    handler.OnTrackableStateChanged(previous, status);
            return true;
        }

        internal static TrackableBehaviour[] Live()
        {
            sAll.RemoveAll(b => b == null);
            return sAll.ToArray();
        }

        internal static void ClearAll() { sAll.Clear(); }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        Vector2 mSize;

        public ImageTarget ImageTarget => Trackable as ImageTarget;
        public Vector2 GetSize() => mSize;

        // Also for scene builders placing a target by hand.
        public void SetNameAndSize(string name, Vector2 size)
        {
            TrackableName = name;
            mSize = size;
            Trackable = new ImageTargetData(name);
        }
    }

    public class TurnOffBehaviour : MonoBehaviour { }

    public class DataSet
    {
        internal readonly List<ImageTargetBehaviour> mBehaviours = new();

        public static bool Exists(string path, VuforiaUnity.StorageType type) => File.Exists(path) && File.Exists(Path.ChangeExtension(path, ".dat"));

        // Each <ImageTarget name="…" size="w h"/> becomes an inactive GameObject with its behaviour.
        public bool Load(string path, VuforiaUnity.StorageType type)
        {
            if (!Exists(path, type)) return false;
            foreach (XElement e in XDocument.Load(path).Descendants("ImageTarget"))
            {
                string name = (string)e.Attribute("name");
                string[] size = ((string)e.Attribute("size")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                GameObject go = new GameObject(name);
                go.SetActive(false);
                ImageTargetBehaviour b = go.AddComponent<ImageTargetBehaviour>();
                b.SetNameAndSize(name, new Vector2(float.Parse(size[0], CultureInfo.InvariantCulture),
                                                   float.Parse(size[1], CultureInfo.InvariantCulture)));
                mBehaviours.Add(b);
            }
            return true;
        }

        public bool Contains(Trackable trackable) => trackable != null && mBehaviours.Exists(b => b.Trackable == trackable);
    }

    public abstract class Tracker
    {
        public bool IsActive { get; protected set; }
        public abstract bool Start();
        public abstract void Stop();
    }

    public class ObjectTracker : Tracker
    {
        // Vuforia starts the object tracker with the app.
        public ObjectTracker() { IsActive = true; }

        public DataSet CreateDataSet() => new DataSet();

        public bool ActivateDataSet(DataSet dataSet)
        {
            foreach (ImageTargetBehaviour b in dataSet.mBehaviours)
                if (b) b.gameObject.SetActive(true);
            return true;
        }

        public override bool Start() => IsActive = true;
        public override void Stop() { IsActive = false; }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() => TrackableBehaviour.Live();
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; internal set; } = new();

        internal readonly ObjectTracker mObjectTracker = new();
        readonly StateManager mStateManager = new();

        public T GetTracker<T>() where T : Tracker => mObjectTracker as T;
        public StateManager GetStateManager() => mStateManager;
    }

    // Host controls: the stand-in phone's camera.
    public static class VuforiaHost
    {
        public static readonly HashSet<CameraDevice.CameraDirection> FailingDirections = new();

        // While the tracker runs, the camera sees or loses (NOT_FOUND) every target of that name,
        // active or not; true when an enabled one took it.
        public static bool SetStatus(string targetName, TrackableBehaviour.Status status)
        {
            bool taken = false;
            if (!TrackerManager.Instance.mObjectTracker.IsActive) return false;
            foreach (TrackableBehaviour b in TrackableBehaviour.Live())
                if (b.TrackableName == targetName && b.OnTrackerUpdate(status)) taken = true;
            return taken;
        }

        // A fresh camera, tracker and target list (after Host.Reset).
        public static void Reset()
        {
            FailingDirections.Clear();
            CameraDevice.Instance = new CameraDevice();
            TrackerManager.Instance = new TrackerManager();
            TrackableBehaviour.ClearAll();
        }
    }
}

public static class InputController { public static bool GUIInput; }

public class VideoPlayerHelper
{
    public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR, PLAYING_FULLSCREEN }

    internal readonly VideoPlaybackBehaviour mOwner;
    MediaState mState = MediaState.NOT_READY;

    internal VideoPlayerHelper(VideoPlaybackBehaviour owner) { mOwner = owner; }

    public MediaState GetStatus() => mState;

    // Until ready: READY when the file at the owner's m_path (a path or a file:// URL) is there, else ERROR.
    internal void Load()
    {
        if (mState != MediaState.NOT_READY && mState != MediaState.ERROR) return;
        string path = mOwner.m_path ?? "";
        if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
        mState = File.Exists(path) ? MediaState.READY : MediaState.ERROR;
    }

    public bool Play(bool fullScreen, float seekPosition)
    {
        Load();
        if (mState == MediaState.ERROR) return false;
        mState = fullScreen ? MediaState.PLAYING_FULLSCREEN : MediaState.PLAYING;
        return true;
    }

    public bool Pause()
    {
        if (mState != MediaState.PLAYING) return false;
        mState = MediaState.PAUSED;
        return true;
    }

    internal void ReachEnd()
    {
        if (mState == MediaState.PLAYING || mState == MediaState.PLAYING_FULLSCREEN) mState = MediaState.REACHED_END;
    }
}

public class VideoPlaybackBehaviour : MonoBehaviour
{
    public string m_path = "";
    VideoPlayerHelper mVideoPlayer;

    // One player per behaviour (a copied behaviour gets its own).
    public VideoPlayerHelper VideoPlayer
    {
        get
        {
            if (mVideoPlayer == null || mVideoPlayer.mOwner != this) mVideoPlayer = new VideoPlayerHelper(this);
            return mVideoPlayer;
        }
    }

    public VideoPlayerHelper.MediaState CurrentState => VideoPlayer.GetStatus();

    void OnEnable() => VideoPlayer.Load();
}
