/*
 * Turns the first touch into single or double taps and acts on the video player whose collider
 * lies under the point where the touch began. Update keeps the touch state in fields. A touch
 * counts as a tap if it never moved more than 40 pixels from its start and it ended within one
 * second. After a first tap, the code waits 0.5 seconds: if a second tap arrives in that time,
 * HandleDoubleTap runs instead of HandleTap. HandleDoubleTap stores the player it picked, and
 * CloseFull later uses that stored player, so a double tap on a video must come first. In play
 * mode, releasing the mouse over a video only logs a warning.
 */
using UnityEngine;
using Vuforia;

public class VideoPlaybackController : MonoBehaviour
{
    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// Taps are resolved at this start position, not at the point where the finger lifted.
    /// </summary>
    private Vector2 mTouchStartPos;
    private bool mTouchMoved = false;

    /// <summary>
    /// Reset on Began and increased by deltaTime on every later frame of the touch, including the
    /// Ended frame.
    /// </summary>
    private float mTimeElapsed = 0.0f;
    private bool mTapped = false;
    /// <summary>
    /// Seconds since the first tap was recorded; this timer decides whether a tap is single or
    /// double.
    /// </summary>
    private float mTimeElapsedSinceTap = 0.0f;
    /// <summary>
    /// Set by HandleDoubleTap and read and cleared once by CheckWentToFullScreen.
    /// </summary>
    private bool mWentToFullScreen = false;

    #endregion // PRIVATE_MEMBER_VARIABLES

    #region PUBLIC_METHODS

    void Update()
    {
        // determine taps
        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];

            // track elapsed time
            if (touch.phase == TouchPhase.Began)
            {
                mTouchStartPos = touch.position;
                mTouchMoved = false;
                mTimeElapsed = 0.0f;
            }
            else
                mTimeElapsed = mTimeElapsed + Time.deltaTime;

            // track movement during the touch 
            if (touch.phase == TouchPhase.Moved)
            {
                // Once set, the moved flag stays on until the next Began, so drifting back to the
                // start still cancels the tap.
                if (Vector2.Distance(mTouchStartPos, touch.position) > 40)
                {
                    mTouchMoved = true;
                }
            }

