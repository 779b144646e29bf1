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
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

        internal static CameraDevice sInstance = new CameraDevice();
        public static CameraDevice Instance { get { return sInstance; } }

        // The app starts with the back camera initialised and running.
        CameraDirection mDirection = CameraDirection.CAMERA_BACK;
        bool mInitialized = true;
        public bool IsStarted { get; private set; } = true;
        public FocusMode CurrentFocusMode { get; private set; } = FocusMode.FOCUS_MODE_NORMAL;

        public CameraDirection GetCameraDirection() { return mDirection; }

        // Fails for a direction the host made fail; the direction is kept from the last success.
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
            mInitialized = false;
            IsStarted = false;
            return was;
        }

        public bool Start() { IsStarted = mInitialized; return IsStarted; }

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
        public static bool IsPlayMode() { return Application.platform == RuntimePlatform.WindowsEditor; }
    }

    public class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public interface Trackable { string Name { get; } }
    public interface ImageTarget : Trackable { }

    class ImageTargetData : ImageTarget
    {
        public string Name { get; }
        public ImageTargetData(string name) { Name = name; }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        // Every trackable behaviour made, in order, so inactive ones are found too.
        static readonly List<TrackableBehaviour> sAll = new List<TrackableBehaviour>();

        protected Trackable mTrackable;
        protected string mTrackableName = "";
        Status mStatus = Status.UNKNOWN;
        readonly List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

        public TrackableBehaviour() { sAll.Add(this); }

        public Trackable Trackable { get { return mTrackable; } }
        public string TrackableName { get { return mTrackableName; } }
        public Status CurrentStatus { get { return mStatus; } }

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

        public ImageTarget ImageTarget { get { return mTrackable as ImageTarget; } }
        public Vector2 GetSize() { return mSize; }

        // For data-set loading and for scene builders placing a target by hand.
        public void SetNameAndSize(string name, Vector2 size)
        {
            mTrackableName = name;
            mSize = size;
            mTrackable = new ImageTargetData(name);
        }
    }

    public class TurnOffBehaviour : MonoBehaviour { }

    public class DataSet
    {
        readonly List<Trackable> mTrackables = new List<Trackable>();
        internal readonly List<ImageTargetBehaviour> mBehaviours = new List<ImageTargetBehaviour>();

        static string Resolve(string path, VuforiaUnity.StorageType type)
        {
            if (type == VuforiaUnity.StorageType.STORAGE_APP) return Path.Combine(Application.persistentDataPath, path);
            if (type == VuforiaUnity.StorageType.STORAGE_APPRESOURCE) return Path.Combine(Application.dataPath, "StreamingAssets", path);
            return path;
        }

        public static bool Exists(string path, VuforiaUnity.StorageType type)
        {
            string xml = Resolve(path, type);
            return File.Exists(xml) && File.Exists(Path.ChangeExtension(xml, ".dat"));
        }

        // Each <ImageTarget name="…" size="w h"/> becomes an inactive GameObject with its behaviour.
        public bool Load(string path, VuforiaUnity.StorageType type)
        {
            if (!Exists(path, type)) return false;
            foreach (XElement e in XDocument.Load(Resolve(path, type)).Descendants("ImageTarget"))
            {
                string name = (string)e.Attribute("name");
                string[] size = ((string)e.Attribute("size")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                GameObject go = new GameObject(name);
                go.SetActive(false);
                ImageTargetBehaviour b = go.AddComponent<ImageTargetBehaviour>();
                b.SetNameAndSize(name, new Vector2(float.Parse(size[0], CultureInfo.InvariantCulture),
                                                   float.Parse(size[1], CultureInfo.InvariantCulture)));
                mBehaviours.Add(b);
                mTrackables.Add(b.Trackable);
            }
            return true;
        }

        public bool Contains(Trackable trackable) { return trackable != null && mTrackables.Contains(trackable); }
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

        public DataSet CreateDataSet() { return new DataSet(); }

        public bool ActivateDataSet(DataSet dataSet)
        {
            foreach (ImageTargetBehaviour b in dataSet.mBehaviours)
                if (b) b.gameObject.SetActive(true);
            return true;
        }

        public override bool Start() { IsActive = true; return true; }
        public override void Stop() { IsActive = false; }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return TrackableBehaviour.Live(); }
    }

    public class TrackerManager
    {
        internal static TrackerManager sInstance = new TrackerManager();
        public static TrackerManager Instance { get { return sInstance; } }

        internal readonly ObjectTracker mObjectTracker = new ObjectTracker();
        readonly StateManager mStateManager = new StateManager();

        public T GetTracker<T>() where T : Tracker { return mObjectTracker as T; }
        public StateManager GetStateManager() { return mStateManager; }
    }

    // Host controls: the stand-in phone's camera.
    public static class VuforiaHost
    {
        // Camera directions whose Init fails.
        public static readonly HashSet<CameraDevice.CameraDirection> FailingDirections = new HashSet<CameraDevice.CameraDirection>();

        // The camera sees (DETECTED/TRACKED/EXTENDED_TRACKED) or loses (NOT_FOUND) every target of
        // that name, active or not, while the tracker runs. True when some enabled target took it.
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
            CameraDevice.sInstance = new CameraDevice();
            TrackerManager.sInstance = new TrackerManager();
            TrackableBehaviour.ClearAll();
        }
    }
}

public static class InputController
{
    public static bool GUIInput;
}

public class VideoPlayerHelper
{
    public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR, PLAYING_FULLSCREEN }

    internal readonly VideoPlaybackBehaviour mOwner;
    MediaState mState = MediaState.NOT_READY;

    internal VideoPlayerHelper(VideoPlaybackBehaviour owner) { mOwner = owner; }

    public MediaState GetStatus() { return mState; }

    // READY when the file at the owner's m_path (a path or a file:// URL) is there, else ERROR.
    internal void Load()
    {
        string path = mOwner.m_path ?? "";
        if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
        mState = File.Exists(path) ? MediaState.READY : MediaState.ERROR;
    }

    public bool Play(bool fullScreen, float seekPosition)
    {
        if (mState == MediaState.NOT_READY || mState == MediaState.ERROR) Load();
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

    public bool Stop()
    {
        if (mState == MediaState.NOT_READY || mState == MediaState.READY || mState == MediaState.ERROR) return false;
        mState = MediaState.STOPPED;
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

    public VideoPlayerHelper.MediaState CurrentState { get { return VideoPlayer.GetStatus(); } }

    void OnEnable()
    {
        VideoPlayerHelper.MediaState s = VideoPlayer.GetStatus();
        if (s == VideoPlayerHelper.MediaState.NOT_READY || s == VideoPlayerHelper.MediaState.ERROR) VideoPlayer.Load();
    }
}
