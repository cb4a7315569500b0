/* 控制游戏中聊天按钮的脚本
 * 功能：控制短语聊天显示隐藏
 * 控制气泡的显示隐藏*/

using UnityEngine;
using System.Collections;
using System.Xml;

public class UIChat : MonoBehaviour {
    public static UIChat Self;
    /*气泡*/
    Transform tfBubble;
    /// <summary>
    /// The six slots in objChatBubble, lbChat and hideBubble are indexed by player position; Start
    /// fills slots 0 to 5 from the children Player0 to Player5 under UI_UserInfo.
    /// </summary>
    GameObject[] objChatBubble = new GameObject[6];
    UILabel[] lbChat = new UILabel[6];
    Coroutine[] hideBubble = new Coroutine[6];
    int autoHideTime = 3;//气泡存在的时间
    /*按钮面板*/
    bool isShow;
    UIGrid gdQuickChat;
    public GameObject prefabChatItem;
    GameObject btnQuickChat;
    TweenPosition tpChatPanel;
    BetterList<string> lsChat = new BetterList<string>();
    BetterList<GameObject> lsBtn=new BetterList<GameObject>();
    //变量
    XmlDocument xml = new XmlDocument();
    Vector2 normalBtnPosition = new Vector2(50, 66);
    Vector2 hideBtnPosition = new Vector2(-50, 66);
	void Start (){
        // Only the first instance to run Start sets itself as Self and does the wiring; any later
        // instance skips all of it.
        if (Self == null)
        {
            Self = this;
            //获取组件
            gdQuickChat = transform.Find("PanelTip/ScrollView/Grid").GetComponent<UIGrid>();
            btnQuickChat = transform.Find("BtnChat").gameObject;
            tpChatPanel = transform.Find("PanelTip").GetComponent<TweenPosition>();
            //获取气泡组件
            tfBubble = transform.parent.Find("UI_UserInfo");
            for (int i = 0; i < objChatBubble.Length; i++)
            {
                objChatBubble[i] = tfBubble.Find("Player" + i + "/Bubble").gameObject;
                lbChat[i] = Utility.FindChild(objChatBubble[i], "Label").GetComponent<UILabel>();
            }
            //获取文本
            string xmlContext = Resources.Load("Chinese/QuickChat").ToString();
            // With the resolver set to null, LoadXml does not fetch external DTDs or entities.
            xml.XmlResolver = null;
            xml.LoadXml(xmlContext);
            ParseChatXml();
            //创建item
            for (int i = 0; i < lsChat.size; i++)
            {
                GameObject go = GameObject.Instantiate(prefabChatItem);
                Utility.FindChild(go, "Label").GetComponent<UILabel>().text = lsChat[i];
                go.transform.parent = gdQuickChat.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                lsBtn.Add(go);
            }
            gdQuickChat.Reposition();
            //注册事件
            UIEventListener.Get(btnQuickChat).onClick = OnClick;
            for (int i = 0; i < lsBtn.size; i++)
            {
                UIEventListener.Get(lsBtn[i]).onClick = OnClick;
            }

            // Every incoming chat event reaches DeskChat, which keeps only quick-phrase messages.
            MessageLogic.event_RollChat += new Event_RollChat(DeskChat);

            //初始化
            Init();

            // HidePanel turns the panel off at once, while the HideChatPanel call inside Init only
            // schedules that for 0.5 s later.
            HidePanel();
        }
	}

    /// <summary>
    /// 隐藏所有气泡，隐藏聊天面板
    /// </summary>
    void Init()
    {
        //隐藏所有气泡
        for (byte i = 0; i < objChatBubble.Length; i++)
        {
            HideBubble(i);
        }
        //隐藏短语聊天面板
        HideChatPanel();
    }
    /// <summary>
    /// 面板按钮事件
    /// </summary>
	void OnClick(GameObject go)
    {
        // The chat button toggles the panel based on isShow; any other sender is matched by
        // reference against the phrase buttons.
        if (go == btnQuickChat)
        {
			if(!isShow){
				ShowChatPanel();
			}else{
				HideChatPanel();  
			}
        }
        else
        {
            for (int i = 0; i < lsBtn.size; i++)
            {
                if (go==lsBtn[i])
                {
                    // Sends the phrase text at the clicked index with the types 3 and 3, the same
                    // pair that DeskChat filters on.
                    MessageLogic.SendMsg_3_10(3, 3, lsChat[i]);
                    HideChatPanel();
                }
            }
        }
    }

