/*
 * Recharge prompt that offers to bind an agent before paying for a shop item. Show stores the
 * chosen UIShop.RechageGoodItem and fills the price and coin labels. The bind button opens
 * UIBindAgent2. The skip button, and a successful bind reported back by UIBindAgent2, both call
 * HeadToPurchase, which pays for the stored item through GameBridge and hides this panel. Start
 * caches the children and hides the panel, so it stays inactive until Show.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UIBindAgent:MonoBehaviour
{
	/// <summary>
	/// Set in the constructor so UIBindAgent2 can call HeadToPurchase on the current instance.
	/// </summary>
	public static UIBindAgent Self;

    private GameObject closeGo;
    private GameObject content1Go;
    private GameObject bindButtonGo;
    private GameObject skipButtonGo;

    private UILabel rmbLabel;
    private UILabel coinLabel;
    private UILabel awardCoinLabel;

    /// <summary>
    /// Set by Show and read by every payment path, so Show must run before any purchase.
    /// </summary>
    private UIShop.RechageGoodItem mItem;

    private bool isInit = false;

    private UIBindAgent()
    {
        Self = this;
    }

    // Use this for initialization
    public void Start()
    {
        // Guards against a second Start call adding the listeners again.
        if (!isInit)
        {
            isInit = true;
            closeGo = transform.Find("BtnClose").gameObject;
            content1Go = transform.Find("Content1").gameObject;
            bindButtonGo = transform.Find("Content1/BindButton").gameObject;
            skipButtonGo = transform.Find("Content1/SkipButton").gameObject;
            rmbLabel = transform.Find("Content1/Content/rmb").GetComponent<UILabel>();
            coinLabel = transform.Find("Content1/Content/coin0").GetComponent<UILabel>();
            awardCoinLabel = transform.Find("Content1/Content/coin1").GetComponent<UILabel>();

            UIEventListener.Get(closeGo).onClick = OnClick;
            UIEventListener.Get(bindButtonGo).onClick = OnClick;
            UIEventListener.Get(skipButtonGo).onClick = OnClick;

            Hide();
        }
    }

    /// <summary>
    /// One handler serves all three buttons and dispatches on which GameObject was clicked.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go == closeGo)
        {
            SoundHelper.Self.PlayOneShot("btnclick",SoundType.uiSound);
            Hide();
        }
        else if(go==bindButtonGo)
        {
            SoundHelper.Self.PlayOneShot("btnclick",SoundType.uiSound);
            // This panel stays active behind UIBindAgent2 and keeps mItem until UIBindAgent2
            // reports success through HeadToPurchase.
            UIBindAgent2.Self.Show();
        }
        else if(go==skipButtonGo)
        {
            SoundHelper.Self.PlayOneShot("btnclick",SoundType.uiSound);
            HeadToPurchase();
        }
    }

    /// <summary>
    /// Builds the same signed form as the other bind panels, but takes its timestamp from
    /// GetCurrentUnixTimestampSeconds. Only code "10000" acts: it stores the agent ID, starts
    /// payment for mItem and hides the panel. Other codes only pick a message string.
    /// </summary>
    private IEnumerator RequestBindRecommendUser(string agentid)
    {
        var gameid = GameConfig.GameId;
        var uid = GameSDK.GetUid(MessageLogic.MyGameInfo.userid);
        var timestamp = (int)GameSDK.GetCurrentUnixTimestampSeconds();
        var md5Par = uid + agentid + gameid + timestamp + GameConfig.Md5Key;
        var sign = GameSDK.Md5(md5Par);
        var form = new WWWForm();
        form.AddField("gameid", gameid);
        form.AddField("username", uid);
        form.AddField("agentid", agentid);
        form.AddField("timestamp", timestamp);
        form.AddField("sign", sign);
        var www = new WWW(GameConfig.URL_INSERT_AGENT, form);
        yield return www;
        string msg = "绑定失败！";
        if (string.IsNullOrEmpty(www.error))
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
                        msg = "绑定成功！";
                        // int.Parse requires the agent ID to be all digits and within int range.
                        MessageLogic.MyGameInfo.agentId = int.Parse(agentid);
                        GameBridge.Instance.Pay(mItem.id,mItem.productId);
                        Hide();
                        break;
                    //保存代理ID信息失败
                    case "10001":
                        msg = "绑定失败！";
                        break;
                    //您已经绑定代理了
                    case "30001":
                        msg = "您已经绑定代理了！";
                        break;
                    //您输入的代理ID不存在
                    case "30002":
                        msg = "未查询到您输入的代理ID，请重新输入！";
                        break;
                    default:
                        msg = "绑定失败！";
                        break;
                }
            }
        }
        
    }

    /// <summary>
    /// Shows a tip for five seconds, longer than UIAgent's two.
    /// </summary>
    private IEnumerator showTips(UILabel label, string msg)
    {
        label.text = msg;
        label.gameObject.SetActive(true);
        yield return new WaitForSeconds(5f);
        label.gameObject.SetActive(false);
    }

    void Hide()
    {
        // Stopping coroutines first cancels any pending request or tip timer before the panel goes
        // inactive.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The price is divided by 100 with integer division, so the remainder is dropped. For example,
    /// a price of 648 displays as "¥6 =".
    /// </summary>
    public void Show(UIShop.RechageGoodItem item)
    {
        gameObject.SetActive(true);
        mItem = item;
        int price = item.price;
        int diamond = item.diamond;
        int zengSong = item.zengSong;
        rmbLabel.text=string.Format("¥{0} =",price/100);
        coinLabel.text=diamond.ToString();
        awardCoinLabel.text=zengSong.ToString();
    }

    /// <summary>
    /// Public so UIBindAgent2 can finish the flow after a successful bind. It pays for the item
    /// stored by Show and then closes this panel.
    /// </summary>
    public void HeadToPurchase()
    {
        GameBridge.Instance.Pay(mItem.id,mItem.productId);
        Hide();
    }
}
