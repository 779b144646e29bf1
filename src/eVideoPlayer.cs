using UnityEngine;
using Vuforia;

/// <summary>
/// Sits on the video prefab beside VideoPlaybackBehaviour and starts its video when the target's
/// content plays.
/// </summary>
public class eVideoPlayer : MonoBehaviour
{
    /// <summary>
    /// Plays in place on the target (not full screen) from the start.
    /// </summary>
    public void Play()
    {
        GetComponent<VideoPlaybackBehaviour>().VideoPlayer.Play(false, 0);
    }
}
