/*
 * Runs a two-tab panel of game-record and chat text lists. Start registers the first instance as
 * Self, finds the chat, pai and title children, and opens the pai tab. showChatWin and showPaiWin
 * switch which child and which title sprite are active. addPaiRecord and Desk_Chat add lines,
 * using player nicknames from Desk.Players. sendChatMsg sends the input text through MessageLogic,
 * and GetPaiValRes builds a "{:…:}" token for a card value.
 */
using UnityEngine;
using System;

/// <summary>
/// 牌局、聊天记录管理
/// </summary>
public class RecordManager : MonoBehaviour {
    public UITextList paiTextList;
    public UIScrollBar paiScroll;

    public UITextList chatTextList;
    public UIScrollBar chatScroll;

    public UIInput chatInput;

    /// <summary>
    /// Hides the inherited transform property; it stays null until Start copies base.transform into
    /// it.
    /// </summary>
    private Transform transform = null;
    private Transform chatTran = null;
    private Transform paiTran = null;
    private Transform titleTran = null;

    private UISprite chatTitle = null;
    private UISprite paiTitle = null;

    static RecordManager self = null;
    public static RecordManager Self
    {
        get { return self; }
    }

	// Use this for initialization
	void Start () {
        // The first instance to start becomes Self; later ones keep running but are not
        // registered.
        if(null == self)
        {
            self = this;
        }
        
        transform = base.transform;
        chatTran = transform.FindChild("chat");
        paiTran = transform.FindChild("pai");
        titleTran = transform.FindChild("title");

        this.showPaiWin();
	}

    public void showChatWin()
    {
        chatTran.gameObject.SetActive(true);
        paiTran.gameObject.SetActive(false);
        // Title sprites are looked up on the first tab switch and then cached; both methods fetch
        // both, so either one may run first.
        if (null == chatTitle)
        {
            chatTitle = titleTran.FindChild("chatTitle").GetComponent<UISprite>();
        }
        if (null == paiTitle)
        {
            paiTitle = titleTran.FindChild("paiTitle").GetComponent<UISprite>();
        }
        chatTitle.enabled = true;
        paiTitle.enabled = false;
    }

    public void showPaiWin()
    {
        chatTran.gameObject.SetActive(false);
        paiTran.gameObject.SetActive(true);
        if (null == chatTitle)
        {
            chatTitle = titleTran.FindChild("chatTitle").GetComponent<UISprite>();
        }
        if (null == paiTitle)
        {
            paiTitle = titleTran.FindChild("paiTitle").GetComponent<UISprite>();
        }
        chatTitle.enabled = false;
        paiTitle.enabled = true;
    }

    public void addPaiRecord(byte playerindex, string message)
    {
        if (null != message)
        {
            string timeStr = DateTime.Now.ToString("HH:mm");
            // A byte is never negative, so the check selects indices 0-5: the message is then used
            // as a format string with {0} filled by the nickname, trimmed of trailing NULs. Any
            // other index, for example 255, gets a green "[HH:mm]:" prefix in NGUI color markup
            // instead.
            if (playerindex >= 0 && playerindex < 6)
            {
                string playerNickName = Desk.Players[playerindex].Nick.TrimEnd('\0');
                message = string.Format(message, playerNickName);
            }
            else
            {
                message = "[58cf64][" + timeStr + "]:[-]" + message;
            }
            paiTextList.Add(message);
        }
    }

    /// <summary>
    /// Suit 1 gives F, suit 2 gives M, and every other suit gives T; suits 1 and 4, and any unknown
    /// suit, count as red. For example, low bits 1 with suit 1 give GetPaiVal 14, and 14 % 13 = 1,
    /// which produces "{:1HongF:}".
    /// </summary>
    private string GetPaiValRes(int realVal)
    {
        byte hua = GetHuaSe(realVal);
        byte val = GetPaiVal(realVal);

        bool isHongTao = true;
        string urlPaiVal = "T";
        if (hua == 1)
        {
            urlPaiVal = "F";
        }
        else if (hua == 2)
        {
            urlPaiVal = "M";
            isHongTao = false;
        }
        else if (hua == 4)
        {
            urlPaiVal = "T";
        }
        else if (hua == 8)
        {
            urlPaiVal = "T";
            isHongTao = false;
        }

        if (val == 11)
        {
            if (isHongTao)
            {
                urlPaiVal = "JHong" + urlPaiVal;
            }
            else
            {
                urlPaiVal = "JHei" + urlPaiVal;
            }
        }
        else if (val == 12)
        {
            if (isHongTao)
            {
                urlPaiVal = "QHong" + urlPaiVal;
            }
            else
            {
                urlPaiVal = "QHei" + urlPaiVal;
            }
        }
        else if (val == 13)
        {
            if (isHongTao)
            {
                urlPaiVal = "KHong" + urlPaiVal;
            }
            else
            {
                urlPaiVal = "KHei" + urlPaiVal;
            }
        }
        else
        {
            if (isHongTao)
            {
                urlPaiVal = (val % 13).ToString() + "Hong" + urlPaiVal;
            }
            else
            {
                urlPaiVal = (val % 13).ToString() + "Hei" + urlPaiVal;
            }
        }
        return "{:" + urlPaiVal + ":}";
    }

    //获取花色
    byte GetHuaSe(int realVal)
    {
        return (byte)((realVal >> 5) & 0x000f);
    }

    //获取牌值
    byte GetPaiVal(int realVal)
    {
        // Maps 0xF to 2 and 1 to 0xE (14), whereas Pk.Paival maps 0xE to 1.
        if ((byte)(realVal & 0x1F) == 0xF)
        {
            return 0x2;
        }
        if ((byte)(realVal & 0x1F) == 0x1)
        {
            return 0xE;
        }
        return (byte)(realVal & 0x1F);
    }

    /// <summary>
    /// 发送聊天消息
    /// </summary>
    public void sendChatMsg()
    {
        string str = chatInput.value;
        // Only non-empty text is sent, using fixed arguments 3 and 1, and the input is cleared
        // afterwards.
        if(string.Empty != str)
        {
            MessageLogic.SendMsg_3_10(3, 1, str);
            chatInput.value = string.Empty;
        }
    }

    /// <summary>
    ///  聊天信息返回
    /// </summary>
    private void Desk_Chat(int type, int type2, int frmId, byte playindex, string msg)
    {
        Debug.Log(" type:" + type + " Desk_Chat:" + msg);
        // Only type 3 messages are shown; the local player at index 0 gets a green name.
        if (type == 3)
        {
            string playerNickName = Desk.Players[playindex].Nick.TrimEnd('\0');
            Debug.Log(playerNickName + ":" + msg);
            string colorStr = string.Empty;
            if (playindex == 0)
            {
                colorStr = "[58cf64]";
            }
            string message = colorStr + "[" + playerNickName + "][-]:" + msg;
            this.chatTextList.Add(message);
        }
    }
}
