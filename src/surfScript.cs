/*
 * Plays the assigned clip once on the assigned audio source when called.
 */
using UnityEngine;

public class surfScript : MonoBehaviour {
    public AudioClip ac;
    public AudioSource audioSource;
    public void PlayAudioSource()
    {
        audioSource.PlayOneShot(ac);
    }
}
