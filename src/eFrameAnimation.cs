/*
 * Steps a renderer's main texture, or its _Mask texture, through the frames in _tex at fps frames
 * per second. Start sorts the frames and may autoplay. Play and Playback start from either end,
 * and Update moves the index by one each interval, wrapping when loop is on and otherwise stopping
 * at the last frame in that direction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class eFrameAnimation : MonoBehaviour
{
    public eFrameAnimation()
    {
        this.isMask = false;
        this.fps = 10f;
    }

    /// <summary>
    /// Fraction of the way through the frames: frame 5 of 10 gives 0.5.
    /// </summary>
    public float GetCurrentPos()
    {
        return this.currentIndex * 1f / this.maxIndex;
    }

    public void Play()
    {
        this.currentIndex = 0;
        this.isForward = true;
        this.isPlay = true;
    }

    public void Playback()
    {
        this.currentIndex = this.maxIndex - 1;
        this.isForward = false;
        this.isPlay = true;
    }

    public void Pause()
    {
        this.isPlay = false;
    }

    private void Start()
    {
        if (this._tex != null)
        {
            // Frames are sorted by name in descending order, so frames named a, b and c play as c,
            // b, a under Play.
            this._tex = (from i in this._tex
                         orderby i.name descending
                         select i).ToList<Texture>();
            this.maxIndex = this._tex.Count;
            // fps 10 gives a step every 0.1 s.
            this.changeTime = 1f / this.fps;
            if (this.autoPlay)
            {
                this.Play();
            }
        }
    }

    private void Update()
    {
        if (this.isPlay)
        {
            this.time += Time.deltaTime;
            if (this.time >= this.changeTime)
            {
                // The timer resets to zero rather than keeping the overshoot, so each step lasts
                // at least changeTime.
                this.time = 0f;
                if (this.isForward)
                {
                    this.currentIndex++;
                    if (this.loop)
                    {
                        if (this.currentIndex >= this.maxIndex)
                        {
                            this.currentIndex = 0;
                        }
                    }
                    else if (this.currentIndex >= this.maxIndex)
                    {
                        this.currentIndex = this.maxIndex - 1;
                        this.isPlay = false;
                    }
                }
                else
                {
                    this.currentIndex--;
                    if (this.loop)
                    {
                        if (this.currentIndex < 0)
                        {
                            this.currentIndex = this.maxIndex - 1;
                        }
                    }
                    else if (this.currentIndex < 0)
                    {
                        this.currentIndex = 0;
                        this.isPlay = false;
                    }
                }
                // The texture changes only when a step happens, not when Play or Playback is
                // called.
                if (!this.isMask)
                {
                    base.GetComponent<Renderer>().material.mainTexture = this._tex[this.currentIndex];
                }
                else
                {
                    base.GetComponent<Renderer>().material.SetTexture("_Mask", this._tex[this.currentIndex]);
                }
            }
        }
    }

    public bool isMask;

    public bool autoPlay;

    public bool loop;

    public List<Texture> _tex;

    public float fps;

    private float time;

    private float changeTime;

    private int currentIndex;

    private int maxIndex;

    private bool isPlay;

    private bool isForward;
}
