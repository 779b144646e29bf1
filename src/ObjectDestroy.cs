/*
 * Counts time from Start and stops after lastTime seconds, destroying the GameObject if _isDestroy
 * is set. With fadeOut, the last fadeTime seconds lower the alpha of every child renderer from 1
 * toward 0. RestTime zeroes the counter, so the lifetime starts over.
 */
using UnityEngine;

public class ObjectDestroy : MonoBehaviour 
{
    public bool _isDestroy = false;
    public float lastTime;
    public bool fadeOut = false;
    public float fadeTime;

    private float time;
    private float ftime;
    private bool isFade;
    private Renderer[] render;
    private Color color;
    private bool mIsPlay = false;
    public void RestTime()
    {
        time = 0;
    }

	// Use this for initialization
	void Start () 
    {
        if(fadeOut)
        {
            render = this.gameObject.GetComponentsInChildren<Renderer>();
            // Needs at least one Renderer on the object or its children. The first renderer's
            // color, with only its alpha changed, is written to all of them.
            color = render[0].material.color;
            isFade = false;
            // Fading starts at lastTime minus fadeTime.
            if(fadeTime > lastTime)
            {
                // Clamping keeps the fade start, lastTime minus fadeTime, from going below zero.
                fadeTime = lastTime;
            }
            ftime = lastTime - fadeTime;
        }
        time = 0;
        mIsPlay = true;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (mIsPlay)
        {
            
            time += Time.deltaTime;
            if (fadeOut && (time >= ftime) )
            {
                isFade = true;
            }
            if (time >= lastTime)
            {
                if (_isDestroy)
                {
                    Destroy(this.gameObject);
                }
                mIsPlay = false;
            }
            if (isFade)
            {
                // For example, with lastTime 5 and fadeTime 2, ftime is 3. At time 4 the alpha is
                // 1 - 1/2 = 0.5.
                float fadeCofe = (1 - (time - ftime) / (lastTime - ftime));
                color.a = fadeCofe;
                foreach (var item in render)
                {
                    item.material.color = color;
                }

            }
        }

    }
}
