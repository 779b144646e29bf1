/*
 * Base class for drawable UI elements: the font property loads a larger font asset on screens
 * above 260 dpi or exactly 1200 by 1848, and Height, Width and Draw do nothing by default.
 */
using UnityEngine;

public abstract class ISampleAppUIElement
{
    public UnityEngine.Font font
    {
        get
        {
            if (Screen.dpi > 260)
            {
                return Resources.Load("SourceSansPro-Regular_big_xhdpi") as Font;
            }
            else if (Screen.height == 1848 && Screen.width == 1200)
            {
                return Resources.Load("SourceSansPro-Regular_big_xhdpi") as Font;
            }

            // Resources.Load returns null when no asset has this name, so the property can yield
            // null.
            return Resources.Load("SourceSansPro-Regular") as Font;
        }
    }

    public virtual float Height 
    { 
        get { return 0; }
        set {}
    }

    public virtual float Width
    {
        get { return 0; }
        set {}
    }
 
    public ISampleAppUIElement()
    {}
    
    public virtual void Draw()
    {}
}