            // handle up events
            if (touch.phase == TouchPhase.Ended &&
                !mTouchMoved &&
                mTimeElapsed < 1.0f)
            {
                // so this event is a tap but maybe it is a double tap
                if (mTapped)
                {
                    // we are notified of the second tap
                    HandleDoubleTap();
                    // Clearing the pending tap here keeps HandleTap from also firing for the first
                    // tap of the pair.
                    mTapped = false;
                }
                else
                {
                    // record that a tap has happened, and wait to see if another one comes along                    
                    mTapped = true;
                    mTimeElapsedSinceTap = 0.0f;
                }
            }
        }
        // This check runs every frame, even with no touch, so a pending tap is resolved after the
        // finger has lifted; at 60 fps HandleTap fires about 30 frames after the tap.
        if (mTapped)
        {
            if (mTimeElapsedSinceTap >= 0.5f)
            {
                HandleTap();
                mTapped = false;
            }
            else
                mTimeElapsedSinceTap = mTimeElapsedSinceTap + Time.deltaTime;
        }

        // determine video to play on Editor
        if (VuforiaRuntimeUtilities.IsPlayMode() && Input.GetMouseButtonUp(0))
        {
            // PickVideo searches VideoPlaybackBehaviour objects, while taps search MediaPlayerCtrl
            // objects.
            if (PickVideo(Input.mousePosition) != null)
            {
                Debug.LogWarning("Playing videos is currently not supported in Play Mode.");
            }
        }

    }

    public UnityEngine.UI.RawImage rawimage;
    public GameObject mpc_full;
    /// <summary>
    /// A paused or stopped video resumes and the pause UI is hidden; an ended video plays again; a
    /// playing video pauses and the pause UI is shown; any other state only sets the full-screen
    /// flag.
    /// </summary>
    private void HandleTap()
    {
        MediaPlayerCtrl currentVideo = PickMediaVideo(mTouchStartPos);

        if (currentVideo != null)
        {

            if (currentVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED
                || currentVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED)
            {
                currentVideo.Pause();
                // Seeks to the position the player reports before calling Play, so playback
                // continues from there instead of restarting.
                currentVideo.SeekTo(currentVideo.GetCurrentSeekPercent());
                currentVideo.Play();
                currentVideo.ShowUI(currentVideo.pasue, false);
            }
            else if (currentVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
            {
                currentVideo.Play();
            }
            else if (currentVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
            {
                currentVideo.Pause();
                currentVideo.ShowUI(currentVideo.pasue, true);
            }
            else
            {
                currentVideo.m_bFullScreen = true;
            }
        }
    }
    /// <summary>
    /// Holds the player picked by the last successful double tap; CloseFull depends on it.
    /// </summary>
    MediaPlayerCtrl mpc;
    /// <summary>
    /// Stop followed by Play restarts the video from the beginning, then shows the full-screen
    /// object and routes the video texture into the raw image.
    /// </summary>
    private void HandleDoubleTap()
    {
        mpc = PickMediaVideo(mTouchStartPos);
        if (mpc)
        {
            mpc.Stop();
            mpc.Play();

            mpc_full.SetActive(true);
            mpc.m_bFullScreen = true;
            mWentToFullScreen = true;

            rawimage.texture = mpc.GetVideoTexture();
        }
    }
    /// <summary>
    /// Reverses the flag and object set by HandleDoubleTap, then calls OpenUI on the bm field of
    /// the first VideoRoot found.
    /// </summary>
    public void CloseFull()
    {
        mpc.m_bFullScreen = false;
        mpc_full.SetActive(false);
        FindObjectOfType<VideoRoot>().bm.OpenUI();
    }
    /// <summary>
    /// Casts a ray from the main camera through the screen point and returns the first video, in
    /// FindObjectsOfType order, whose collider the ray hits within 10000 units; returns null if
    /// none is hit.
    /// </summary>
    VideoPlaybackBehaviour PickVideo(Vector3 screenPoint)
    {
        VideoPlaybackBehaviour[] videos = FindObjectsOfType<VideoPlaybackBehaviour>();

        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        RaycastHit hit = new RaycastHit();

        // check if mouse pointer is over one of the video targets
        foreach (VideoPlaybackBehaviour video in videos)
        {
            Collider col = video.GetComponent<Collider>();
            if (col.Raycast(ray, out hit, 10000.0f))
            {
                return video;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as PickVideo but over MediaPlayerCtrl objects; the Vector2 touch position
    /// arrives here with z set to 0.
    /// </summary>
    MediaPlayerCtrl PickMediaVideo(Vector3 screenPoint)
    {
        MediaPlayerCtrl[] videos = FindObjectsOfType<MediaPlayerCtrl>();

        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        RaycastHit hit = new RaycastHit();

        // check if mouse pointer is over one of the video targets
        foreach (MediaPlayerCtrl video in videos)
        {
            Collider col = video.GetComponent<Collider>();
            if (col.Raycast(ray, out hit, 10000.0f))
            {
                return video;
            }
        }

        return null;
    }


    /// <summary>
    /// Pauses every VideoPlaybackBehaviour other than the given one that is currently in the
    /// PLAYING state.
    /// </summary>
    void PauseOtherVideos(VideoPlaybackBehaviour currentVideo)
    {
        VideoPlaybackBehaviour[] videos = FindObjectsOfType<VideoPlaybackBehaviour>();

        foreach (VideoPlaybackBehaviour video in videos)
        {
            if (video != currentVideo)
            {
                // video is a different object to the current one
                // so check if it is playing and pause it if so
                if (video.CurrentState == VideoPlayerHelper.MediaState.PLAYING)
                {
                    video.VideoPlayer.Pause();
                }
            }
        }
    }

    /// <summary>
    /// Returns true once after a double tap switched to full screen, then false until the next one.
    /// </summary>
    public bool CheckWentToFullScreen()
    {
        if (mWentToFullScreen)
        {
            mWentToFullScreen = false;
            return true;
        }
        return false;
    }
    #endregion // PUBLIC_METHODS
}
