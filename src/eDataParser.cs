/*
 * Turns one flat key-value record into an eData in two passes over the same pieces. The first pass
 * fills the single-valued settings and reads the button count, which sizes eData's button arrays.
 * The second pass runs only when that count is above zero and matches keys of the form button,
 * index, suffix. Keys are compared exactly and case-sensitively. Unknown keys are ignored, and a
 * later duplicate overwrites an earlier one.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Splits a flat record on the commas outside quotes, then each pair at its first colon, so values
/// may hold commas and colons.
/// </summary>
public class eDataParser
{
    /// <summary>
    /// Keys are compared with Equals, so each constant must match the record's key exactly in
    /// spelling, case and inner spaces.
    /// </summary>
    const string TITLE = "title";
    const string LOSTTRACKING = "lost tracking";
    const string ISCONTROLLER = "is controller";
    const string TARGETPOSE = "pose";
    const string TARGET2DMODE = "2d mode";
    const string TARGET2DPOSITION = "2d position";
    const string TOUCHEFFECT = "touch android effect";
    const string TOUCHIOSEFFECT = "touch ios effect";
    const string TOUCHMULTI = "touch multi";
    const string TOUCHINSURFACE = "touch in surface";
    const string TOUCHONSURFACE = "touch on surface";
    const string BACKGROUNDTEXTURE = "target texture";
    const string SHOWBACKGROUND = "show background";
    const string VIDEO = "video url";
    const string VIDEOPOSX = "video x";
    const string VIDEOPOSY = "video y";
    const string VIDEOSIZE = "video size";
    const string ANDROIDMODEL = "android model";
    const string IOSMODEL = "ios model";
    const string INSIDEVIDEO = "inside video";
    const string AUDIO = "audio url";
    const string BUTTON = "button num";
    /// <summary>
    /// The button suffixes begin with a space because the second pass builds each key as button, a
    /// space, the index and the suffix, for example button 0 url.
    /// </summary>
    const string BUTTONURL = " url";
    const string BUTTONLINK = " link";
    const string BUTTONX = " x";
    const string BUTTONY = " y";
    const string BUTTONWIDTH = " width";
    const string BUTTONHEIGHT = " height";

    public eData ParserTargetData(string val)
    {
        eData data = new eData();
        // The pattern matches a comma only when an even number of quotes follows it up to the end
        // of the string, which puts the comma outside any quoted text. For
        // "title":"a,b","pose":"1" the pieces are "title":"a,b" and "pose":"1".
        string[] arr = Regex.Split(val, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        foreach (var str in arr)
        {
            // Values can contain colons, as URLs do, so only the key's colon splits the pair.
            string[] arr2 = str.Split(new[] { ':' }, 2);
            // A piece with no colon, such as the empty piece left by a trailing comma, is skipped
            // without error.
            if (arr2.Length > 1)
            {

                // The key must be quoted. A key with fewer than two quotes makes GetJSONValue
                // throw, which stops the whole parse.
                string key = GetJSONValue(arr2[0]);

                if (key.Equals(TITLE))
                {
                    // A title that contains a colon still comes through whole, because the pair
                    // was split only at its first colon.
                    data.SetTitle(GetJSONValue(arr2[1]));
                }
                else if (key.Equals(LOSTTRACKING))
                {
                    // Numbers are read with a dot, whatever the device's culture. A malformed number
                    // throws and stops the whole record.
                    data.SetLostTracking(float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                }
                else if (key.Equals(ISCONTROLLER))
                {
                    // int.Parse accepts plain digits, an optional sign and surrounding spaces. A
                    // decimal point or an empty value throws.
                    data.SetIsController(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(TARGETPOSE))
                {
                    data.SetTargetPose(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(TARGET2DMODE))
                {
                    data.SetTarget2DMode(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(TARGET2DPOSITION))
                {
                    data.SetTarget2DPosition(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(TOUCHEFFECT))
                {
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetTouchAndroidEffect(GetJSONValue(val2));
                }
                else if (key.Equals(TOUCHIOSEFFECT))
                {
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetTouchIOSEffect(GetJSONValue(val2));
                }
                else if (key.Equals(TOUCHMULTI))
                {
                    data.SetTouchMulti(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(TOUCHINSURFACE))
                {
                    data.SetTouchInSurface(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(TOUCHONSURFACE))
                {
                    data.SetTouchOnSurface(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(BACKGROUNDTEXTURE))
                {
                    // Built the same way as the android effect value, so the colon added after the
                    // closing quote is dropped.
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetTargetTexture(GetJSONValue(val2));
                }
                else if (key.Equals(SHOWBACKGROUND))
                {
                    data.SetShowBackground(int.Parse(GetJSONValue(arr2[1])));
                }
                else if (key.Equals(VIDEO))
                {
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetVideo(GetJSONValue(val2));
                }
                else if (key.Equals(VIDEOPOSX))
                {
                    data.SetVideoPosX(float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                }
                else if (key.Equals(VIDEOPOSY))
                {
                    data.SetVideoPosY(float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                }
                else if (key.Equals(VIDEOSIZE))
                {
                    data.SetVideoSize(float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                }
                else if (key.Equals(ANDROIDMODEL))
                {
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetAndroidModel(GetJSONValue(val2));
                }
                else if (key.Equals(IOSMODEL))
                {
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetIOSModel(GetJSONValue(val2));
                }
                else if (key.Equals(INSIDEVIDEO))
                {
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetInsideVideo(GetJSONValue(val2));
                }
                else if (key.Equals(AUDIO))
                {
                    string val2 = string.Empty;
                    for (int i = 1; i < arr2.Length; ++i)
                    {
                        val2 += arr2[i];
                        if (i == 1)
                        {
                            val2 += ":";
                        }
                    }
                    data.SetAudio(GetJSONValue(val2));
                }
                else if (key.Equals(BUTTON))
                {
                    // Sizes the six button arrays to this count. A second button num key allocates
                    // fresh arrays, and a negative count throws.
                    data.SetButton(int.Parse(GetJSONValue(arr2[1])));
                }
            }
        }

        // Button keys are read in a second pass because the count is known only after the whole
        // first pass, so the record may list button keys before button num. A count of zero, or no
        // button num at all, skips every button key.
        if (data.Button != null && data.Button.Length > 0)
        {
            foreach (var str in arr)
            {
                string[] arr2 = str.Split(new[] { ':' }, 2);
                if (arr2.Length > 1)
                {

                    string key = GetJSONValue(arr2[0]);
                    // Each piece is checked against every index below the count. With a count of
                    // 2, the key button 1 x sets ButtonPosX[1], while button 2 x matches nothing
                    // and is ignored.
                    for (int i = 0; i < data.Button.Length; ++i)
                    {
                        if (key.Equals("button " + i.ToString() + BUTTONURL))
                        {
                            string val2 = string.Empty;
                            // Takes the whole value, colons and all, as the single-value keys do.
                            for (int i5 = 1; i5 < arr2.Length; ++i5)
                            {
                                val2 += arr2[i5];
                                if (i5 == 1)
                                {
                                    val2 += ":";
                                }
                            }
                            // The url value is stored in the Button array.
                            data.SetButtonURL(i, GetJSONValue(val2));
                        }
                        else if (key.Equals("button " + i.ToString() + BUTTONLINK))
                        {
                            string val2 = string.Empty;
                            for (int i5 = 1; i5 < arr2.Length; ++i5)
                            {
                                val2 += arr2[i5];
                                if (i5 == 1)
                                {
                                    val2 += ":";
                                }
                            }
                            data.SetButtonLink(i, GetJSONValue(val2));
                        }
                        else if (key.Equals("button " + i.ToString() + BUTTONX))
                        {
                            // Button positions and sizes are floats read with the invariant
                            // culture, like the video fields.
                            data.SetButtonPosX(i, float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                        }
                        else if (key.Equals("button " + i.ToString() + BUTTONY))
                        {
                            data.SetButtonPosY(i, float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                        }
                        else if (key.Equals("button " + i.ToString() + BUTTONWIDTH))
                        {
                            data.SetButtonWidth(i, float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                        }
                        else if (key.Equals("button " + i.ToString() + BUTTONHEIGHT))
                        {
                            data.SetButtonHeight(i, float.Parse(GetJSONValue(arr2[1]), CultureInfo.InvariantCulture));
                        }
                    }

                }

            }
        }

        return data;
    }

    /// <summary>
    /// Returns the text strictly between the first and last double quote, keeps any inner quotes
    /// and ignores whatever lies outside them. For x "a"b" y the result is a"b. With fewer than two
    /// quotes the computed length is negative, and Substring throws.
    /// </summary>
    string GetJSONValue(string val)
    {
        int point = val.IndexOf('\"');
        int lastPoint = val.LastIndexOf('\"');
        int subLength = lastPoint - (point + 1);
        string result = val.Substring(point + 1, subLength);
        return result;
    }
}
