/// <summary>
/// Holds parallel arrays in which index i of xml, data, json and ver describes one data set.
/// SetDataSet must size them first, or the indexed setters throw.
/// </summary>
public class eDataSet
{
    public string[] xml;
    public string[] data;
    public string[] json;
    public int[] ver;

    public void SetXML(int i, string val)
    {
        xml[i] = val;
    }

    public void SetData(int i, string val)
    {
        data[i] = val;
    }

    public void SetJson(int i, string val)
    {
        json[i] = val;
    }

    public void SetVer(int i, int val)
    {
        ver[i] = val;
    }

    public void SetDataSet(int val)
    {
        xml = new string[val];
        data = new string[val];
        json = new string[val];
        ver = new int[val];

    }
}
