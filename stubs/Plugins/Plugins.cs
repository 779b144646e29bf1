// Stand-in for the phone plug-ins the scripts use: MediaPlayerCtrl (EasyMovieTexture video), SavedIOSPhotosAlbum (iOS photos), UnityStandardAssets.ImageEffects.Blur and Umeng analytics, for running the scripts outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// A video player's state machine; no decoding, so its texture is a blank frame.
public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

    public string m_strFileName = "";   // a path or file:// URL
    public bool m_bAutoPlay = true;
    public bool m_bFullScreen;
    public GameObject pasue;            // the pause overlay

    MEDIAPLAYER_STATE m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
    Texture2D m_VideoTexture;
    public int SeekPosition { get; private set; }   // milliseconds

    void Start()
    {
        string path = m_strFileName ?? "";
        if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
        if (!File.Exists(path)) { m_CurrentState = MEDIAPLAYER_STATE.ERROR; return; }
        m_CurrentState = MEDIAPLAYER_STATE.READY;
        m_VideoTexture = new Texture2D(1, 1);
        if (m_bAutoPlay) Play();
    }

    public MEDIAPLAYER_STATE GetCurrentState() => m_CurrentState;

    // Percent buffered: a local file is all there once loaded.
    public int GetCurrentSeekPercent() => m_VideoTexture != null ? 100 : 0;

    public void Play()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.NOT_READY || m_CurrentState == MEDIAPLAYER_STATE.ERROR) return;
        if (m_CurrentState == MEDIAPLAYER_STATE.END) SeekPosition = 0;
        m_CurrentState = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.PLAYING) m_CurrentState = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        if (m_CurrentState != MEDIAPLAYER_STATE.PLAYING && m_CurrentState != MEDIAPLAYER_STATE.PAUSED
            && m_CurrentState != MEDIAPLAYER_STATE.END) return;
        m_CurrentState = MEDIAPLAYER_STATE.STOPPED;
        SeekPosition = 0;
    }

    public void SeekTo(int iSeek)
    {
        if (m_VideoTexture != null) SeekPosition = iSeek;
    }

    public void ShowUI(GameObject ui, bool show) => ui.SetActive(show);

    public Texture2D GetVideoTexture() => m_VideoTexture;

    internal void ReachEnd()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.PLAYING) m_CurrentState = MEDIAPLAYER_STATE.END;
    }
}

// Host controls: a playing video reaching its end.
public static class PluginHost
{
    public static void ReachEnd(MediaPlayerCtrl player) => player.ReachEnd();
    public static void ReachEnd(VideoPlaybackBehaviour video) => video.VideoPlayer.ReachEnd();
}

public class SavedIOSPhotosAlbum : MonoBehaviour { }

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// The body is empty here, so nothing is blurred. The Standard Assets Blur is an image effect
    /// that blurs the camera's rendered image.
    /// </summary>
    public class Blur : MonoBehaviour { }
}

namespace Umeng
{
    public class Analytics
    {
        public static string AppKey { get; private set; }
        public static string ChannelId { get; private set; }

        /// <summary>
        /// This stub only records the key and channel and logs them. The Umeng SDK starts an
        /// analytics session that reports to its servers.
        /// </summary>
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            AppKey = appKey;
            ChannelId = channelId;
            Debug.Log("Umeng: session started, app key " + appKey + ", channel " + channelId);
        }
    }

    public class GA : Analytics
    {
        public static readonly List<string> StartedLevels = new();

        public static void StartLevel(string level)
        {
            StartedLevels.Add(level);
            Debug.Log("Umeng: level started " + level);
        }
    }
}
