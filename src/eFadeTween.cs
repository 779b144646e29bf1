/*
 * Fades every renderer under this object in or out by animating the alpha of one shared colour.
 * Start makes the renderers transparent. FadeIn or FadeOut sets the starting alpha and a timer,
 * and Update moves the alpha towards its target each frame until the timer reaches zero.
 */
using Vuforia;
using UnityEngine;


public class eFadeTween : MonoBehaviour
{
    public eFadeTween()
    {
        this.inTime = 1f;
        this.outTime = 1f;
    }

    public void FadeIn()
    {
        // FadeIn and FadeOut share fadeTime, so starting one stops the other.
        this.color.a = 0f;
        foreach (Renderer rend in this.renders)
        {
            rend.material.color = this.color;
        }
        this.fadeTime = this.inTime;
        this.inFade = true;
        this.outFade = false;
    }

    public void FadeOut()
    {
        this.color.a = 1f;
        foreach (Renderer rend in this.renders)
        {
            rend.material.color = this.color;
        }
        this.fadeTime = this.outTime;
        this.outFade = true;
        this.inFade = false;
    }

    /// <summary>
    /// Takes its colour from the first child renderer, so at least one renderer is needed, and
    /// starts fully transparent.
    /// </summary>
    private void Start()
    {
        this.renders = base.gameObject.GetComponentsInChildren<Renderer>();
        this.color = this.renders[0].material.color;
        this.color.a = 0f;
        foreach (Renderer rend in this.renders)
        {
            rend.material.color = this.color;
        }
    }

    private void Update()
    {
        if (this.inFade)
        {
            this.fadeTime -= Time.deltaTime;
            if (this.fadeTime < 0f)
            {
                this.fadeTime = 0f;
                this.inFade = false;
            }
            // With inTime 1, after 0.25 s fadeTime is 0.75 and alpha is 0.25. The clamp to 0 makes
            // the fade end at exactly 1.
            this.color.a = 1f - this.fadeTime / this.inTime;
            foreach (Renderer rend in this.renders)
            {
                rend.material.color = this.color;
            }
        }
        if (this.outFade)
        {
            this.fadeTime -= Time.deltaTime;
            if (this.fadeTime < 0f)
            {
                this.fadeTime = 0f;
                this.outFade = false;
            }
            // Alpha falls linearly from 1 to 0 over outTime.
            this.color.a = this.fadeTime / this.outTime;
            foreach (Renderer rend in this.renders)
            {
                rend.material.color = this.color;
            }
        }
    }

    public float inTime;

    public float outTime;

    private float fadeTime;

    private bool inFade;

    private bool outFade;

    private Renderer[] renders;

    private Color color;
}