    void DeskChat(int type1, int type2, byte playerIndex, string str)
    {
        // Only messages typed 3/3 with a playerIndex below 6 are shown, which also keeps the array
        // reads in range; everything else is ignored.
        if (type1 == 3 && type2 == 3 && playerIndex < lbChat.Length)
        {
            Debug.Log("短语聊天playerIndex:"+playerIndex+" str:"+str);
            lbChat[playerIndex].text = str;
            ShowBubble(playerIndex);
            // Each player's bubble has its own hide timer; a new phrase restarts only that one.
            if (hideBubble[playerIndex] != null) StopCoroutine(hideBubble[playerIndex]);
            hideBubble[playerIndex] = StartCoroutine(AutoHideBubble(playerIndex));
        }
    }
    /// <summary>
    /// 显示气泡
    /// </summary>
    /// <param name="playerIndex">发送短语聊天的玩家索引</param>
    void ShowBubble(byte playerIndex)
    {
        objChatBubble[playerIndex].SetActive(true);
    }
    /// <summary>
    /// 隐藏气泡
    /// </summary>
    /// <param name="playerIndex"></param>
    void HideBubble(byte playerIndex)
    {
        objChatBubble[playerIndex].SetActive(false);
    }

    IEnumerator AutoHideBubble(byte playerIndex)
    {
		yield return new WaitForSeconds (autoHideTime);
        HideBubble(playerIndex);
    }
    /// <summary>
    /// 解析XML
    /// </summary>
    void ParseChatXml()
    {
		// Each child of the QuickChat root adds its inner text as one phrase, in document order;
		// the foreach casts every child to XmlElement, so a non-element child such as a comment
		// makes the cast throw.
		XmlNodeList mXmlNodeList = xml.SelectSingleNode("QuickChat").ChildNodes;
        foreach (XmlElement element in mXmlNodeList)
        {
            lsChat.Add(element.InnerText);
        }
    }
    /// <summary>
    /// 显示短语聊天面板
    /// </summary> 
	public void ShowChatPanel(){
		isShow = true;
		CancelInvoke("HidePanel");
		// The button slides to hideBtnPosition while the panel tweens forward, and HideChatPanel
		// moves it back to normalBtnPosition.
		iTween.moveTo (btnQuickChat, 0.2f, 0f, hideBtnPosition);
		tpChatPanel.PlayForward ();
        // The panel object is reactivated after the tween starts because HidePanel may have turned
        // it off, and an inactive panel would not show the tween.
        ShowPanel();
	}
    /// <summary>
    /// 隐藏短语聊天面板
    /// </summary>
    public void HideChatPanel()
    {
        isShow = false;
        iTween.moveTo(btnQuickChat, 0.2f, 0f, normalBtnPosition);
        tpChatPanel.PlayReverse();
        // The delay lets the reverse tween play before the panel is turned off; a ShowChatPanel
        // within 0.5 s cancels this pending call.
        Invoke("HidePanel", 0.5f);
    }
    //隐藏短语聊天按钮（为了避免动态文字作用到按钮上）
    public void HideBtnChat()
    {
        btnQuickChat.SetActive(false);
    }
    //显示短语聊天按钮
    public void ShowBtnChat()
    {
        btnQuickChat.SetActive(true);
    }

    void HidePanel()
    {
        tpChatPanel.gameObject.SetActive(false);
    }
    void ShowPanel()
    {
        tpChatPanel.gameObject.SetActive(true);
    }
}
