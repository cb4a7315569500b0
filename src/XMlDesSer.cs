/*
 * Converts objects to and from XML strings with XmlSerializer, using UTF-8 bytes in memory streams
 * in both directions.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

public class XMlDesSer
{
    public static string XmlSerialize<T>(T obj)
    {
        string val = string.Empty;
        XmlSerializer serializer = new XmlSerializer(typeof(T));

        using (MemoryStream mstream = new MemoryStream())
        {
            serializer.Serialize(mstream, obj);
            val = Encoding.UTF8.GetString(mstream.ToArray());
        }

        return val;
    }

    public static T XmlDeserialize<T>(string xmlString)
    {
        T val = default(T);

        XmlSerializer serializer = new XmlSerializer(typeof(T));
        Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString));

        // The outer using disposes the stream only after the inner reader has been closed.
        using (stream)
        {

            using (XmlReader xmlReader = XmlReader.Create(stream))
            {
                val = (T)serializer.Deserialize(xmlReader);
            }
        }

        return val;
    }
}
