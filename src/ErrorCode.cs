using UnityEngine;
using System.Xml;

public class ErrorCode : MonoBehaviour
{
    static public XmlDocument xml;

	void Start()
	{
		DontDestroyOnLoad(gameObject);

        // 创建XML文档
        xml = new XmlDocument();
        xml.XmlResolver = null;
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.IgnoreComments = true;//忽略文档里面的注释
        string cfg_errorCode = Resources.Load("Chinese/cfg_errorCode").ToString();
        xml.Load(XmlReader.Create(new System.IO.StringReader(cfg_errorCode), settings));
	}


    static public string GetErrorCode(int i)
    {
        XmlNodeList xnl = xml.SelectSingleNode("RECORDS").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            if (xe.GetAttribute("Id").Equals(i.ToString()))
            {
                string t = xe.GetAttribute("text");
                return t;
            }
        }
        return "-2";
    }

    static public string GetErrorCode(byte i)
    {
        XmlNodeList xnl = xml.SelectSingleNode("RECORDS").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            if (xe.GetAttribute("Id").Equals(i.ToString()))
            {
                string t = xe.GetAttribute("text");
                return t;
            }
        }
        return string.Empty;
    }

    static public string GetErrorCode(string i)
    {
        XmlNodeList xnl = xml.SelectSingleNode("RECORDS").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            if (xe.GetAttribute("Id").Equals(i))
            {
                string t = xe.GetAttribute("text");
                return t;
            }
        }
        return string.Empty;
    }
	
}
