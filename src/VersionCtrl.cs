/*
 * Fetches the remote version and server configuration before login, writes the returned hosts,
 * ports and flags into the static GameConfig, and compares versions to decide whether the player
 * may go on. Start calls BeginCheck, which either skips the request or shows a 15-second loading
 * timer and starts the LoadVersionConfig coroutine. A successful load ends in ParseVersion, and
 * any failure goes to LoadVersionEnd. LoadVersionEnd retries through CheckAgain while checkNum is
 * below MAX_CHECK_NUM; otherwise LoadConfigError writes a built-in server set and has UILoginView
 * show its error button. Every path that lets the player continue ends by invoking onFinishCheck,
 * which UILoginView registers in its Start.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parameterless callback, invoked once the check allows login to proceed.
/// </summary>
public delegate void OnFinishCheck();
/// <summary>
/// 版本控制
/// </summary>
public class VersionCtrl : MonoBehaviour
{
    #region 字段属性
    /// <summary>
    /// Assigned in the constructor; UILoginView reaches this instance through it to register
    /// onFinishCheck.
    /// </summary>
    public static VersionCtrl Self;
    /// <summary>
    /// Set by UILoginView.Start. Start's delayed path and ParseVersion invoke it with no null test,
    /// so it must be registered by the time they run.
    /// </summary>
    public OnFinishCheck onFinishCheck;
    /// <summary>
    /// Incremented at the start of each request, before the first yield, so it already counts the
    /// request in progress when LoadVersionEnd reads it.
    /// </summary>
    public int checkNum = 0;//检查的次数
    /// <summary>
    /// At 1, the first failure finds checkNum already at 1 and goes straight to LoadConfigError. A
    /// value of 2 would allow one CheckAgain round.
    /// </summary>
    public const int MAX_CHECK_NUM = 1;
    /// <summary>
    /// When false, no request is made and onFinishCheck runs after a 0.1-second delay.
    /// </summary>
    public bool isCheck = true;
    #endregion

    #region Unity回调
    private VersionCtrl()
    {
        Self = this;
    }

    void Start()
    {
        if (isCheck)
        {
            BeginCheck();
        }
        else
        {
            // The delay lets other Start methods run first, including UILoginView's registration
            // of onFinishCheck; invoking a null delegate would throw.
            MessageLogic.ActionLater(0.1f, () =>
            {
                onFinishCheck();
            });
        }
    }
    #endregion

    #region 检查请求
    /// <summary>
    /// 开始检查版本
    /// </summary>
    public void BeginCheck()
    {
        CheckVersion();
    }

    /// <summary>
    /// 检查版本
    /// </summary>
    private void CheckVersion()
    {
        // With IsChecked false the remote config is skipped entirely, and GameConfig keeps its
        // current values.
        if (GameConfig.IsChecked)
        {
            // The timer also calls LoadVersionEnd, so a request that hangs past 15 seconds is
            // handled like a failed one.
            UILoading.ShowMsgTimer("加载配置中...", 15, LoadVersionEnd);
            // The device string is fixed, and it goes into both the query and the signature.
            string device = "Android";
            StartCoroutine(LoadVersionConfig(device));
        }
        else
        {
            if (onFinishCheck != null)
            {
                onFinishCheck();
            }
        }
    }

    //配置加载失败时使用默认服务器配置
    private void  LoadConfigError()
    {
        // Stops any pending request or CheckAgain, so a late response cannot overwrite the
        // fallback values below.
        StopAllCoroutines();
        UILoading.Hide();

        // Where a field is assigned twice in this block, the later value is the one left in
        // GameConfig.
        GameConfig.domain = "login1.gamehost.example";
        GameConfig.sdomain = "login2.gamehost.example";
        GameConfig.URL_PORT = "40443";
        GameConfig.HTTP_TYPE_PORT = ":40443";
        GameConfig.domainPort = 4000;
        GameConfig.sdomainPort = 4000;

        GameConfig.domain = "login1.gameserver.example";
        GameConfig.sdomain = "login2.gameserver.example";
        GameConfig.domainPort = 4000;
        GameConfig.sdomainPort = 4000;

        GameConfig.HTTP_TYPE = "http://";
        GameConfig.URL_PORT = "4082";
        GameConfig.HTTP_TYPE_PORT = ":4082";
        OutputLogOnMobile.Self.ShowLog = false;
        // LoginIPs and LoginIPPorts are built in the same order, so entry i of one pairs with
        // entry i of the other.
        List<string> loginIPs = new List<string>();
        loginIPs.Add(GameConfig.domain);
        loginIPs.Add(GameConfig.sdomain);
        GameConfig.LoginIPs = loginIPs;
        List<int> loginIPPorts = new List<int>();
        loginIPPorts.Add(GameConfig.domainPort);
        loginIPPorts.Add(GameConfig.sdomainPort);
        GameConfig.LoginIPPorts = loginIPPorts;
        GameConfig.URL_HOST = GameConfig.domain;
        GameConfig.ActiveApplePay = false;

        // The login view must exist here, since Self is used directly.
        UILoginView.Self.ShowLoginErrorBtn();
    }

    /// <summary>
    /// 从服务器后台获取配置版本信息(发送请求)
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadVersionConfig(string device)
    {
        checkNum++;
        int gameId = GameConfig.GameId;
        // The same timestamp goes into both the query and the signature, so the two always match.
        int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        string uid = string.Empty;
        string openid = string.Empty;

        // Missing keys leave uid and openid empty. They are still sent as empty query values and
        // add nothing to the signed string.
        if (PlayerPrefs.HasKey("LoginUid"))
        {
            uid = PlayerPrefs.GetString("LoginUid");
        }
        if (PlayerPrefs.HasKey("LoginOpenId"))
        {
            openid = PlayerPrefs.GetString("LoginOpenId");
        }

        string uuid = SystemInfo.deviceUniqueIdentifier;
        // Joins uid, openid, gameId, device, timestamp and Md5Key with no separator; the
        // string.Empty adds nothing. For example, empty uid and openid, gameId 5 and timestamp 100
        // give "5Android100" followed by Md5Key. Md5Key is signed but never placed in the URL.
        string key = string.Concat(uid, string.Empty, openid, (int)gameId, device, timestamp, GameConfig.Md5Key);
        string sign = GameSDK.Md5(key);
        string url = GameConfig.URL_VERSION_CONFIG + "?uid=" + uid + "&openid=" + openid + "&device=" + device
            + "&timestamp=" + timestamp + "&gameid=" + gameId + "&sign=" + sign;

        Debug.Log(url);
        // The whole URL is escaped in one pass with Uri.EscapeUriString.
        WWW www = new WWW(Uri.EscapeUriString(url));
        yield return www;
        Debug.Log("LoadVersionConfig:" + www.text);
        Debug.Log("LoadVersionConfig error:" + www.error);

        // Hidden before the result is examined, so every branch below starts with no overlay.
        UILoading.Hide();
        if (www.error == null)
        {
            string configStr = www.text;
            if (!string.IsNullOrEmpty(configStr))
            {
                // ParseVersion runs inside this try. A malformed version string, a missing
                // required key or a bad number is therefore caught and treated as a failed load.
                try
                {
                    JsonData jsonData = JsonMapper.ToObject(configStr);
                    string code = jsonData["result"].ToString();//提取出result节点中的值
                    JsonData data = jsonData["data"];

                    // Only a result of "200" with a data object counts as success; anything else
                    // leads to a retry or the fallback.
                    if ("200".Equals(code) && data != null)
                    {
                        string currVersion = data["version"].ToString();
                        // dversion is optional. When it is absent or null the minimum equals the
                        // current version, so any older installed version gets ParseVersion's
                        // forced-update box.
                        string minVersion = !GameSDK.Has(data, "dversion") || data["dversion"] == null ? currVersion : data["dversion"].ToString();
                        string forceUpdate = data["force"].ToString();
                        string isPush = data["push"].ToString();
                        string downloadURL = data["download"].ToString();

                        Debug.Log("LoadVersionConfig currVersion:" + currVersion + " minVersion:" + minVersion + " force:" + forceUpdate + " isPush:" + isPush + " downloadURL:" + downloadURL);
                        if (GameSDK.Has(data, "appport") && data["appport"] != null)
                        {
                            // Concatenating string.Empty turns the JSON value into its string
                            // form.
                            GameConfig.URL_PORT = data["appport"] + string.Empty;
                        }
                        // Computed after any appport override. When the port equals the default,
                        // URL_HOST keeps its current value even if domain changes.
                        GameConfig.isHttpUserDefalutPort = (GameConfig.URL_PORT == GameConfig.HTTP_DEFAULT_PORT);
                        //域名
                        if (GameSDK.Has(data, "domain") && data["domain"] != null)
                        {
                            GameConfig.domain = data["domain"].ToString();
                            if (!GameConfig.isHttpUserDefalutPort)
                            {
                                GameConfig.URL_HOST = GameConfig.domain;
                            }

                            // A fresh list replaces LoginIPs and drops earlier entries;
                            // LoginIPPorts is replaced the same way below.
                            List<string> loginIPs = new List<string>();
                            loginIPs.Add(GameConfig.domain);
                            GameConfig.LoginIPs = loginIPs;
                        }
                        if (GameSDK.Has(data, "port") && data["port"] != null)
                        {
                            // int.Parse throws on a non-numeric port, which the surrounding catch
                            // treats as a failed load.
                            GameConfig.domainPort = int.Parse(data["port"].ToString());
                            GameConfig.LoginPort = GameConfig.domainPort;
                            List<int> loginIPPorts = new List<int>();
                            loginIPPorts.Add(int.Parse(data["port"].ToString()));
                            GameConfig.LoginIPPorts = loginIPPorts;
                        }

                        if (GameSDK.Has(data, "sdomain") && data["sdomain"] != null)
                        {
                            GameConfig.sdomain = data["sdomain"].ToString();
                            // sdomain is appended rather than replacing the list. It lands right
                            // after domain only when domain was also sent; otherwise it joins
                            // whatever list GameConfig already held.
                            GameConfig.LoginIPs.Add(GameConfig.sdomain);
                        }
                        if (GameSDK.Has(data, "sport") && data["sport"] != null)
                        {
                            GameConfig.sdomainPort = int.Parse(data["sport"].ToString());
                            GameConfig.LoginIPPorts.Add(GameConfig.sdomainPort);
                        }
                        // HTTP_TYPE becomes https only on this success path; LoadConfigError sets
                        // http.
                        GameConfig.HTTP_TYPE = "https://";

                        // An islog of "1" turns mobile logging on; any other value, or a missing
                        // key, turns it off.
                        if (OutputLogOnMobile.Self)
                        {
                            if (GameSDK.Has(data, "islog"))
                            {
                                OutputLogOnMobile.Self.ShowLog = (data["islog"].ToString() == "1");
                            }
                            else
                            {
                                OutputLogOnMobile.Self.ShowLog = false;
                            }
                        }

                        //此次作用只为了方便测试
                        if (GameConfig.showLog)
                        {
                            // A true GameConfig.showLog overrides islog and turns logging on.
                            OutputLogOnMobile.Self.ShowLog = GameConfig.showLog;
                        }

                        ParseVersion(currVersion, minVersion, forceUpdate, downloadURL, isPush);
                        // Ends the coroutine so the failure paths below are not reached.
                        yield break;
                    }
                    else
                    {
                        LoadVersionEnd();
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                    LoadVersionEnd();
                }
            }
            else
            {
                LoadVersionEnd();
            }
        }
        else
        {
            LoadVersionEnd();
        }
    }

    private void LoadVersionEnd()
    {
        print("再拉一次");
        if (checkNum < MAX_CHECK_NUM)
        {
            // Stops the running request, including the coroutine that called this method. The
            // retry coroutine is started after the stop, so it keeps running.
            StopAllCoroutines();
            StartCoroutine(CheckAgain());
        }
        else
        {
            LoadConfigError();
        }
    }

    IEnumerator CheckAgain()
    {
        print("====");
        UILoading.Hide();
        // A fresh 15-second timer covers both the 2-second wait and the new request.
        UILoading.ShowMsgTimer("加载配置中...", 15, LoadVersionEnd);
        // After the wait, BeginCheck issues a new request, which increments checkNum again.
        yield return new WaitForSeconds(2);
        BeginCheck();
    }

    /// <summary>
    /// 解析版本号
    /// </summary>
    /// <param name="currVersion"></param>
    /// <param name="minVersion"></param>
    /// <param name="forceUpdate"></param>
    /// <param name="downloadURL"></param>
    /// <param name="isPush"></param>
    private void ParseVersion(string currVersion, string minVersion, string forceUpdate, string downloadURL, string isPush)
    {
        // System.Version throws on strings that are not dotted numbers, and the caller's try turns
        // that into a failed load. Parts compare numerically, so 1.10 is above 1.9, and a version
        // with fewer parts is lower than one with trailing zeros: 1.2 is less than 1.2.0.
        Version inner = new Version(GameConfig.AppVersion);
        Version release = new Version(currVersion);
        Version min = new Version(minVersion);

        Debug.Log("版本控制 innerVer:" + inner + " releaseVer:" + release + " minVer:" + min);

        //当release小于inner，则禁用掉ApplePay选项.(一般不会出现此现象)
        if (release < inner)
        {
            // All three comparison branches clear ActiveApplePay.
            GameConfig.ActiveApplePay = false;
            onFinishCheck();
        }
        else if (release > inner)//线上版本比当前版本高
        {   //必须禁用掉applepay
            GameConfig.ActiveApplePay = false;
            // Example: inner 1.2.0, release 1.3.0 and min 1.2.5 give the must-update box. Both of
            // its actions end in ExitApp, so login never continues.
            if (inner < min)
            {
                UIMsgBox.ShowMsgBox("[7e5023FF]您的版本过低，请更新！[-]", () =>
                        {
                            GameSDK.ExitApp();
                        }, () =>
                        {
                            GameSDK.OpenNewURL(downloadURL);
                            GameSDK.ExitApp();
                        });
            }
            else
            {
                Debug.Log("isPush=" + isPush);
                // A push value of "0" skips any prompt and continues to login, even though a newer
                // release exists.
                if (isPush.Equals("0"))
                {
                    onFinishCheck();
                    return;
                }
                //1是强制更新
                if (!forceUpdate.Equals("0"))
                {
                    // Any force value other than "0" shows the same exit-only box as the
                    // minimum-version case.
                    UIMsgBox.ShowMsgBox("[7e5023FF]检测到有新版本，请更新！[-]", () =>
                        {
                            GameSDK.ExitApp();
                        }, () =>
                        {
                            GameSDK.OpenNewURL(downloadURL);
                            GameSDK.ExitApp();
                        });
                }
                else
                {
                    // Optional update: the first action, given with the 暂不更新 label, continues to
                    // onFinishCheck; the second opens downloadURL and exits.
                    UIMsgBox.ShowMsgBox("[7e5023FF]检测到有新版本，请更新！[-]", () =>
                    {
                        onFinishCheck();
                    }, () =>
                    {
                        GameSDK.OpenNewURL(downloadURL);
                        GameSDK.ExitApp();
                    }, "暂不更新", "确认更新");
                }
            }
        }
        else if (release == inner)
        {
            GameConfig.ActiveApplePay = false;
            onFinishCheck();
        }
    }
    #endregion

    #region 销毁
    void OnDestroy()
    {
        // Drops the reference to the registered callback, so this object no longer holds
        // UILoginView's method.
        onFinishCheck = null;
    }
    #endregion
}
