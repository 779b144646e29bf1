/*
 * Opens or closes a panel. OnViewerTrigger activates the object, records Open or Close and starts
 * BeginScaling. For fadeTime seconds, BeginScaling either fades alpha or eases the scale toward
 * full or toward flat on Y, then calls addItemFunction and deactivates the object on close. Start
 * fills rectT and cg from components on the same object, so both must be present.
 */
using UnityEngine;
using System.Collections;

public class IxvalinUIViewerOperat : MonoBehaviour 
{
    public ViewerSettings viewSettings;
    public AddItem addItemFunction;
    // Use this for initialization
    void Start ()
    {
        viewSettings.rectT = GetComponent<RectTransform>();
        viewSettings.cg = GetComponent<CanvasGroup>();
	}

    public void OnViewerTrigger(bool isOff)
    {
        // The object is activated first because a coroutine cannot start on an inactive
        // GameObject.
        gameObject.SetActive(true);
        if (isOff)
        {
            viewSettings.operatorAction = ViewerSettings.OperatAction.Close;
        }
        else
        {
            viewSettings.operatorAction = ViewerSettings.OperatAction.Open;
        }
        switch (viewSettings.popAnimation)
        {
            case ViewerSettings.PopAnimation.Default:
            case ViewerSettings.PopAnimation.Line:
            case ViewerSettings.PopAnimation.Pop:
                StartCoroutine(BeginScaling(isOff));
                break;
        }
    }

    IEnumerator BeginScaling(bool isOff)
    {
        float tValue = viewSettings.fadeTime;
        // Default fades: alpha changes by fadeSpeed each frame, not each second, so the final
        // alpha depends on the frame rate. CanvasGroup clamps it to 0..1. Line and Pop scale.
        while (tValue > 0)
        {
            // Yields first, so the first change happens on the frame after the trigger.
            yield return null;
            if (viewSettings.popAnimation == ViewerSettings.PopAnimation.Default)
            {
                Alpha();
            }
            else
            {
                Scaling();
            }
            tValue -= Time.deltaTime;
        }
        yield return null;
        Debug.Log("Test");
        if(addItemFunction != null)
        {
            // Invoked with no arguments once the animation ends, before any deactivation.
            addItemFunction();
        }
        if (isOff)
        {
            gameObject.SetActive(false);
        } 
        // Also stops any other coroutine on this component, such as a BeginScaling started by a
        // later trigger.
        StopAllCoroutines();
    }

    void Scaling()
    {
        Vector3 scaleTemp = viewSettings.rectT.localScale;
        Vector3 scaleSave = Vector3.zero;
        Vector3 changeValue = Vector3.zero;
        switch (viewSettings.operatorAction)
        {
            case ViewerSettings.OperatAction.Close:
                Debug.Log("Close");
                // Closing flattens the panel on Y and keeps X and Z at 1.
                scaleSave = new Vector3(1, 0, 1);
                break;
            case ViewerSettings.OperatAction.Open:
                scaleSave = new Vector3(1, 1, 1);
                break;
        }
        // Each frame covers a deltaTime × scallingSpeed share of the remaining gap. With speed 10
        // at 60 fps that is about 17%, so the scale may not reach its target by the end of
        // fadeTime.
        changeValue = Vector3.Lerp(scaleTemp, scaleSave, Time.deltaTime * viewSettings.scallingSpeed);
        viewSettings.rectT.localScale = changeValue;
    }

    void Alpha()
    {
        float alphaFade = 0f;
        switch (viewSettings.operatorAction)
        {
            case ViewerSettings.OperatAction.Close:
                alphaFade = -1;
                break;
            case ViewerSettings.OperatAction.Open:
                alphaFade = 1;
                break;
        }
        viewSettings.cg.alpha += viewSettings.fadeSpeed * alphaFade;
    }
}

/// <summary>
/// Serializable so the inspector can edit the settings. rectT and cg are filled in by
/// IxvalinUIViewerOperat.Start.
/// </summary>
[System.Serializable]
public class ViewerSettings
{
    public CanvasGroup cg;
    public float fadeSpeed;
    public float fadeTime;
    public float scallingSpeed;
    public RectTransform rectT;
    public OperatAction operatorAction;
    public PopAnimation popAnimation;

    [System.Serializable]
    public enum OperatAction
    {
        Close,
        Open
    };

    [System.Serializable]
    public enum PopAnimation
    {
        Default,
        Line,
        Pop
    };
}
