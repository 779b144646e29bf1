/*
 * Animates an object's scale when it is shown or hidden. InitButtonAnimation stores the two sizes
 * and the speed and hides renderers and colliders. Play(true) snaps the scale to _bSize and grows
 * it toward _tSize, while Play(false) snaps to _tSize and shrinks toward _bSize. Update steps the
 * scale each frame until it is within 0.01 of the target, then snaps to it, and at the end of a
 * hide it turns renderers and colliders off.
 */
using UnityEngine;

public class eButtonAnimation : MonoBehaviour
{
    private Vector3 _bSize;
    private Vector3 _tSize;
    private float _speed;
    private bool mIsPlay;
    private bool mIsShow;


    public void InitButtonAnimation(Vector3 b, Vector3 t, float s) 
    {
        EnabledObject(gameObject, false);
        _bSize = b;
        _tSize = t;
        _speed = s;
        mIsPlay = false;
        mIsShow = false;
    }

    /*
     * Play(true) => show
     * Play(false) => hide 
     */
    public void Play(bool f) 
    {
        // A call that asks for the current state is ignored, so showing an object that is already
        // shown does not restart the animation.
        if (mIsShow != f)
        {
            if (f)
            {
                transform.localScale = _bSize;
                EnabledObject(gameObject, true);
            }
            else
            {
                transform.localScale = _tSize;
                EnabledObject(gameObject, true);
            }
            mIsShow = f;
            mIsPlay = true;
        }       
    }

    private void EnabledObject(GameObject r, bool e)
    {
        Renderer[] rs = r.GetComponentsInChildren<Renderer>(true);
        Collider[] cs = r.GetComponentsInChildren<Collider>(true);
        foreach (Renderer item in rs)
        {
            item.enabled = e;
        }

        foreach (Collider item in cs)
        {
            item.enabled = e;
        }
    }

    void Update()
    {
        if (mIsPlay)
        {
            if (mIsShow)
            {
                // Slerp with a fraction of speed×deltaTime closes part of the remaining gap each
                // frame; for example, speed 10 at 60 fps moves it about 17% closer per frame.
                transform.localScale = Vector3.Slerp(transform.localScale, _tSize, _speed * Time.deltaTime);
                if (Vector3.Distance(transform.localScale, _tSize) < 0.01f)
                {
                    mIsPlay = false;
                    transform.localScale = _tSize;
                }
            }
            else
            {
                transform.localScale = Vector3.Slerp(transform.localScale, _bSize, _speed * Time.deltaTime);
                if (Vector3.Distance(transform.localScale, _bSize) < 0.01f)
                {
                    mIsPlay = false;
                    EnabledObject(gameObject, false);
                    transform.localScale = _bSize;
                }
            }
        }
    }
}
