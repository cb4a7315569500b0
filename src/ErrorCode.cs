/*
 * Loads an error-code table from the Resources text asset into a static XmlDocument and returns
 * message text by id. Start must run before any GetErrorCode call, because xml stays null until
 * then; DontDestroyOnLoad keeps the object across scene loads.
 */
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


    static public string GetErrorCode(int id)
    {
        XmlNodeList xnl = xml.SelectSingleNode("RECORDS").ChildNodes;
        // Linear scan of the RECORDS children that compares the Id attribute as text, so id 5
        // matches Id="5". Comments are dropped at load because this cast to XmlElement would throw
        // on a comment node.
        foreach (XmlElement xe in xnl)
        {
            if (xe.GetAttribute("Id").Equals(id.ToString()))
            {
                return xe.GetAttribute("text");
            }
        }
        // A missing id returns "-2" here, while the byte and string overloads return an empty
        // string.
        return "-2";
    }

    static public string GetErrorCode(byte id)
    {
        XmlNodeList xnl = xml.SelectSingleNode("RECORDS").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            if (xe.GetAttribute("Id").Equals(id.ToString()))
            {
                return xe.GetAttribute("text");
            }
        }
        return string.Empty;
    }

    static public string GetErrorCode(string id)
    {
        XmlNodeList xnl = xml.SelectSingleNode("RECORDS").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            if (xe.GetAttribute("Id").Equals(id))
            {
                return xe.GetAttribute("text");
            }
        }
        return string.Empty;
    }
	
}
