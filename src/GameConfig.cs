/*
 * Holds the game's global settings as static members: payment and heartbeat constants, server host
 * and port fields, contact details, a sound index table and a set of URL properties.
 * InitGameConfig must run first, because it deserializes the gameconfig asset into configxml,
 * builds PlayerSoundIndex and sets the scheme, host and ports that every URL getter concatenates.
 * LoginIPs and LoginIPPorts fall back to URL_HOST and LoginPort when nothing was set. InitPrefs
 * restores cached contact JSON through UpdateContact, which resets QQ, QQ_GROUP and WEIXIN and
 * then tells the shop and feedback screens to refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 游戏相关配置
/// </summary>
public class GameConfig
{
    public const int PAY_WEIXIN = 1; // 使用微信支付
    public const int PAY_WFT = 2; // 使用威富通支付
    public const float KeepLiveTime = 15f;  // 保活心跳包发送时间间隔

    public const int Const_OnLine = 1800;

	public static string domain;
	public static int domainPort;

    public static string sdomain;
    public static int sdomainPort;

    public static bool showLog;

    public static string WxAppId = "YOUR_WX_APP_ID";
    public static string WxAppSecret = "YOUR_WX_APP_SECRET";

    public static int ApplyPay_Num = 5;

    /// <summary>
    /// Starts at 1, the same value as PAY_WEIXIN.
    /// </summary>
    public static int Pay_Type = 1;             // 当前支付方式

    //客服信息
    public static string QQ = "10000000";
    public static string QQ_GROUP = "20000000";
    public static string WEIXIN = string.Empty;

    public static bool isPuTongHua = true;
    public static int zmIndex = 1;

    public static Color color1 = UIGlobal.TranColor(2189634);
    public static Color color2 = UIGlobal.TranColor(13142070);

    /// <summary>
    /// Filled by InitGameConfig as 2 rows by N columns, with row 0 from Player_Sound1 and row 1
    /// from Player_Sound2; it is null before that call.
    /// </summary>
    public static int[,] PlayerSoundIndex;

	public static bool isLoginDomain = true;

    /// <summary>
    /// Null until InitGameConfig runs. AppVersion, GameName, GameId, VersionId, GameCurrSP,
    /// SoundResPath and URL_WECHAT_HEAD all dereference it and throw NullReferenceException if read
    /// earlier.
    /// </summary>
    public static GameConfigXML configxml = null;

    public static string URL_HOST;
    public static string URL_PORT;

    public static string Md5Key = "YOUR_MD5_KEY";

    /// <summary>
    /// 是否已使用Apple支付，该特性在Apple审核通过后一直有效，并完全替代微信与微每付支付方式
    /// </summary>
    public static bool ActiveApplePay = false;

    /// <summary>
    /// 标记是否已经检查过，该标记重新登录后会重置
    /// </summary>
    public static bool IsChecked = true;

    public static bool isHttpUserDefalutPort;

    /// <summary>
    /// 游戏版本
    /// </summary>
    public static string AppVersion
    {
        get { return configxml.AppVersion; }
    }

    /// <summary>
    /// 游戏名称
    /// </summary>
    public static string GameName
    {
        get { return configxml.GameName; }
    }

    /// <summary>
    /// 游戏ID
    /// </summary>
    public static int GameId
    {
        get { return configxml.GameId; }
    }

    /// <summary>
    /// 游戏资源全局版本号
    /// 资源大版本 资源渠道 服务器版本
    /// 4  1  2  1   服务器序号
    /// </summary>
    public static int VersionId
    {
        get { return configxml.VersionId; }
    }

    /// <summary>
    /// 游戏服务器序号
    /// </summary>
    public static int GameCurrSP
    {
        get { return configxml.GameCurrSP;}
    }

    /// <summary>
    /// 游戏登录服务器端口
    /// </summary>
    public static int LoginPort = 4000;

    /// <summary>
    /// 游戏音效资源路径
    /// </summary>
    public static string SoundResPath
    {
        get { return configxml.Sound_url; }
    }

    /// <summary>
    /// These are only starting values: InitGameConfig reassigns HTTP_TYPE and replaces
    /// HTTP_TYPE_PORT with ":" plus HTTP_DEFAULT_PORT, so ":720" applies only before that call.
    /// </summary>
    public static string HTTP_TYPE = "https://";
    public static string HTTP_TYPE_PORT = ":720";
    public static string HTTP_DEFAULT_PORT = "443";

    public static void InitGameConfig()
    {
        Debug.Log("InitGameConfig");
        TextAsset content = HallResHelper.LoadTexgAsset("Chinese/gameconfig");
        configxml = XMlDesSer.XmlDeserialize<GameConfigXML>(content.text);

        string[] sound1 = configxml.Player_Sound1.Split(',');
        string[] sound2 = configxml.Player_Sound2.Split(',');
        // The column count comes from Player_Sound1 alone. If Player_Sound2 has fewer entries the
        // loop throws IndexOutOfRangeException, and a non-numeric entry throws FormatException.
        // Example: "3,5" and "4,6" give rows {3,5} and {4,6}.
        int soundCount = sound1.Length;
        PlayerSoundIndex = new int[2, soundCount];
        for (int i = 0; i < soundCount; i++)
        {
            PlayerSoundIndex[0, i] = Convert.ToInt32(sound1[i]);
            PlayerSoundIndex[1, i] = Convert.ToInt32(sound2[i]);
        }

        showLog = false;

        HTTP_TYPE = "https://";
        // Gives ":443", so URLs built with HTTP_TYPE_PORT use that port, while those built with
        // ":" + URL_PORT use 4089.
        HTTP_TYPE_PORT = ":" + HTTP_DEFAULT_PORT;
        URL_HOST = "api1.server.example";
        URL_HOST = "api2.server.example";
        URL_PORT = "4089";
    }

    static List<string> loginIPs;
    /// <summary>
    /// 登录服地址数组.
    /// </summary>
    public static List<string> LoginIPs
    {
        get
        {
            // A stored non-empty list wins. A null or empty list falls back to a new one-item list
            // holding URL_HOST, built on every read, so changes made to that fallback list are not
            // kept.
            if (loginIPs != null && loginIPs.Count > 0) return loginIPs;
            var ips = new List<string>();
            ips.Add(URL_HOST);
            return ips;
        }
        set
        {
            loginIPs = value;
        }
    }

    static List<int> loginIPPorts;
    /// <summary>
    /// 登录服端口数组.
    /// </summary>
    public static List<int> LoginIPPorts
    {
        get
        {
            // Uses the same fallback rule as LoginIPs, with LoginPort (4000).
            if (loginIPPorts != null && loginIPPorts.Count > 0) return loginIPPorts;
            var ports = new List<int>();
            ports.Add(LoginPort);
            return ports;
        }
        set
        {
            loginIPPorts = value;
        }
    }

    /// <summary>
    /// 上次储存的客服信息
    /// 使用它是为了防止，直接连接登录服失败后，客服信息会变成空
    /// </summary>
    public static void InitPrefs()
    {
        // Only read here; a missing or empty value leaves the contact fields as they are.
        var contact = PlayerPrefs.GetString("contact");
        if (!string.IsNullOrEmpty(contact))
        {
            try
            {
                // Bad JSON, and any exception from UpdateContact, is swallowed by the empty catch
                // so startup carries on.
                var data = JsonMapper.ToObject(contact);
                UpdateContact(data);
            }
            catch
            {
            }
        }
    }

    public static void UpdateContact(JsonData data)
    {
        // Null data keeps the current values. Otherwise all three fields are cleared first, so a
        // key absent from data leaves that field empty rather than unchanged.
        if (data == null) return;

        QQ = string.Empty;
        QQ_GROUP = string.Empty;
        WEIXIN = string.Empty;
        if (GameSDK.Has(data, "QQ"))
            QQ = data["QQ"].ToString();

        if (GameSDK.Has(data, "QQqun"))
            QQ_GROUP = data["QQqun"].ToString();

        if (GameSDK.Has(data, "weixin"))
            WEIXIN = data["weixin"].ToString();

        // Both screens are refreshed only after all three fields are set; a null Self here throws
        // NullReferenceException, which InitPrefs swallows.
        UIShop.Self.UpdateContact();
        UIFeedback.Self.UpdateContact();
    }

    /// <summary>
    /// Getters rebuild the string on every read, so they reflect the current HTTP_TYPE, URL_HOST
    /// and port fields. This template has ten placeholders, {0} to {9}, so formatting it needs ten
    /// arguments or throws FormatException.
    /// </summary>
    public static string REG_CHECK_MOBILE_URL
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/login?gplatform={0}&productid={1}&loginname={2}&nickname={3}&password={4}&actype={5}&oddtype={6}&token={7}&cur={8}&key={9}"; }
    }

    /// <summary>
    /// 详情地址
    /// </summary>
    public static string URL_GAMBLING_DETAILS
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/getMjDetail?gplatform=044&round={0}&key={1}"; }
    }

    public static string URL_REPLAY
    {
        // No port is appended, so the scheme's default port applies, unlike the ":" + URL_PORT and
        // HTTP_TYPE_PORT groups.
        get { return HTTP_TYPE + URL_HOST + "/game/whzx/playback/getplayinfo.php?gameid=4&replayid={0}"; }
    }

    public static string URL_REPLAY_SIGN
    {
        get { return HTTP_TYPE + URL_HOST + "/game/whzx/playback/getremark.php?gameid=4&replayid={0}"; }
    }

    public static string URL_GAMBLING_LIST
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/getMjOrder"; }
    }

    public static string URL_AMOUNT_LIST
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/getCharge"; }
    }

    public static string URL_Statistics
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/getUserRelation?uid={0}&win={1}&cointype={2}&page={3}&num={4}&key={5}"; }
    }

    public static string URL_Report
    {
        get { return HTTP_TYPE + URL_HOST + "/game/webtool/mj/report.html"; }
    }

    public static string URL_WECHAT_LOGIN
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/api/account/wechatlogin"; }
    }

    public static string URL_WECHAT_HEAD
    {
        // Reads GameId from configxml, so it also needs InitGameConfig first; {0} fills the file
        // name before ".jpg".
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/qlws/" + GameId + "/images/1/{0}.jpg"; }
    }

    public static string URL_GOODS_LIST
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Api/Pay/getGoodList"; }
    }

    public static string URL_WECHAT_ORDER
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Api/Pay/weixinOrder"; }
    }

    public static string URL_PAY_RECORD
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Api/Pay/getPayRecord"; }
    }

    public static string URL_Liushui_RECORD
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/getChargeRecord"; }
    }

    public static string URL_INSERT_AGENT
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/insertAgent"; }
    }

    public static string URL_APPLY_AGENT
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/insertAgentApply"; }
    }

    public static string URL_GET_SCROLL_MESSAGE
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/getScrollMsg"; }
    }

    public static string URL_GET_SYSTEM_MESSAGE
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/getSystemMsg"; }
    }

    public static string URL_FEEDBACK
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/game/webtool/req/setQuestion.php"; }
    }

    public static string URL_VERSION_CONFIG
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/getVersionConfig"; }
    }

    public static string URL_SHARE_ICON
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/game/images/jxsg_icon.png"; }
    }

    public static string URL_SHARE_DOWNLOAD
    {
        // A fixed http address that ignores HTTP_TYPE and URL_HOST.
        get { return "http://download.server.example/jxsg.html"; }
    }

    public static string URL_GetCombatList
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Sangong/getCombatRecord"; }
    }

    public static string URL_GetCombatDetails 
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Sangong/getCombatDetail"; }
    }

    public static string URL_GetRoundDetails 
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Sangong/getRoundDetail"; }
    }

    public static string URL_GetReplay
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/getGamePlayData"; }
    }

    public static string URL_GetAgent
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/getAgent"; }
    }

    public static string URL_InitDeskConfig
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/api/games/getConfigs"; }
    }

    public static string URL_CreatDesk
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/api/games/createTable"; }
    }

    public static string URL_GetDeskList
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/api/games/tableList"; }
    }

    public static string URL_Log
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Game/errorMsg"; }
    }

    public static string URL_GET_CONTACT
    {
        get { return HTTP_TYPE + URL_HOST + HTTP_TYPE_PORT + "/Poker/Sangong/getContact"; }
    }

    public static string URL_Help
    {
        // Also fixed, independent of the host fields.
        get { return "http://help.server.example/faq/guide.html"; }
    }

    public static string URL_GET_PAY_CONFIG
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/Api/Pay/getPayConfig"; }
    }

    public static string URL_GET_WFT_ORDER
    {
        get { return HTTP_TYPE + URL_HOST + ":" + URL_PORT + "/Api/Pay/wftOrder"; }
    }
}
