/*
 * Serializable UI settings: a style choice, a UI that holds a skin and a list of buttons, and
 * buttons placed by position and size, with width and height styles.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIDATA
{
    [Serializable]
    public enum UIStyle
    {
        UseSystem2DUI,Use3DUI
    }
    [Serializable]
    public class UI
    {
        public GUISkin skin;
        public List<Button> button;
        /// <summary>
        /// The list starts empty, so buttons can be added without a null check.
        /// </summary>
        public UI()
        {
            this.button = new List<Button>();
        }
    }
    [Serializable]
    public class Button
    {
        public ButtonStyle widthStyle;
        public ButtonStyle heightStyle;
        public float posX;
        public float posY;
        public float width;
        public float height;
        public Rect rect;
        public int useStyle;
        public string pushUrl;
        public List<ACTIONDATA.MonoScript> pushMono;
        /// <summary>
        /// Both size styles start at Default, and the action list and rect start empty, so a new
        /// button can be used before any field is set.
        /// </summary>
        public Button()
        {
            this.widthStyle = ButtonStyle.Default;
            this.heightStyle = ButtonStyle.Default;
            this.pushMono = new List<ACTIONDATA.MonoScript>();
            this.rect = new Rect();
        }
    }
    [Serializable]
    public enum ButtonStyle
    {
        Default,
        UseScreenWidth,
        UseScreenHeight,
    }
    [Serializable]
    public enum Player
    {
        NO,X,Y,Z,XY,XZ,YZ,XYZ
    }
}
