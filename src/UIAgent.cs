/*
 * Lets the player bind an agent ID and, once bound, shows the agent's WeChat and QQ contact
 * details. Start caches child widgets, wires the back and bind buttons, and hides the panel. Show
 * refreshes the controls from MessageLogic.MyGameInfo.agentId. When an ID is already stored, it
 * also queries the agent-info URL to choose between the bound and unbound views. Submitting posts
 * a signed form to the insert-agent URL and maps the returned data.code to a two-second tip. Hide
 * stops every coroutine on this behaviour, so pending requests and tip timers are dropped when the
 * panel closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UIAgent : MonoBehaviour
{
    /// <summary>
    /// Set in the constructor, so other scripts reach the most recently created instance without a
    /// scene lookup.
    /// </summary>
    public static UIAgent Self;
    private LoadWaitMsg _UILoadWait;
    private UILabel lbBindTip;
    private UILabel lbBindError;
    private UILabel lbBindedId;
    private UILabel lbWechat;
    private UILabel lbQQ;

    private GameObject objBindPanel;
    private GameObject objBinded;
    private GameObject objNotBind;
    private GameObject btnBind;
    private GameObject btnBinded;

    private GameObject objDesc1;
    private GameObject objDesc2;

    private UIInput ipAgent;
    private UIInput ipName;
    private UIInput ipMobile;
    private UIInput ipIdcard;
    private UIInput ipWechat;
    private UIInput ipQQ;
    private UIInput ipDesc;

    private bool isInit = false;

    /// <summary>
    /// Unity creates the component itself; this constructor only publishes the instance in Self.
    /// </summary>
    private UIAgent()
    {
        Self = this;
    }

    // Use this for initialization
    public void Start()
    {
        // Guards against a second Start call adding listeners again and finding the children
        // again.
        if (!isInit)
        {
            isInit = true;
            InitTab();
            InitBindContent();
            // Hide below calls _UILoadWait.HideUI and touches lbBindError, so both this and
            // InitBindContent must run before it.
            _UILoadWait = transform.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
            _UILoadWait.Init();
            Hide();
        }
    }

    /// <summary>
    /// Looks up every widget by a fixed path under "bindContent". If a child in the prefab is
    /// renamed, Find returns null and the gameObject or GetComponent access that follows throws.
    /// Only btnBind gets a click handler; btnBinded is only shown or hidden.
    /// </summary>
    private void InitBindContent()
    {
        var content = transform.FindChild("bindContent");
        objBindPanel = content.gameObject;
        objDesc1=content.Find("NotBind/desc").gameObject;
        objDesc2=content.Find("NotBind/desc2").gameObject;
        objBinded = content.Find("Binded").gameObject;
        objNotBind = content.Find("NotBind").gameObject;
        lbBindedId = content.Find("Binded/Bg/LabelBinded/Label").GetComponent<UILabel>();
        lbWechat = content.Find("Binded/Bg2/LabelWeChat/Label").GetComponent<UILabel>();
        lbQQ = content.Find("Binded/Bg2/LabelQQ/Label").GetComponent<UILabel>();
        lbBindTip = content.FindChild("tip").GetComponent<UILabel>();
        lbBindError = content.FindChild("errorLabel").GetComponent<UILabel>();
        ipAgent = content.FindChild("NotBind/Input").GetComponent<UIInput>();
        btnBind = content.FindChild("BtnNowBind").gameObject;
        btnBinded = content.FindChild("BtnBinded").gameObject;

        UIEventListener.Get(btnBind).onClick = SubmitBindAgentId;
        // The bind content starts inactive; ShowBlindPanel activates it each time the panel is
        // shown.
        content.gameObject.SetActive(false);
    }

    private void InitTab()
    {
        var tabBind = transform.FindChild("backBtn").gameObject;
        UIEventListener.Get(tabBind).onClick = CloseAgentPanel;
    }

    /// <summary>
    /// Must be called after Start has cached the widgets. The two description objects are mutually
    /// exclusive, chosen by GameConfig.ActiveApplePay.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        ShowBlindPanel();
        objDesc1.SetActive(!GameConfig.ActiveApplePay);
        objDesc2.SetActive(GameConfig.ActiveApplePay);
    }

    public void Hide()
    {
        // Cancels GetAgentInfo, any pending submit and tip timers. Because a cancelled tip can no
        // longer hide its own label, the error label is hidden explicitly next.
        StopAllCoroutines();
        _UILoadWait.HideUI();
        lbBindError.gameObject.SetActive(false);
        transform.gameObject.SetActive(false);
    }

    private void CloseAgentPanel(GameObject obj)
    {
        Hide();
    }

    /// <summary>
    /// Prefills the agent input. Show calls UpdateBindState, which overwrites ipAgent.value, so a
    /// value set before Show is replaced.
    /// </summary>
    public void SetAgentId(string s)
    {
        ipAgent.Set(s, true);
    }


    void ShowBlindPanel()
    {
        UpdateBindState();
        if (objBindPanel.activeSelf) return;
        objBindPanel.SetActive(true);
    }

    /// <summary>
    /// An agentId of 0 means no agent is bound. For 0, the input's collider is enabled so it can be
    /// edited, the text is cleared and only the bind button shows. For 12345, the input is locked
    /// showing "12345", only the bound button shows and GetAgentInfo starts. objNotBind is always
    /// activated here; GetAgentInfo may switch it off afterwards.
    /// </summary>
    void UpdateBindState()
    {
        print("UpdateBindState");
        long agentId = MessageLogic.MyGameInfo.agentId;
        ipAgent.GetComponent<BoxCollider>().enabled = agentId == 0;
        ipAgent.value = agentId != 0 ? agentId.ToString() : string.Empty;
        btnBinded.SetActive((agentId != 0));
        btnBind.SetActive(agentId == 0);
        objNotBind.SetActive(true);
        if (agentId != 0)
        {
            StartCoroutine(GetAgentInfo());
        }
    }

    void SubmitBindAgentId(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick",SoundType.uiSound);

        var agentid = ipAgent.value;
        // Only emptiness and a minimum length of 5 are checked before sending; the text itself
        // goes into the form as typed.
        if (string.IsNullOrEmpty(agentid))
        {
            StartCoroutine(ShowTips(lbBindError, "代理ID不能为空"));
            return;
        }
        if (agentid.Length < 5)
        {
            StartCoroutine(ShowTips(lbBindError, "请填写正确的代理ID"));
            return;
        }

        // The waiting overlay stays up until SubmitBindAgentIE hides it when the request returns.
        _UILoadWait.ShowWaitingMsg(string.Empty, 15, null);
        var uid = GameSDK.GetUid(MessageLogic.MyGameInfo.userid);
        var timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        var game_id = GameConfig.GameId;
        // The MD5 input is uid, agent ID, game ID, timestamp and key concatenated as strings in
        // that order. UIBindAgent and UIBindAgent2 build the same string, so a change here alone
        // makes this signature differ from theirs. The key is never sent; only the timestamp and
        // the hash are.
        var md5Par = uid + agentid + game_id + timestamp + GameConfig.Md5Key;
        var sign = GameSDK.Md5(md5Par);
        var form = new WWWForm();
        form.AddField("gameid", game_id);
        form.AddField("username", uid);
        form.AddField("agentid", agentid);
        form.AddField("timestamp", timestamp);
        form.AddField("sign", sign);
        StartCoroutine(SubmitBindAgentIE(GameConfig.URL_INSERT_AGENT, form));
    }

    /// <summary>
    /// Waits for the POST to finish, then hides the overlay. A transport error or a body without
    /// "data" shows the generic failure tip. Otherwise the string in data.code picks the tip, and
    /// any unknown code falls to the generic failure.
    /// </summary>
    private IEnumerator SubmitBindAgentIE(string url, WWWForm form)
    {
        var www = new WWW(url, form);
        yield return www;
        Debug.Log("SubmitAgent result=" + www.text);
        _UILoadWait.HideUI();
        if (!string.IsNullOrEmpty(www.error))
        {
            StartCoroutine(ShowTips(lbBindError, "绑定失败！"));
        }
        else
        {
            var json = JsonMapper.ToObject(www.text);
            if (GameSDK.Has(json, "data"))
            {
                var data = json["data"];
                var code = data["code"].ToString();
                switch (code)
                {
                    //成功
                    case "10000":
                        StartCoroutine(ShowTips(lbBindError, "绑定成功！"));
                        // The typed ID is stored in the long agentId through int.Parse, so it must
                        // be all digits and fit in an int.
                        MessageLogic.MyGameInfo.agentId = int.Parse(ipAgent.value);
                        // The re-run now sees a nonzero agentId. It locks the input and starts
                        // GetAgentInfo to fill in the bound view.
                        UpdateBindState();
                        MessageLogic.SendMsg_2_109();
                        break;
                    //保存代理ID信息失败
                    case "10001":
                        StartCoroutine(ShowTips(lbBindError, "绑定失败！"));
                        break;
                    //您已经绑定代理了
                    case "30001":
                        StartCoroutine(ShowTips(lbBindError, "您已经绑定代理了！"));
                        break;
                    //您输入的代理ID不存在
                    case "30002":
                        StartCoroutine(ShowTips(lbBindError, "未查询到您输入的代理ID，请重新输入！"));
                        break;
                    default:
                        StartCoroutine(ShowTips(lbBindError, "绑定失败！"));
                        break;
                }
            }
            else
            {
                StartCoroutine(ShowTips(lbBindError, "绑定失败！"));
            }
        }
    }

    /// <summary>
    /// Signs the MD5 of uid, game ID, timestamp and key, an order different from the submit
    /// signature. It sends them as a GET query escaped with Uri.EscapeUriString. The views change
    /// only when there is no error, the body is non-empty, result is 200 and data has entries.
    /// Otherwise they stay as UpdateBindState left them.
    /// </summary>
    private IEnumerator GetAgentInfo()
    {
        var timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        var key = timestamp + GameConfig.Md5Key;
        // This uid comes from Desk.Me.Uid, while the bind form uses GameSDK.GetUid on
        // MessageLogic.MyGameInfo.userid.
        var uid = Desk.Me.Uid.ToString();
        var sign = GameSDK.Md5(uid + GameConfig.GameId + key);
        var url = GameConfig.URL_GetAgent + "?uid=" + uid + "&timestamp=" + timestamp + "&gameid=" + GameConfig.GameId + "&sign=" + sign;
        Debug.Log("获取代理信息 url:" + url);
        var www = new WWW(Uri.EscapeUriString(url));
        yield return www;
        Debug.Log("获取代理信息 ret:" + www.text);

        if (www.error == null)
        {
            if (!string.IsNullOrEmpty(www.text))
            {
                var jsdArray = JsonMapper.ToObject(www.text);
                var resultCode = jsdArray["result"];
                // The null check keeps a response without "result" from reaching int.Parse.
                if (resultCode != null && int.Parse(resultCode.ToString()) == 200)
                {
                    var data = jsdArray["data"];
                    if (data.Count > 0)
                    {
                        var pcode = (string)data["pcode"];
                        // A pcode of "0" shows the unbound view even when the locally stored
                        // agentId is nonzero.
                        if (pcode == "0")//非代理绑定状态
                        {
                            objNotBind.SetActive(true);
                            objBinded.SetActive(false);
                        }
                        else
                        {
                            // Defaults of empty strings leave the labels blank when keys are
                            // absent. An empty isShow differs from "0", so the bound view is
                            // shown.
                            var isShow = string.Empty;
                            var weixin = string.Empty;
                            var qq = string.Empty;
                            if (GameSDK.Has(data, "isshow")) isShow = (string)data["isshow"];
                            if (GameSDK.Has(data, "isshow")) weixin = (string)data["weixin"];
                            if (GameSDK.Has(data, "isshow")) qq = (string)data["qq"];
                            lbWechat.text = weixin;
                            lbQQ.text = qq;
                            lbBindedId.text = pcode;
                            // When isshow is "0", the contact details are hidden and the unbound
                            // view stays visible, although the labels above are already filled in.
                            objNotBind.SetActive(isShow == "0");
                            objBinded.SetActive(isShow != "0");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the six application inputs to empty strings.
    /// </summary>
    private void UpdateApplyState()
    {
        ipName.value = string.Empty;
        ipMobile.value = string.Empty;
        ipIdcard.value = string.Empty;
        ipWechat.value = string.Empty;
        ipQQ.value = string.Empty;
        ipDesc.value = string.Empty;
    }

    /// <summary>
    /// Each call runs its own two-second timer. If tips are shown at 0 s and at 1.5 s, the first
    /// timer hides the label at 2 s, so the second message is visible for only 0.5 s.
    /// </summary>
    private IEnumerator ShowTips(UILabel label, string msg)
    {
        label.text = msg;
        label.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        label.gameObject.SetActive(false);
    }
}
