/*
 * Draws a scanning overlay with Unity's immediate-mode GUI while recognition is on. The overlay
 * has a frame made of top and bottom bracket images and a centre image, a tinted line sweeping up
 * and down inside the frame, and up to four short-lived tinted markers dropped along the line.
 * Start loads and tints the textures and precomputes two rectangle sets from the screen size, one
 * for LandscapeLeft and one for every other orientation. Update moves the line and spawns markers,
 * and OnGUI draws the set matching the current orientation. OnRecognition(false) stops both and
 * clears the markers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 识别界面UI【根据要求自己定制,代码已作简化】
/// </summary>
public class eRecognitionUI : MonoBehaviour
{
    /// <summary>
    /// 两端箭头
    /// </summary>
    private Texture2D _dTexture, _lTexture, _sTexture, _uTexture, _bTexture;
    /// <summary>
    /// 自动生成的绿色箭头
    /// </summary>
    private Texture2D _dot, _line;

    /// <summary>
    /// 绿色线条 竖屏用(默认屏幕设置)的Rect
    /// </summary>
    private Rect lineRect, recognitionRect, recognitionRectU, recognitionRectD, recognitionRectC;
    /// <summary>
    /// 绿色线条 横屏用(-90度屏幕设置)的Rect
    /// </summary>
    private Rect lineRect_90, recognitionRect_90, recognitionRectU_90, recognitionRectD_90, recognitionRectC_90;
    /// <summary>
    /// 扫描移动速度
    /// </summary>
    public float speed = 250f;
    /// <summary>
    /// 线的颜色
    /// </summary>
    public Color lineColor = Color.green;
    /// <summary>
    /// 箭头颜色
    /// </summary>
    public Color dotColor = Color.yellow;
    /// <summary>
    /// 扫描移动标记
    /// </summary>
    private bool forward;
    /// <summary>
    /// 线框Rect移动 的目标位置(竖屏用)
    /// </summary>
    private Vector2 lineRectTarPos;
    /// <summary>
    /// 线框Rect移动 的目标位置(横屏用)
    /// </summary>
    private Vector2 lineRectTarPos_90;
    /// <summary>
    /// 箭头Rect集合
    /// </summary>
    private List<Rect> dot;
    /// <summary>
    /// 计算间隔时间 
    /// </summary>
    private float dottime = 0;
    /// <summary>
    /// 当前是否可识别状态
    /// </summary>
    private bool isRecognition;
    /// <summary>
    /// 加载UI资源
    /// </summary>
    void Start()
    {
        // These assets must exist under a Resources folder at these paths. The dot and line images
        // serve only as alpha masks for the tinted copies built below, while the scan images are
        // drawn unchanged.
        _dTexture = Resources.Load("Texture/dot") as Texture2D;
        _lTexture = Resources.Load("Texture/line") as Texture2D;
        _sTexture = Resources.Load("Texture/scan") as Texture2D;
        _uTexture = Resources.Load("Texture/scan_u") as Texture2D;
        _bTexture = Resources.Load("Texture/scan_d") as Texture2D;

        // GetPixels only works if the dot and line textures are imported with read/write enabled.
        Color[] dColor = _dTexture.GetPixels(0, 0, _dTexture.width, _dTexture.height);
        Color[] lColor = _lTexture.GetPixels(0, 0, _lTexture.width, _lTexture.height);

        // Each pixel takes the RGB of dotColor but keeps its own alpha, so the image's shape
        // survives as a mask; dotColor's own alpha is discarded.
        for (int i = 0; i < dColor.Length; i++)
        {
            float A = dColor[i].a;
            dColor[i] = dotColor;
            dColor[i].a = A;
        }

        for (int i = 0; i < lColor.Length; i++)
        {
            float A = lColor[i].a;
            lColor[i] = lineColor;
            lColor[i].a = A;
        }

        // The copies match the source size so SetPixels gets exactly width*height colours, and
        // Apply uploads them before drawing. They are built once, so changing lineColor or
        // dotColor after Start has no visible effect.
        _dot = new Texture2D(_dTexture.width, _dTexture.height);
        _line = new Texture2D(_lTexture.width, _lTexture.height);

        _dot.SetPixels(dColor);
        _line.SetPixels(lColor);

        _dot.Apply();
        _line.Apply();

        int width = Screen.width;
        int height = Screen.height;

        // The rectangles are in GUI pixels (origin top-left, y down) and are fixed from the screen
        // size at Start. On a 1080x1920 screen the frame is x 108, y 288, 864 wide and 1344 high,
        // so yMax is 1632. The bracket strips are 864*0.125 = 108 high, with the bottom one
        // starting at 1632-108 = 1524.
        recognitionRect = new Rect(width * 0.1f, height * 0.15f, width * 0.8f, height * 0.7f);
        recognitionRectU = new Rect(recognitionRect.x, recognitionRect.y, recognitionRect.width, recognitionRect.width * 0.125f);
        recognitionRectD = new Rect(recognitionRect.x, recognitionRect.yMax - recognitionRect.width * 0.125f, recognitionRect.width, recognitionRect.width * 0.125f);

        // The centre image's height comes from the screen width, so it is always four times wider
        // than high, whatever the aspect ratio.
        recognitionRectC = new Rect(width * 0.3f, height * 0.6f, width * 0.4f, width * 0.1f);
        // The line starts at the frame top and is 1/16 of the frame width high (54 px in the
        // example). Its first target is 1632-54 = 1578, so its bottom edge stops at the frame
        // bottom.
        lineRect = new Rect(recognitionRect.x, recognitionRect.y, recognitionRect.width, recognitionRect.width * 0.0625f);

        lineRectTarPos = new Vector2(recognitionRect.x, recognitionRect.yMax - lineRect.height);


        // The landscape set swaps the roles of width and height. With the same 1080x1920 start
        // size, the frame is x 288, y 108, 1344 wide and 864 high.
        recognitionRect_90 = new Rect(height * 0.15f, width * 0.1f, height * 0.7f, width * 0.8f);
        recognitionRectU_90 = new Rect(recognitionRect_90.x, recognitionRect_90.y, recognitionRect_90.width, recognitionRect_90.width * 0.125f);
        recognitionRectD_90 = new Rect(recognitionRect_90.x, recognitionRect_90.yMax - recognitionRect_90.width * 0.125f, recognitionRect_90.width, recognitionRect_90.width * 0.125f);

        recognitionRectC_90 = new Rect(height * 0.3f, width * 0.6f, height * 0.4f, height * 0.1f);
        lineRect_90 = new Rect(recognitionRect_90.x, recognitionRect_90.y, recognitionRect_90.width, recognitionRect_90.width * 0.0625f);

        lineRectTarPos_90 = new Vector2(recognitionRect_90.x, recognitionRect_90.yMax - lineRect_90.height);

        // forward true means the line is heading for the bottom target. The flag is shared by both
        // orientations, so the first sweep goes downward in either layout.
        dot = new List<Rect>();
        forward = true;
        isRecognition = true;
    }

    /// <summary>
    /// 发生识别状态改变时的回调
    /// </summary>
    /// <param name="scan">识别状态</param>
    public void OnRecognition(bool scan)
    {
        // Turning recognition off stops both the sweep and the drawing. The line keeps its
        // position and resumes from there when recognition returns, but the markers are dropped.
        isRecognition = scan;

        if (!isRecognition)
        {
            dot.Clear();
        }

    }

    /// <summary>
    /// 计算线的移动
    /// </summary>
    void Update()
    {
        if (isRecognition)
        {
            // At most one marker spawns per frame. Resetting to 0 discards any time beyond 0.08 s
            // instead of carrying it over.
            dottime += Time.deltaTime;

            if (dottime >= 0.08f)
            {
                dottime = 0;
                // Only LandscapeLeft uses the rotated set; every other orientation, LandscapeRight
                // included, uses the portrait set.
                if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                {
                    CreatedLeftDot();
                }
                else
                {
                    CreatedDot();
                }
            }

            if (Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                // MoveTowards never overshoots the target. At 250 px/s the 1290 px trip from 288
                // to 1578 in the landscape example takes about 5.2 s.
                lineRect_90.position = Vector2.MoveTowards(lineRect_90.position, lineRectTarPos_90, Time.deltaTime * speed);

                // Within 1 px of the target, the target flips to the other end of the frame and
                // forward records the new direction.
                if (Vector2.Distance(lineRect_90.position, lineRectTarPos_90) <= 1.0f)
                {
                    if (forward)
                    {
                        lineRectTarPos_90.y = recognitionRect_90.yMin;
                        forward = false;
                    }
                    else
                    {
                        lineRectTarPos_90.y = recognitionRect_90.yMax - lineRect_90.height;
                        forward = true;
                    }
                }
            }
            else
            {
                lineRect.position = Vector2.MoveTowards(lineRect.position, lineRectTarPos, Time.deltaTime * speed);

                if (Vector2.Distance(lineRect.position, lineRectTarPos) <= 1.0f)
                {
                    if (forward)
                    {
                        lineRectTarPos.y = recognitionRect.yMin;
                        forward = false;
                    }
                    else
                    {
                        lineRectTarPos.y = recognitionRect.yMax - lineRect.height;
                        forward = true;
                    }
                }
            }


        }
    }

    void OnGUI()
    {
        if (isRecognition)
        {
            if (Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                DrawRecognitionLeftTexture();
            }
            else
            {
                DrawRecognitionTexture();
            }
        }
    }

    /// <summary>
    /// 创建箭头(竖屏)
    /// </summary>
    private void CreatedDot()
    {
        // Each marker sits at a random x on the line's current top edge and stays there while the
        // line moves on.
        Rect r = new Rect();
        // Random.Range with floats includes both ends, so dots fall anywhere along the line.
        r.position = new Vector2(Random.Range(lineRect.x, lineRect.xMax), lineRect.y);
        // The integer overload of Range excludes its maximum, so markers are 15 to 24 px square.
        int size = Random.Range(15, 25);
        r.size = new Vector2(size, size);
        dot.Add(r);
        // Dropping index 0 keeps the four newest markers; at one every 0.08 s, each lives about
        // 0.32 s.
        if (dot.Count > 4)
        {
            dot.RemoveAt(0);
        }
    }

    /// <summary>
    /// 创建箭头(横屏)
    /// </summary>
    private void CreatedLeftDot()
    {
        Rect r = new Rect();
        // Markers go into the same list as portrait ones, so after an orientation change the old
        // markers are still drawn until they age out.
        r.position = new Vector2(Random.Range(lineRect_90.x, lineRect_90.xMax), lineRect_90.y);
        int size = Random.Range(15, 25);
        r.size = new Vector2(size, size);
        dot.Add(r);
        if (dot.Count > 4)
        {
            dot.RemoveAt(0);
        }
    }

    /// <summary>
    /// 绘制横屏UI
    /// </summary>
    private void DrawRecognitionLeftTexture()
    {
        // Markers are drawn first so that the line and frame images are painted over them.
        if (dot.Count > 0)
        {
            for (int i = 0; i < dot.Count; i++)
            {
                GUI.DrawTexture(dot[i], _dot);
            }
        }

        GUI.DrawTexture(lineRect_90, _line);
        GUI.DrawTexture(recognitionRectU_90, _uTexture);
        GUI.DrawTexture(recognitionRectD_90, _bTexture);
        GUI.DrawTexture(recognitionRectC_90, _sTexture);
    }
    /// <summary>
    /// 绘制竖屏UI
    /// </summary>
    private void DrawRecognitionTexture()
    {
        if (dot.Count > 0)
        {
            for (int i = 0; i < dot.Count; i++)
            {
                GUI.DrawTexture(dot[i], _dot);
            }
        }

        GUI.DrawTexture(lineRect, _line);
        GUI.DrawTexture(recognitionRectU, _uTexture);
        GUI.DrawTexture(recognitionRectD, _bTexture);
        GUI.DrawTexture(recognitionRectC, _sTexture);
    }
}
