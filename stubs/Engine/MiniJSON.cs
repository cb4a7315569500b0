// Stand-in for the MiniJSON helper: jsonDecode parses with LitJson and hands back plain .NET
// values (objects as Hashtable, arrays as ArrayList, numbers as double, strings, bools, null).
using System.Collections;
using LitJson;

public static class MiniJSON
{
    /// <summary>The decoded value, or null when the text is not JSON.</summary>
    public static object jsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            return Convert(JsonMapper.ToObject(json));
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonData d)
    {
        if (d == null)
        {
            return null;
        }
        switch (d.GetJsonType())
        {
            case JsonType.Object:
                Hashtable table = new Hashtable();
                foreach (DictionaryEntry e in (IDictionary)d)
                {
                    table[e.Key] = Convert((JsonData)e.Value);
                }
                return table;
            case JsonType.Array:
                ArrayList list = new ArrayList();
                foreach (object item in (IList)d)
                {
                    list.Add(Convert((JsonData)item));
                }
                return list;
            case JsonType.Int:
                return (double)(int)d;
            case JsonType.Long:
                return (double)(long)d;
            case JsonType.Double:
                return (double)d;
            case JsonType.String:
                return (string)d;
            case JsonType.Boolean:
                return (bool)d;
            default:
                return null;
        }
    }
}
