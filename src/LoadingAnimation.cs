/*
 * Plays a looping sprite-sheet animation on the child named "Loading" by setting its material's
 * texture scale and offset every frame. Update keeps calling Play2DAnimation while it returns
 * true. Update passes a totalTime of 0, so the animation never stops.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour 
{
    private int ColSize = 4;
    private int RowSize = 2;
    private int ColFrameStart = 0;
    private int RowFrameStart = 0;
    private int TotalFrames = 8;
    private int FramesPerSecond = 12;
    private float AnimationPlayTime = 0;
    private bool isPlay = false;
    private bool mIsPlay = true;
    private GameObject animationPlane;

    private bool Play2DAnimation(int colSize, int rowSize, int colFrameStart, int rowFrameStart, int totalFrames, int framesPerSecond, int totalTime)
    {
        AnimationPlayTime += Time.deltaTime;
        // A totalTime of 0 means play forever. Any other value stops play once the elapsed time
        // passes it and resets the timer.
        if (totalTime != 0 && AnimationPlayTime > totalTime)
        {
            isPlay = false;
            AnimationPlayTime = 0;
            return isPlay;
        }
        else
        {
            // The frame comes from Time.time, which counts from game start, not from when play
            // began. At 12 fps with 8 frames, Time.time 1.0 gives frame 12 % 8 = 4.
            int col = (int)((Time.time * framesPerSecond) % totalFrames);
            Vector2 size = new Vector2(1 / (float)colSize, 1 / (float)rowSize);
            float u = col % colSize;
            float v = col / colSize;
            // UV origin is bottom-left, so rows count down from the top. Frame 4 on a 4×2 sheet
            // gives u 0 and v 1, so the offset is (0, 1 - 0.5 - 0.5) = (0, 0), the lower row.
            Vector2 offset = new Vector2((u + colFrameStart) * size.x, 1.0f - size.y - (v + rowFrameStart) * size.y);
            animationPlane.GetComponent<Renderer>().material.mainTextureScale = size;
            animationPlane.GetComponent<Renderer>().material.mainTextureOffset = offset;
        }
        
        

        return true;
    }

    void Start()
    {
        animationPlane = transform.Find("Loading").gameObject;
    }
    void Update()
    {
        if (mIsPlay)
        {
            mIsPlay = Play2DAnimation(ColSize, RowSize, ColFrameStart, RowFrameStart, TotalFrames, FramesPerSecond, 0);
        }
    }
}
