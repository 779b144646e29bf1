/*
 * Builds an eDataSet in two passes over the same comma-split pieces. The first pass finds the
 * number key, which sizes the four arrays. The second pass runs only for a count above zero and
 * fills index i from keys made of x, d, j or v followed by i. Unmatched or out-of-range keys are
 * ignored, and slots that no key fills stay null or zero.
 */
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Parses number, then x0/d0/j0/v0 style keys, one pair for each data set. Only the commas outside
/// quotes separate pairs.
/// </summary>
public class eDataSetParser
{

    const string NUMBER = "number";
    const string XML = "x";
    const string DATA = "d";
    const string JSON = "j";
    const string VER = "v";

    public eDataSet ParserDataSet(string val)
    {
        eDataSet data = new eDataSet();
        // A comma splits the record only when an even number of quotes follows it to the end,
        // which means it lies outside any quoted value.
        string[] arr = Regex.Split(val, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        foreach (var str in arr)
        {
            string[] arr2 = str.Split(new[] { ':' }, 2);
            if (arr2.Length > 1)
            {

                string key = GetJSONValue(arr2[0]);

                if (key.Equals(NUMBER))
                {
                    // Sizes all four arrays. A later number key replaces them, and a negative
                    // count throws.
                    data.SetDataSet(int.Parse(GetJSONValue(arr2[1])));
                }
            }
        }

        // The second pass needs the count first, so the per-set entries may come before the number
        // key in the record.
        if (data.xml != null && data.xml.Length > 0)
        {
            foreach (var str in arr)
            {
                string[] arr2 = str.Split(new[] { ':' }, 2);
                if (arr2.Length > 1)
                {

                    string key = GetJSONValue(arr2[0]);

                    for (int i = 0; i < data.xml.Length; ++i)
                    {

                        // Keys match exactly, so with a count of 3 the key x2 sets xml[2], while
                        // x3 or x02 match nothing and are dropped.
                        if (key.Equals(XML + i.ToString()))
                        {
                            // The loop runs once, appending the value and then a colon, which
                            // GetJSONValue drops because it lies after the last quote.
                            string val2 = string.Empty;
                            // The value is all after the key's colon, so URLs keep every colon.
                            for (int i2 = 1; i2 < arr2.Length; ++i2)
                            {
                                val2 += arr2[i2];
                                if (i2 == 1)
                                {
                                    val2 += ":";
                                }
                            }
                            data.SetXML(i, GetJSONValue(val2));
                        }
                        else if (key.Equals(DATA + i.ToString()))
                        {
                            string val2 = string.Empty;
                            for (int i3 = 1; i3 < arr2.Length; ++i3)
                            {
                                val2 += arr2[i3];
                                if (i3 == 1)
                                {
                                    val2 += ":";
                                }
                            }
                            data.SetData(i, GetJSONValue(val2));
                        }
                        else if (key.Equals(JSON + i.ToString()))
                        {
                            string val2 = string.Empty;
                            for (int i4 = 1; i4 < arr2.Length; ++i4)
                            {
                                val2 += arr2[i4];
                                if (i4 == 1)
                                {
                                    val2 += ":";
                                }
                            }
                            data.SetJson(i, GetJSONValue(val2));
                        }
                        else if (key.Equals(VER + i.ToString()))
                        {
                            // Version values must be whole numbers, or int.Parse throws.
                            data.SetVer(i, int.Parse(GetJSONValue(arr2[1])));
                        }
                    }

                }

            }
        }

        return data;
    }

    string GetJSONValue(string val)
    {
        int point = val.IndexOf('\"');
        int lastPoint = val.LastIndexOf('\"');
        int subLength = lastPoint - (point + 1);
        string result = val.Substring(point + 1, subLength);
        return result;
    }
}
