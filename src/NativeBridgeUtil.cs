/*
 * Bridges the game to the native CommSDK component for WeChat authorization, sharing and payment,
 * and to the HTTP requests that turn those results into a game login or a payment order. Authorize
 * starts a login, and OnWechatResponse routes each SDK reply by its action type. A successful
 * authorization becomes a WechatAuthInfo and starts a login request on a primary host, with a
 * timed watchdog and at most one retry on a backup host before the user is asked to retry or exit.
 * Payment shows a 30-second loading box and then posts a signed order request whose reply is
 * passed back to the SDK. csdk exists only after Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;

public class NativeBridgeUtil : MonoBehaviour
{

    /// <summary>
    /// Awake fills this slot with the first instance only, so later instances leave Self pointing
    /// at the first one.
    /// </summary>
    static NativeBridgeUtil self = null;
    com.fendevo.unity3d.CommSDK csdk;
    /// <summary>
    /// This is set only when the login server answers with result 200; LoginAgain reads it after
    /// waitTime to decide whether to fall back.
    /// </summary>
    bool isLoginSuccess;
    /// <summary>
    /// This limits the backup host to one attempt per Login2 call, and Login2 resets it.
    /// </summary>
    bool hasTriedBackupHost;
    static ExeFunction kg;



    /// <summary>
    /// ios 内购实现
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    static extern void purchase(string productId, string userId);

    public static NativeBridgeUtil Self
    {
        get
        {
            return self;
        }
    }

    void Awake()
    {
        if (null == self)
        {
            self = this;
        }
    }

    void Start()
    {
        // The SDK component is added and wired up here, so every method that uses csdk needs Start
        // to have run; responseHandler is the single entry point for all SDK replies.
        csdk = this.gameObject.AddComponent<com.fendevo.unity3d.CommSDK>();
        csdk.Init();
        csdk.responseHandler = OnWechatResponse;
    }



    /// <summary>
    /// 微信登录
    /// </summary>
    public void WeChatLogin()
    {
        Debug.Log("微信授权登录");
        csdk.Authorize();

    }

    public bool WeChatIsInstalled()
    {
        return csdk.WeChatIsInstalled();
    }

    public void RecieveWechatToken(string token)
    {
        // The token is stored under the key that CheckAuthorized looks for; without it,
        // CheckAuthorized asks for a new authorization.
        PlayerPrefs.SetString("WeChatToken", token);
    }


    public IEnumerator CheckAuthorized()
    {
        string access_token = string.Empty;
        string openId = PlayerPrefs.GetString("LoginOpenId");

        // A missing token or a missing stored open id sends the user through Authorize again and
        // ends the coroutine; the login request is what writes the open id key.
        if (PlayerPrefs.HasKey("WeChatToken"))
        {
            access_token = PlayerPrefs.GetString("WeChatToken");
        }
        else
        {
            //授权
            csdk.Authorize();
            yield break;
        }

        if (PlayerPrefs.HasKey("LoginOpenId"))
        {
            openId = PlayerPrefs.GetString("LoginOpenId");
        }
        else
        {
            //授权
            csdk.Authorize();
            yield break;
        }
    }

    /// <summary>
    /// 邀请微信好友
    /// </summary>
    /// <param name="text"></param>
    /// <param name="tablekey"></param>
    public void InviteWxFriends(string text, string tablekey)
    {
        print("邀请微信玩家  tablekey: " + tablekey);
        com.fendevo.unity3d.ShareContent c = new com.fendevo.unity3d.ShareContent();
        c.SetText(text);
        c.SetImageUrl(GameConfig.URL_SHARE_ICON);
        c.SetTitle(GameConfig.GameName + "【房间号：" + tablekey + "】");
        // The room key goes both into the title and into the TableKey query parameter of the
        // download link, so key 123456 gives URL_SHARE_DOWNLOAD + "?TableKey=123456".
        c.SetUrl(GameConfig.URL_SHARE_DOWNLOAD + "?TableKey=" + tablekey);
        c.SetShareType(com.fendevo.unity3d.WeShareType.Web);
        csdk.ShareContent(com.fendevo.unity3d.PlatformType.WeChat, c);
    }

    /// <summary>
    /// 分享广告信息
    /// </summary>
    /// <param name="type">微信-WeChat | 朋友圈-WeChatMoments</param>
    public void ShareAdToWx(com.fendevo.unity3d.PlatformType type)
    {
        print("分享广告信息");
        com.fendevo.unity3d.ShareContent c = new com.fendevo.unity3d.ShareContent();
        c.SetText("激情三公，随时随地约上三五好友玩起来！亲，大家都在玩，就等你了！");
        c.SetImagePath(GameConfig.URL_SHARE_ICON);
        c.SetTitle(GameConfig.GameName);
        c.SetUrl(GameConfig.URL_SHARE_DOWNLOAD);
        c.SetShareType(com.fendevo.unity3d.WeShareType.Web);

        csdk.ShareContent(type, c);
    }



    /// <summary>
    /// 分享图片
    /// </summary>
    /// <param name="imgPath"></param>
    public void ShareImgToWx(string imgPath)
    {
        print("分享图片" + imgPath);
        com.fendevo.unity3d.ShareContent c = new com.fendevo.unity3d.ShareContent();
        c.SetText("我的战绩");
        c.SetImagePath(imgPath);
        c.SetTitle(GameConfig.GameName);
        c.SetUrl(GameConfig.URL_SHARE_DOWNLOAD);
        // This share uses the Image type, while the other share methods use the Web type.
        c.SetShareType(com.fendevo.unity3d.WeShareType.Image);

        csdk.ShareContent(com.fendevo.unity3d.PlatformType.WeChat, c);
    }

    /// <summary>
    /// 文字分享信息
    /// </summary>
    /// <param name="type">微信-WeChat | 朋友圈-WeChatMoments</param>
    public void ShareTextToWx(com.fendevo.unity3d.PlatformType type)
    {
        print("分享文字");
        com.fendevo.unity3d.ShareContent c = new com.fendevo.unity3d.ShareContent();
        c.SetText("激情三公，随时随地约上三五好友玩起来！亲，大家都在玩，就等你了！");
        c.SetImagePath(GameConfig.URL_SHARE_ICON);
        c.SetTitle(GameConfig.GameName);
        c.SetUrl(GameConfig.URL_SHARE_DOWNLOAD);
        c.SetShareType(com.fendevo.unity3d.WeShareType.Web);
        csdk.ShareContent(type, c);
    }

    /// <summary>
    /// 微信支付
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="productId"></param>
    public void ShoppingWxPay(int itemId, string productId)
    {
        GameBridge.Instance.IsLoadThirdCode = true;
        bool isUseApplePay = GameConfig.ActiveApplePay;

        // After 30 seconds the loading box calls RequestOrderTimeOut; RequestWxPayOrder hides the
        // box itself when its reply arrives.
        UILoading.ShowMsgTimer("请稍候...", 30, RequestOrderTimeOut);
        // Pay_Type 2 takes the third-party token route; any other value requests a WeChat order
        // directly.
        if (GameConfig.Pay_Type == 2)
        {
            StartCoroutine(GetOrderThirdPayToken(itemId));
        }
        else
            StartCoroutine(RequestWxPayOrder(itemId));
    }


    private void RequestOrderTimeOut()
    {
        UILoading.Hide();
        MessageLogic.SendMsg_2_109();
    }


    /// <summary>
    /// 微信回调
    /// </summary>
    /// <param name="reqID"></param>
    /// <param name="type"></param>
    /// <param name="state"></param>
    /// <param name="data"></param>
    private void OnWechatResponse(int reqID, com.fendevo.unity3d.WeActionType type, com.fendevo.unity3d.WeRespState state, Hashtable data)
    {

        Debug.Log("OnWechatResponse: reqid=" + reqID + ",action=" + type + ",state=" + state);

        // Replies are routed by action type; any type other than authorize, share or pay is
        // ignored.
        if (com.fendevo.unity3d.WeActionType.Authorize == type)
        {
            OnAuthorizedHandler(reqID, state, data);
        }
        else if (com.fendevo.unity3d.WeActionType.Share == type)
        {
            OnSharedHandler(reqID, state, data);
        }
        else if (com.fendevo.unity3d.WeActionType.Pay == type)
        {
            OnPayedHandler(reqID, state, data);
        }
    }

    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="reqID"></param>
    /// <param name="state"></param>
    /// <param name="result"></param>
    void OnAuthorizedHandler(int reqID, com.fendevo.unity3d.WeRespState state, Hashtable result)
    {
        if (state == com.fendevo.unity3d.WeRespState.Success)
        {
            print("授权成功后，调用登录");
            Login(result);

        }
        else if (state == com.fendevo.unity3d.WeRespState.Fail)
        {
            // A failed reply is read for both error_msg and stack, so both keys must be present in
            // the table or ToString throws.
            string message = result["error_msg"].ToString();
            string stat = result["stack"].ToString();
            Debug.Log("OnAuthorizedHandler->Fail:errorMsg=" + message + ",statck=" + stat);
        }
        else if (state == com.fendevo.unity3d.WeRespState.Cancel)
        {
            Debug.Log("OnAuthorizedHandler: Cancel");
        }
    }

    /// <summary>
    /// 分享回调
    /// </summary>
    /// <param name="reqID"></param>
    /// <param name="state"></param>
    /// <param name="result"></param>
    void OnSharedHandler(int reqID, com.fendevo.unity3d.WeRespState state, Hashtable result)
    {
        if (state == com.fendevo.unity3d.WeRespState.Success)
        {
            Debug.Log("OnSharedHandler: Success");
        }
        else if (state == com.fendevo.unity3d.WeRespState.Fail)
        {
            string message = result["error_msg"].ToString();
            string stat = result["stack"].ToString();
            Debug.Log("OnSharedHandler->Fail:errorMsg=" + message + ",statck=" + stat);
        }
        else if (state == com.fendevo.unity3d.WeRespState.Cancel)
        {
            Debug.Log("OnSharedHandler:Cancel");
        }
    }



    void OnPayedHandler(int reqID, com.fendevo.unity3d.WeRespState state, Hashtable result)
    {

        // The game bridge is told about every payment reply, whatever its state, before the state
        // is logged.
        GameBridge.Instance.OnWeChatPayResult();
        if (state == com.fendevo.unity3d.WeRespState.Success)
        {
            Debug.Log("OnPayedHandler: Success");
        }
        else if (state == com.fendevo.unity3d.WeRespState.Fail)
        {
            string message = result["error_msg"].ToString();
            Debug.Log("OnPayedHandler->Fail:errorMsg=" + message);
        }
        else if (state == com.fendevo.unity3d.WeRespState.Cancel)
        {
            Debug.Log("OnPayedHandler: Cancel");
        }

    }




    /// <summary>
    /// 微信回调 SendAuth.Resp
    /// </summary>
    /// <param name="values"></param>
    void Login(Hashtable values)
    {
        Debug.LogError("微信授权Login");
        // The SDK Hashtable is sent through JSON so that JsonMapper can fill WechatAuthInfo by
        // matching its keys to property names such as openid and headimgurl.
        string json = JsonMapper.ToJson(values);
        Debug.LogError("微信授权Login:json" + json);
        WechatAuthInfo info = JsonMapper.ToObject<WechatAuthInfo>(json);

        Login2(info);
    }

    void Login2(WechatAuthInfo info)
    {
        UILoading.Hide();
        UILoading.ShowMsgTimer("登录中...", 30, () => { UILoading.Hide(); });
        // Unless the default port is forced, the host is set to the primary domain when one is
        // set, or else to sdomain; if both are empty, URL_HOST keeps its earlier value.
        if (!GameConfig.isHttpUserDefalutPort)
        {
            if (!string.IsNullOrEmpty(GameConfig.domain))
            {
                GameConfig.URL_HOST = GameConfig.domain;
                GameConfig.LoginPort = GameConfig.domainPort;
            }
            else if (!string.IsNullOrEmpty(GameConfig.sdomain))
            {
                GameConfig.URL_HOST = GameConfig.sdomain;
                GameConfig.LoginPort = GameConfig.sdomainPort;
            }
        }
        // Stopping every coroutine cancels any earlier request and watchdog before the flags are
        // reset, so a retry from the message box starts clean.
        StopAllCoroutines();
        hasTriedBackupHost = false;
        isLoginSuccess = false;

        StartCoroutine(Login(info));
        // The request and a watchdog run side by side; if isLoginSuccess is still false after
        // waitTime seconds, LoginAgain2 falls back.
        StartCoroutine(LoginAgain(info));
    }

    /// <summary>
    /// This is the number of seconds the watchdog waits; when it then switches to the backup host,
    /// StopAllCoroutines drops the pending first request.
    /// </summary>
    int waitTime = 15;
    IEnumerator LoginAgain(WechatAuthInfo info)
    {
        yield return new WaitForSeconds(waitTime);
        if (!isLoginSuccess)
        {
            LoginAgain2(info);
        }
    }
    void LoginAgain2(WechatAuthInfo info)
    {
        // The backup host is tried only once, only when sdomain is set, and only when the default
        // port is not forced.
        if (!hasTriedBackupHost && !string.IsNullOrEmpty(GameConfig.sdomain) && !GameConfig.isHttpUserDefalutPort)
        {
            GameConfig.URL_HOST = GameConfig.sdomain;
            GameConfig.LoginPort = GameConfig.sdomainPort;
            hasTriedBackupHost = true;
            StopAllCoroutines();
            StartCoroutine(Login(info)); 
        }
        else
        {
            UILoading.Hide();
            StopAllCoroutines();
            // Exit calls GameSDK.ExitApp, and retry runs Login2 again, which picks the host again
            // and clears hasTriedBackupHost, so the backup host can be tried once more.
            UIMsgBox.ShowMsgBox("[7e5023FF]登录失败,请再次尝试.[-]", GameSDK.ExitApp, () => { Login2(info); }, "退出", "重试");
        }
    }

    IEnumerator Login(WechatAuthInfo info)
    {
        //需求：两组服务器地址，当默认服务器地址连接失败时，尝试账号服务器地址


        //使用服务器端的一组HTTP服务器
        UILoading.Hide();
        UILoading.ShowMsgTimer("登录中...", 30, () => { UILoading.Hide(); });
        // The open id is saved before the request, whatever its outcome, so that CheckAuthorized
        // finds it later.
        PlayerPrefs.SetString("LoginOpenId", info.openid);
        WWWForm form = new WWWForm();
        form.AddField("openId", info.openid);
        form.AddField("gameid", GameConfig.GameId);
        form.AddField("sex", info.sex.ToString());
        // The device code is 1 on Android and 2 on every other platform.
        form.AddField("dev", Application.platform == RuntimePlatform.Android ? 1 : 2);
        Debug.Log("Login nick:" + info.nickname);
        form.AddField("nick", info.nickname);
        form.AddField("photoUrl", info.headimgurl);
        form.AddField("uuid", Random.Range(0, int.MaxValue));
        form.AddField("version", GameConfig.VersionId);
        form.AddField("loginType", 1);
        Debug.Log("sex=" + info.sex);
        WWW www = new WWW(GameConfig.URL_WECHAT_LOGIN, form);

        yield return www;

        // A transport error goes straight to the fallback; a reply whose result is not 200 does
        // nothing here and is left to the watchdog.
        if (www.error != null)
        {
            LoginAgain2(info);
            Debug.LogError("sharesdk 登录失败:" + www.error);
        }
        else
        {
            Debug.LogError("sharesdk 登陆成功");
            try
            {
                JsonData jsonData = JsonMapper.ToObject(www.text);
                var result = (int)jsonData["result"];
                if (result == 200)
                {
                    var recordData = jsonData["record"];
                    var userName = (string)recordData["username"];
                    var password = (string)recordData["password"];
                    if (GameSDK.Has(recordData, "location") && recordData["location"] != null)
                    {
                        Desk.Me.mylocation = (string)recordData["location"];
                    }
                    isLoginSuccess = true;

                    print("登录成功： " + GameConfig.URL_HOST);
                    // The returned username, with the "xxp-" prefix, is used both for the visitor
                    // account and for the game server login.
                    GameSDK.SetVisitorAccount("xxp-" + userName, password);
                    MessageLogic.instance.Login_server("xxp-" + userName, password);
                    // This stops the watchdog so that it cannot start a fallback after a
                    // successful login.
                    StopAllCoroutines();
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("sharesdk jsonData解析错误 www.error:" + www.error + " catch e:" + e.InnerException);

                // Unparsable text or a missing field throws, and that is handled the same way as a
                // transport error.
                LoginAgain2(info);

            }
        }

    }


    /// <summary>
    /// 内购用户金币请求提交到玩点卡平台下单服务器
    /// </summary>
    /// <param name="goodId">商品ID</param>
    /// <returns></returns>
    IEnumerator RequestWxPayOrder(int goodId)
    {
        string username = GameSDK.GetUid(MessageLogic.MyGameInfo.userid);
        int timestamp = (int)GameSDK.GetCurrentUnixTimestampSeconds();
        // The signature is the MD5 of username, goodId, timestamp and Md5Key joined with no
        // separators, so user "u1", good 3 and time 1700 hash "u131700" followed by the key.
        string sign = GameSDK.Md5(string.Format("{0}{1}{2}{3}", username, goodId, timestamp, GameConfig.Md5Key));

        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("goodid", goodId);
        form.AddField("timestamp", timestamp);
        form.AddField("sign", sign);

        WWW www = new WWW(GameConfig.URL_WECHAT_ORDER, form);
        yield return www;
        // The loading box is hidden as soon as any reply or error arrives, before the reply is
        // checked.
        UILoading.Hide();

        Debug.Log("微信支付 url:" + www.url);
        Debug.Log("微信支付 text:" + www.text);

        if (www.error != null)
        {
            Debug.Log("error=" + www.error);
        }
        else
        {
            JsonData jsdArray = JsonMapper.ToObject(www.text);
            // Only the data object, serialized again as JSON, is passed to the SDK payment call; a
            // reply without it is logged and dropped.
            if (GameSDK.Has(jsdArray, "data"))
            {
                Debug.Log("微信支付 jsdArray.Has()");
                csdk.WxPay(jsdArray["data"].ToJson());
            }
            else
            {
                Debug.Log("WxPayOrderResult:Fail=" + www.text);
            }
        }
    }


    /// <summary>
    /// 向服务器发送订单请求，并得到支付token
    /// </summary>
    /// <param name="goodId">商品ID</param>
    /// <returns></returns>
    IEnumerator GetOrderThirdPayToken(int goodId)
    {
        string username = GameSDK.GetUid(MessageLogic.MyGameInfo.userid);
        int timeStamp = (int)GameSDK.GetCurrentUnixTimestampSeconds();
        string sign = GameSDK.Md5(string.Format("{0}{1}{2}{3}{4}", username, goodId, "", timeStamp, GameConfig.Md5Key));

        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("goodid", goodId);
        form.AddField("timestamp", timeStamp);
        form.AddField("sign", sign);
        WWW www = new WWW(GameConfig.URL_GET_WFT_ORDER, form);
        yield return www;
        print("GetPayTokonResult： " + www.text);
        // The parsed reply goes to GetPayTokonResult, which decides whether payment starts.
        GetPayTokonResult(JsonMapper.ToObject(www.text));

    }

    /// <summary>
    /// 用户获取支付Token后，向玩点卡平台请求进行支付操作结果回调
    /// </summary>
    /// <param name="obj"></param>
    void GetPayTokonResult(JsonData obj)
    {
        // Payment starts only when result is 200 and data is non-null and holds token_id and
        // services; in every other case the result code is logged.
        if (int.Parse(obj["result"].ToString()) == 200 && obj["data"] != null)
        {
            string token_id = obj["data"]["token_id"].ToString();
            string services = obj["data"]["services"].ToString();
            csdk.ThirdPay(token_id, services);
        }
        else
        {
            Debug.Log("WxPayOrderResult:Fail=" + obj["result"]);
        }
    }
}


/// <summary>
/// JsonMapper fills this type in Login, and its property names mirror the keys of the SDK
/// authorization table; only openid, sex, nickname and headimgurl are sent to the login server.
/// </summary>
public class WechatAuthInfo
{
    public string country { get; set; }

    public string province { get; set; }

    public string city { get; set; }

    public string headimgurl { get; set; }

    public string unionid { get; set; }

    public string openid { get; set; }

    public string nickname { get; set; }

    /// <summary>
    /// sex is stored as a double and sent with ToString, so a value of 1 is posted as "1".
    /// </summary>
    public double sex { get; set; }

    public string language { get; set; }
}
