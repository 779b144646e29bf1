using System;
using System.Text.RegularExpressions;

public class eDataJsonParser
{
    /// <summary>
    /// Splits on the commas outside quotes, so a value may hold commas. Every piece must contain a
    /// pair of quotes. If quotes are missing, GetJSONValue throws, because the length works out
    /// negative.
    /// </summary>
    public eDataJson ParserDataJson(string val)
    {
        eDataJson data = new eDataJson();
        string[] arr = Regex.Split(val, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        foreach (var str in arr)
        {
            data.Json.Add(GetJSONValue(str));
        }
        return data;
    }

    /// <summary>
    /// Returns the text between the first and last quote. For "ab" that gives ab. A single quote
    /// gives length -1, and Substring throws.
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
