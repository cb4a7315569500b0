/*
 * Agent-ID entry dialog opened from UIBindAgent's bind button. Submitting posts the same signed
 * form that UIAgent uses to the insert-agent URL. On code "10000" it stores the agent ID locally
 * and calls UIBindAgent.HeadToPurchase, so payment continues, then hides itself. Other results
 * show a five-second tip. Start caches the widgets and hides the dialog, so it stays inactive
 * until Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UIBindAgent2 : MonoBehaviour
{
    /// <summary>
    /// Set in the constructor so UIBindAgent can open the dialog through Self.Show.
    /// </summary>
    public static UIBindAgent2 Self;

    private GameObject btnReturn;
    private GameObject btnBind;
    private GameObject btnClose;

    private UIInput ipAgent;
    private UILabel lbBindError;

    private LoadWaitMsg _UILoadWait;

    private UIBindAgent2()
    {
        Self = this;
    }

    /// <summary>
    /// Hide at the end needs lbBindError, which is found earlier in this method.
    /// </summary>
    void Start()
    {
        btnReturn = transform.Find("BtnReturn").gameObject;
        btnBind = transform.Find("BtnBind").gameObject;
        btnClose = transform.Find("BtnClose").gameObject;

        _UILoadWait = transform.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
        _UILoadWait.Init();

        lbBindError = transform.FindChild("Center/errorLabel").GetComponent<UILabel>();
        lbBindError.gameObject.SetActive(false);
        ipAgent = transform.FindChild("Center/Input").GetComponent<UIInput>();

        UIEventListener.Get(btnReturn).onClick = OnClick;
        UIEventListener.Get(btnBind).onClick = OnClick;
        UIEventListener.Get(btnClose).onClick = OnClick;

        Hide();
    }

    void OnClick(GameObject go)
    {
        // Return and close both just hide the dialog; neither continues to payment.
        if (go == btnReturn || go == btnClose)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            Hide();
        }
        else if (go == btnBind)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            SubmitBindAgentId();
        }
    }

    /// <summary>
    /// In Unity, deactivating the GameObject also stops its running coroutines, so hiding ends any
    /// pending request and tip timer.
    /// </summary>
    public void Hide()
    {
        lbBindError.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    void SubmitBindAgentId()
    {
        var agentid = ipAgent.value;
        // An empty input returns without a tip, and unlike UIAgent there is no minimum-length
        // check.
        if(string.IsNullOrEmpty(agentid))
        {
            //首次还是不提示了
            return;
        }
        // SubmitBindAgentIE hides this overlay once the request returns.
        _UILoadWait.ShowWaitingMsg(string.Empty, 15, null);
        var uid = GameSDK.GetUid(MessageLogic.MyGameInfo.userid);
        var timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        var game_id = GameConfig.GameId;
        // The signature string uses the same concatenation order as UIAgent's submit.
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
    /// The flow matches UIAgent's submit coroutine except on success. There it hands off to
    /// BindCallback instead of refreshing a bound view.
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
                        // int.Parse requires the typed ID to be all digits and within int range.
                        MessageLogic.MyGameInfo.agentId = int.Parse(ipAgent.value);
                        BindCallback();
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
    /// HeadToPurchase starts payment for the item that UIBindAgent is holding and hides that panel;
    /// this dialog then hides as well.
    /// </summary>
    void BindCallback()
    {
        UIBindAgent.Self.HeadToPurchase();
        Hide();
    }

    /// <summary>
    /// Shows a tip for five seconds, then hides it.
    /// </summary>
    private IEnumerator ShowTips(UILabel label, string msg)
    {
        label.text = msg;
        label.gameObject.SetActive(true);
        yield return new WaitForSeconds(5f);
        label.gameObject.SetActive(false);
    }
}
