/*
 * Wraps a list of strings, created empty so values can be added at once.
 */
using System.Collections.Generic;

public class eDataJson
{
    public List<string> Json;

    public eDataJson()
    {
        Json = new List<string>();
    }
}
