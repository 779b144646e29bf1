/*
 * Full-screen box drawn with a background texture from Resources; while it draws, any left mouse
 * press or release is flagged to InputController as GUI input.
 */
using UnityEngine;

public class SampleAppUIBox : ISampleAppUIElement
{
    private Rect mRect;
    private GUIStyle mStyle;

    public SampleAppUIBox()
	{
        mRect = new Rect(0, 0, Screen.width, Screen.height);
        mStyle = new GUIStyle();
        mStyle.normal.background = Resources.Load("UIStyles/main_background") as Texture2D;
    }
    
    public override void Draw()
    {
        GUI.Box(mRect, string.Empty, mStyle);

        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
        {
            InputController.GUIInput = true;
        }
    }
}
