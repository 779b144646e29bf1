using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads and writes the user's records (user.xml, favorite.xml) as XML with XmlSerializer.
/// </summary>
public class xml : MonoBehaviour
{
    /// <summary>
    /// A file that isn't there loads as an empty element of the type, so its lists come back
    /// empty rather than null.
    /// </summary>
    public object Load(string path, Type type)
    {
        XmlSerializer serializer = new XmlSerializer(type);
        if (!File.Exists(path))
        {
            string name = new XmlReflectionImporter().ImportTypeMapping(type).ElementName;
            return serializer.Deserialize(new StringReader("<" + name + " />"));
        }

        using (StreamReader reader = new StreamReader(path))
        {
            return serializer.Deserialize(reader);
        }
    }

    public void Save(string path, object data, Type type)
    {
        XmlSerializer serializer = new XmlSerializer(type);
        using (StreamWriter writer = new StreamWriter(path))
        {
            serializer.Serialize(writer, data);
        }
    }
}
