/*
 * Drives one set of on-screen buttons in one of two styles chosen by useUiMod: 3D buttons found as
 * child eButtonAnimation components, or IMGUI buttons described in uiSkin. Start prepares the
 * chosen style, giving 3D buttons their starting scale or giving each 2D button a screen
 * rectangle. OpenUI and CloseUI then reveal or hide the buttons. 3D buttons are played one after
 * another by a coroutine. 2D buttons are drawn on each OnGUI pass and, when clicked, send their
 * configured messages to other components through SendMessage. OnMenu and showUI can suppress the
 * 2D buttons without closing them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static UIDATA;
using static ACTIONDATA;

public class eButtonManager : MonoBehaviour
{
    /// <summary>
    /// Defaults: showUI is on, and every 3D button grows towards full scale (1,1,1).
    /// </summary>
    public eButtonManager()
    {
        showUI = true;
        uiEndSize = new Vector3(1f, 1f, 1f);
    }

    private void Start()
    {
        // Cleared so that 2D buttons can be drawn until OnMenu(true) is called.
        isOnMenu = false;
        if (useUiMod == UIStyle.Use3DUI)
        {
            eButtonAnimation[] butobj = base.GetComponentsInChildren<eButtonAnimation>();
            ui3DButtonObject = new List<eButtonAnimation>();

            foreach (eButtonAnimation eba in butobj)
            {
                ui3DButtonObject.Add(eba);
            }
            // The play mode zeroes the axes each button grows along. For Player.X a button starts
            // at (0,1,1) and, through InitButtonAnimation, scales to (1,1,1). A value not listed
            // leaves uiBeginSize at its field default of (0,0,0).
            switch(uiPlayMod)
            {
                case UIDATA.Player.NO:
                    uiBeginSize = new Vector3(1f, 1f, 1f);
                    break;
                case UIDATA.Player.X:
                    uiBeginSize = new Vector3(0f, 1f, 1f);
                    break;
                case UIDATA.Player.Y:
                    uiBeginSize = new Vector3(1f, 0f, 1f);
                    break;
                case UIDATA.Player.Z:
                    uiBeginSize = new Vector3(1f, 1f, 0f);
                    break;
                case UIDATA.Player.XY:
                    uiBeginSize = new Vector3(0f, 0f, 1f);
                    break;
                case UIDATA.Player.XZ:
                    uiBeginSize = new Vector3(0f, 1f, 0f);
                    break;
                case UIDATA.Player.YZ:
                    uiBeginSize = new Vector3(1f, 0f, 0f);
                    break;
                case UIDATA.Player.XYZ:
                    uiBeginSize = new Vector3(0f, 0f, 0f);
                    break;
                default:
                    break;
            }
            if (ui3DButtonObject != null && ui3DButtonObject.Count > 0)
            {
                for(int i=0;i<ui3DButtonObject.Count;i++)
                {
                    // Each button is set to the begin scale here so it starts collapsed before
                    // OpenUI plays it.
                    ui3DButtonObject[i].gameObject.transform.localScale = this.uiBeginSize;
                    ui3DButtonObject[i].InitButtonAnimation(this.uiBeginSize, this.uiEndSize, this.uiPlaySpeed);
                }
            }
        }
        else if(useUiMod ==UIStyle.UseSystem2DUI)
        {
            // 2D buttons stay hidden until OpenUI sets this flag.
            uiIsShow = false;
            if (uiSkin.button.Count > 0)
            {
                for (int i = 0; i < uiSkin.button.Count; i++)
                {
                    float x, y, w, h;
                    float pw, ph;

                    w = 0;
                    h = 0;
                    // Default takes the width as pixels, while the two screen styles treat it as a
                    // fraction of the screen width or height.
                    if(uiSkin.button[i].widthStyle == ButtonStyle.Default)
                    {
                        w = uiSkin.button[i].width;
                    }
                    else if(uiSkin.button[i].widthStyle == ButtonStyle.UseScreenWidth)
                    {
                        w = uiSkin.button[i].width * Screen.width;
                    }
                    else if(uiSkin.button[i].widthStyle == ButtonStyle.UseScreenHeight)
                    {
                        w = uiSkin.button[i].width * Screen.height;
                    }

                    if (uiSkin.button[i].heightStyle == ButtonStyle.Default)
                    {
                        h = uiSkin.button[i].height;
                    }
                    else if (uiSkin.button[i].heightStyle == ButtonStyle.UseScreenWidth)
                    {
                        h = uiSkin.button[i].height * Screen.width;
                    }
                    else if (uiSkin.button[i].heightStyle == ButtonStyle.UseScreenHeight)
                    {
                        h = uiSkin.button[i].height * Screen.height;
                    }

                    // posX and posY are fractions of the screen that give the button's centre, and
                    // the rect's corner is the centre less half the size. On a 1920 by 1080
                    // screen, width 0.1 with UseScreenWidth gives w = 192, and posX 0.5 gives pw =
                    // 960, so x = 864.
                    pw = uiSkin.button[i].posX * Screen.width;
                    ph = uiSkin.button[i].posY * Screen.height;
                    x = pw - w * 0.5f;
                    y = ph - h * 0.5f;
                    // Rects are computed only here, so they keep the screen size seen at Start.
                    uiSkin.button[i].rect = new Rect(x, y, w, h);
                }
            }
        }
    }

    void OnGUI()
    {
        // showUI is a master switch over all 2D drawing.
        if(!showUI)
        {
            return;
        }
        if (useUiMod == UIStyle.UseSystem2DUI && uiSkin.button.Count > 0 && uiIsShow && !isOnMenu)
        {
            for(int i=0;i<uiSkin.button.Count;i++)
            {
                // Buttons are drawn with no text, using the custom style at index useStyle in the
                // skin.
                if (GUI.Button(uiSkin.button[i].rect, string.Empty, this.uiSkin.skin.customStyles[this.uiSkin.button[i].useStyle]))
                {
                    if (uiSkin.button[i].pushMono.Count > 0)
                    {
                        for(int j=0;j<uiSkin.button[i].pushMono.Count;j++)
                        {
                            // Entries with no target object or no listed components are skipped.
                            if (uiSkin.button[i].pushMono[j].gameobject !=null && uiSkin.button[i].pushMono[j].monos.Length > 0)
                            {
                                MonoBehaviour mb = uiSkin.button[i].pushMono[j].monos[uiSkin.button[i].pushMono[j].monoSelect];
                                // A message is sent only when methodSelect falls within the method
                                // array. monoMod then decides whether it carries no argument, the
                                // bool value or the int value.
                                if (uiSkin.button[i].pushMono[j].method.Length > 0 && uiSkin.button[i].pushMono[j].method.Length > uiSkin.button[i].pushMono[j].methodSelect)
                                {
                                    if (uiSkin.button[i].pushMono[j].monoMod == ACTIONDATA.MonoMsgMod.No_Parameters)
                                    {
                                        mb.SendMessage(uiSkin.button[i].pushMono[j].method[uiSkin.button[i].pushMono[j].methodSelect]);
                                    }
                                    else if (uiSkin.button[i].pushMono[j].monoMod == ACTIONDATA.MonoMsgMod.Boolean)
                                    {
                                        mb.SendMessage(uiSkin.button[i].pushMono[j].method[uiSkin.button[i].pushMono[j].methodSelect], uiSkin.button[i].pushMono[j].boolParameters);
                                    }
                                    else if (uiSkin.button[i].pushMono[j].monoMod == ACTIONDATA.MonoMsgMod.Integer)
                                    {
                                        mb.SendMessage(uiSkin.button[i].pushMono[j].method[uiSkin.button[i].pushMono[j].methodSelect], uiSkin.button[i].pushMono[j].intParameters);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes entry ind from button index. An index at or past either list's count is ignored.
    /// </summary>
    public void  Remove2DMonoScript(int index, int ind)
    {
        if(uiSkin.button.Count > index)
        {
            if(uiSkin.button[index].pushMono.Count>ind)
            {
                uiSkin.button[index].pushMono.RemoveAt(ind);
            }
        }
    }

    /// <summary>
    /// Appends a blank message entry to button index, ignoring an index at or past the button
    /// count.
    /// </summary>
    public void Add2DMonoScript(int index)
    {
        if(uiSkin.button.Count > index)
        {
            uiSkin.button[index].pushMono.Add(new ACTIONDATA.MonoScript());
        }
    }

    public void Remove2DButton(int index)
    {
        if (uiSkin.button.Count > index)
        {
            uiSkin.button.RemoveAt(index);
        }
    }

    /// <summary>
    /// The new button's rect is filled only by Start's layout pass.
    /// </summary>
    public void Add2DButton()
    {
        uiSkin.button.Add(new UIDATA.Button());
    }

    /// <summary>
    /// In 3D mode the buttons are played one by one, and in 2D mode they appear on the next OnGUI
    /// pass.
    /// </summary>
    public void OpenUI()
    {
        switch (useUiMod)
        {
            case UIDATA.UIStyle.Use3DUI:
                StartCoroutine(Open3DButton(true));
                break;
            case UIDATA.UIStyle.UseSystem2DUI:
                uiIsShow = true;
                break;
        }
    }

    /// <summary>
    /// Mirrors OpenUI: 3D buttons are played with false, and 2D buttons stop being drawn.
    /// </summary>
    public void CloseUI()
    {
        switch (useUiMod)
        {
            case UIDATA.UIStyle.Use3DUI:
                StartCoroutine(Open3DButton(false));
                break;
            case UIDATA.UIStyle.UseSystem2DUI:
                uiIsShow = false;
                break;
        }
    }

    /// <summary>
    /// While o is true, OnGUI draws no 2D buttons, though uiIsShow keeps its value.
    /// </summary>
    public void OnMenu(bool o)
    {
        isOnMenu = o;
    }

    /// <summary>
    /// Registers a 3D button made at runtime so that OpenUI and CloseUI play it too. It takes
    /// uiBeginSize as set in Start, so a call made before Start gives it (0,0,0) as its begin
    /// scale. The object needs an eButtonAnimation component.
    /// </summary>
    public void InitCloudButton(GameObject button)
    {
        if(ui3DButtonObject == null)
        {
            ui3DButtonObject = new List<eButtonAnimation>();
        }
        ui3DButtonObject.Add(button.GetComponent<eButtonAnimation>());

        button.transform.localScale = this.uiBeginSize;
        button.GetComponent<eButtonAnimation>().InitButtonAnimation(this.uiBeginSize, this.uiEndSize, this.uiPlaySpeed);
    }

    /// <summary>
    /// Waits uiPlaySpace seconds before each button, so three buttons with 0.2 are played at about
    /// 0.2, 0.4 and 0.6 seconds. Each button's Play receives f.
    /// </summary>
    private IEnumerator Open3DButton(bool f)
    {
        if(ui3DButtonObject.Count > 0)
        {
            for(int i=0;i<ui3DButtonObject.Count;i++)
            {
                yield return new WaitForSeconds(uiPlaySpace);
                ui3DButtonObject[i].Play(f);
            }
        }
    }

    /// <summary>
    /// Picks which style Start prepares and which branch OpenUI, CloseUI and OnGUI take.
    /// </summary>
    public UIDATA.UIStyle useUiMod;

    /// <summary>
    /// Chooses which axes start at zero scale for 3D buttons.
    /// </summary>
    public UIDATA.Player uiPlayMod;

    /// <summary>
    /// Passed unchanged to each button's InitButtonAnimation.
    /// </summary>
    public float uiPlaySpeed;

    /// <summary>
    /// Seconds Open3DButton waits before each button.
    /// </summary>
    public float uiPlaySpace;

    /// <summary>
    /// Holds the 2D button list and the GUI skin whose custom styles the buttons are drawn with.
    /// </summary>
    public UIDATA.UI uiSkin = new UIDATA.UI();

    private bool uiIsShow;

    public bool showUI;

    private bool isOnMenu;

    private Vector3 uiBeginSize;

    private Vector3 uiEndSize;

    /// <summary>
    /// 3D buttons in the order they are played: children found in Start first, then those added by
    /// InitCloudButton.
    /// </summary>
    private List<eButtonAnimation> ui3DButtonObject;
}
