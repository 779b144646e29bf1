/*
 * Wraps the required AudioSource: Start assigns audioClip and plays it when autoPlay is set, Play
 * falls back to audioClip when the source has no clip, and Pause and Stop act only while a clip is
 * playing.
 */
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class eAudioPlayer : MonoBehaviour
{
	public AudioClip audioClip;
	public bool autoPlay;

	private AudioSource source;

	void Start()
	{
		source = GetComponent<AudioSource> ();

		if (audioClip != null) 
		{
			source.clip = audioClip;

			if (autoPlay) {
				Play ();
			}
		}
	}

	public void SetClip(AudioClip clip)
	{
		// Fetches the source here so a clip can be set before Start runs.
		source = GetComponent<AudioSource> ();
		source.clip = clip;
	}

	public void SetLoop(bool loop)
	{
		source.loop = loop;
	}

	public void Play()
	{
		if (source.clip != null) {
			source.Play ();
		} else {
			if (audioClip != null) {
				source.clip = audioClip;
				source.Play ();
			}
		}
	}

    public void Pause()
    {
        if (source.clip != null && source.isPlaying)
        {
            source.Pause();
        }
    }


	public void Stop()
	{
		if (source.clip != null && source.isPlaying) {
			source.Stop ();
		}
	}

}
