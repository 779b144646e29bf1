using UnityEngine;

/// <summary>
/// Holds the button group that VideoPlaybackController reopens when full-screen video closes.
/// </summary>
public class VideoRoot : MonoBehaviour
{
    public eButtonManager bm;
}
