/// <summary>
/// Holds one parsed target record. Scalar settings sit behind private setters, so only the Set
/// methods change them. The per-button data lives in parallel arrays, which SetButton must size
/// before any indexed button setter runs.
/// </summary>
public class eData
{
    public string Title { get; private set; }
    public float LostTracking { get; private set; }
    public int IsController { get; private set; }
    /// <summary>
    /// These int codes are stored exactly as given; nothing here checks them against any range.
    /// </summary>
    public int TargetPose { get; private set; }
    public int Target2DMode { get; private set; }
    public int Target2DPosition { get; private set; }
    public string TouchAndroidEffect { get; private set; }
    public string TouchIOSEffect { get; private set; }
    public int TouchMulti { get; private set; }
    public int TouchInSurface { get; private set; }
    public int TouchOnSurface { get; private set; }
    public string TargetTexture { get; private set; }
    public int ShowBackground { get; private set; }
    public string Video { get; private set; }
    public float VideoPosX { get; private set; }
    public float VideoPosY { get; private set; }
    public float VideoSize { get; private set; }
    public string AndroidModel { get; private set; }
    public string IOSModel { get; private set; }
    public string InsideVideo { get; private set; }
    public string Audio { get; private set; }

    /// <summary>
    /// Six parallel arrays share one index, so entry i in each of them describes the same button.
    /// They are public fields, so unlike the properties above any code can replace or resize them.
    /// </summary>
    public string[] Button;
    public string[] ButtonLink;
    public float[] ButtonPosX;
    public float[] ButtonPosY;
    public float[] ButtonWidth;
    public float[] ButtonHeight;

    public void SetTitle(string val)
    {
        Title = val;
    }

    public void SetLostTracking(float val)
    {
        LostTracking = val;
    }

    public void SetIsController(int val)
    {
        IsController = val;
    }

    public void SetTargetPose(int val)
    {
        TargetPose = val;
    }

    public void SetTarget2DMode(int val)
    {
        Target2DMode = val;
    }

    public void SetTarget2DPosition(int val)
    {
        Target2DPosition = val;
    }

    public void SetTouchAndroidEffect(string val)
    {
        TouchAndroidEffect = val;
    }

    public void SetTouchIOSEffect(string val)
    {
        TouchIOSEffect = val;
    }

    public void SetTouchMulti(int val)
    {
        TouchMulti = val;
    }

    public void SetTouchInSurface(int val)
    {
        TouchInSurface = val;
    }

    public void SetTouchOnSurface(int val)
    {
        TouchOnSurface = val;
    }

    public void SetTargetTexture(string val)
    {
        TargetTexture = val;
    }

    public void SetShowBackground(int val)
    {
        ShowBackground = val;
    }

    public void SetVideo(string val)
    {
        Video = val;
    }

    public void SetVideoPosX(float val)
    {
        VideoPosX = val;
    }

    public void SetVideoPosY(float val)
    {
        VideoPosY = val;
    }

    public void SetVideoSize(float val)
    {
        VideoSize = val;
    }

    public void SetAndroidModel(string val)
    {
        AndroidModel = val;
    }

    public void SetIOSModel(string val)
    {
        IOSModel = val;
    }

    public void SetInsideVideo(string val)
    {
        InsideVideo = val;
    }

    public void SetAudio(string val)
    {
        Audio = val;
    }

    /// <summary>
    /// Allocates all six arrays at length val and drops any earlier arrays with their contents. A
    /// negative val throws. Zero gives empty arrays, after which every indexed setter throws.
    /// </summary>
    public void SetButton(int val)
    {
        Button = new string[val];
        ButtonPosX = new float[val];
        ButtonPosY = new float[val];
        ButtonWidth = new float[val];
        ButtonHeight = new float[val];
        ButtonLink = new string[val];
    }

    /// <summary>
    /// Writes into the Button array. Each indexed setter throws if i is outside 0 to count - 1, or
    /// if SetButton has not run yet.
    /// </summary>
    public void SetButtonURL(int i, string val)
    {
        Button[i] = val;
    }

    public void SetButtonLink(int i, string val)
    {
        ButtonLink[i] = val;
    }

    public void SetButtonPosX(int i, float val)
    {
        ButtonPosX[i] = val;
    }

    public void SetButtonPosY(int i, float val)
    {
        ButtonPosY[i] = val;
    }

    public void SetButtonWidth(int i, float val)
    {
        ButtonWidth[i] = val;
    }

    public void SetButtonHeight(int i, float val)
    {
        ButtonHeight[i] = val;
    }

}
