/*
 * Fades a CanvasGroup's alpha over fadeInTime seconds, optionally moving the RectTransform each
 * frame through UITools.UIMoveTo. OnFade starts the fade coroutine and shows selected.
 * OnRealseFade stops the latest fade, snaps the position, hides selected and disables the
 * component. OnDisable then stops any coroutines still running.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CanvasGroup))]
public class UIFade : MonoBehaviour
{
    [System.Serializable]
    public enum DirectionType
    {
        Left,
        Right,
        Top,
        Bottom
    }

    [SerializeField]
    private CanvasGroup cg;
    [SerializeField]
    private bool isMovement;
    [SerializeField]
    private float fadeInTime;
    [SerializeField]
    private float fadeSpeed;

    public GameObject selected;
    public bool isStop;

    public UIFade uifade;
    UIMoveData umd;
    Coroutine fadeRoutine;

    public DirectionType directionType;

    // Use this for initialization
    void Start()
    {
        // Replaces any serialized reference with the CanvasGroup that RequireComponent guarantees.
        cg = GetComponent<CanvasGroup>();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void OnFade(bool bIn, Vector3 v3)
    {
        // A new call while a fade runs starts another coroutine. Only the newest is kept in
        // fadeRoutine.
        fadeRoutine = StartCoroutine(FadeOperat(bIn, v3));
        if(selected)
        {
            selected.SetActive(true);
        }
    }

    public void OnRealseFade(Vector3 v3)
    {
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            fadeRoutine = null;
        }
        transform.localPosition = v3;
        if (selected)
        {
            selected.SetActive(false);
        }
        // Disabling runs OnDisable, which stops every coroutine on this component.
        enabled = false;
    }

    IEnumerator FadeOperat(bool bIn, Vector3 v3)
    {
        // isStop only delays the start by one frame; the fade still runs.
        if (isStop)
        {
            yield return null;
        }
        float tmpTime = fadeInTime;
        // Runs once per frame until fadeInTime has elapsed. The alpha changes by about fadeSpeed ×
        // fadeInTime in total, so fadeSpeed 2 over 0.5 seconds covers the full range.
        while (tmpTime > 0)
        {
            if (isMovement)
            {
                // The move data is built once on first use and reused. Only its direction is
                // refreshed each frame.
                if (umd == null)
                {
                    umd = new UIMoveData();
                    umd.trans = GetComponent<RectTransform>();
                    umd.moveSpeed = 5;
                }
                umd.direct = v3;
                UITools.UIMoveTo(ref umd);
            }
            // bIn true lowers the alpha, and false raises it.
            if (bIn)
            {
                cg.alpha -= fadeSpeed * Time.deltaTime;
            }
            else
            {
                cg.alpha += fadeSpeed * Time.deltaTime;
            }
            tmpTime -= Time.deltaTime;
            yield return null;
        }
    }
}
