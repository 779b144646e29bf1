using UnityEngine;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
public class eServiceParser
{
    private const string ANDROIDVER = "android version";
    private const string IOSVER = "ios version";
    private const string ANDROIDINFO = "android info";
    private const string IOSINFO = "ios info";
    private const string ANDROIDURL = "android url";
    private const string IOSURL = "ios url";
    private const string CANUSE = "can use";
    private const string FORCEDTOUPDATE = "forced to update";
    private const string DATASET = "dataset";

    public eServiceParser ()
    {
    }

    /// <summary>
    /// Splits the reply on the commas outside quotes and each item at its first colon, so values may
    /// hold commas and colons. Keys not listed are ignored and their properties keep their defaults.
    /// </summary>
    public eService ParserServiceData(string val)
    {
        eService t = new eService();
        string[] items = Regex.Split(val, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        foreach (var item in items)
        {
            // Items with no colon are skipped, so a bracket or an empty piece between commas adds
            // nothing.
            string[] temp = item.Split(new[] { ':' }, 2);
            if(temp.Length > 1)
            {
                string tmp0 = GetJSONValue(temp[0]);
                if (tmp0.Equals(ANDROIDVER))
                {
                    // The version is read with a dot, whatever the device's culture. Text that is not
                    // a number throws and stops the whole parse.
                    t.SetVersion(float.Parse(GetJSONValue(temp[1]), CultureInfo.InvariantCulture));
                }
                else if (tmp0.Equals(ANDROIDINFO))
                {
                    t.SetAppInfo(GetJSONValue(temp[1]));
                }
                else if (tmp0.Equals(ANDROIDURL))
                {
                    string ss = string.Empty;
                    for (int i = 1; i < temp.Length; ++i)
                    {
                        ss += temp[i];
                        if(i==1)
                        {
                            ss += ":";
                        }
                    }
                        
                    t.SetAppURL(GetJSONValue(ss));
                }

                // A fresh if-chain, so these keys are tested even when a platform key above has
                // already matched.
                if (tmp0.Equals(CANUSE))
                {
                    // bool.Parse accepts only "true" or "false", ignoring case. Anything else
                    // throws.
                    t.SetCanUse(bool.Parse(GetJSONValue(temp[1])));
                }
                else if (tmp0.Equals(FORCEDTOUPDATE))
                {
                    t.SetForcedToUpdate(bool.Parse(GetJSONValue(temp[1])));
                }
                else if (tmp0.Equals(DATASET))
                {
                    string ss = string.Empty;
                    for (int i = 1; i < temp.Length; ++i)
                    {
                        ss += temp[i];
                        if (i == 1)
                        {
                            ss += ":";
                        }
                    }
                    t.SetDataSet(GetJSONValue(ss));
                }
            }
        }

        return t;
    }

    /// <summary>
    /// Returns the text between the first and the last double quote. With one quote or none the
    /// length is negative and Substring throws.
    /// </summary>
    private string GetJSONValue(string val)
    {
        int index = val.IndexOf('"');
        int lastIndex = val.LastIndexOf('"');
        int lenth = lastIndex - (index + 1);
        string ss = val.Substring(index+1, lenth);
        return ss;
    }
}

/// <summary>
/// Holds the values the parser reads out. The setters are public, but the properties can only be
/// changed through them.
/// </summary>
public class eService
{
    public eService ()
    {
    }

    public float Version { get; private set; }

    public string AppURL { get; private set; }

    public string AppInfo { get; private set; }

    public bool CanUse { get; private set; }

    public bool ForcedToUpdate { get; private set; }

    public string DataSet { get; private set; }

    public void SetVersion(float val)
    {
        this.Version = val;
    }
    public void SetAppURL(string val)
    {
        this.AppURL = val;
    }
    public void SetAppInfo(string val)
    {
        this.AppInfo = val;
    }
    public void SetCanUse(bool val)
    {
        this.CanUse = val;
    }
    public void SetForcedToUpdate(bool val)
    {
        this.ForcedToUpdate = val;
    }
    public void SetDataSet(string val)
    {
        this.DataSet = val;
    }
}
