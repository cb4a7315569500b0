/*
 * Runs the login screen. In Start it finds its child widgets, attaches UIEventListener click
 * handlers and subscribes to the static MessageLogic login events, doing this once. The login
 * buttons stay hidden until VersionCtrl calls onFinishCheck; then they are shown and an automatic
 * login is tried with a stored visitor account. Button clicks must pass the user-agreement toggle
 * before calling MessageLogic.instance.Login_server or the native WeChat login, and the event
 * handlers turn login results into changes to the loading overlay and message boxes. The static
 * Self lets VersionCtrl call ShowLoginErrorBtn when the remote config fails, and the Test region
 * holds IMGUI helpers for manual logins and for turning packed card numbers into text.
 */
using System;
using UnityEngine;

public class UILoginView : MonoBehaviour
{
    #region 字段属性
    /// <summary>
    /// Assigned in the constructor, so the most recently constructed instance is the one other
    /// scripts reach through Self.
    /// </summary>
    public static UILoginView Self;
    private GameObject wechatBtn;
    private GameObject visitorBtn;
    private GameObject statementBtn;
    private UIToggle statementToggle;
    private GameObject statementPanel;
    private UIScrollView scrollview;
    private UILabel versionLabel;
    /// <summary>
    /// Guards the one-time child lookups and event subscriptions in Start, so the static
    /// MessageLogic events get each handler only once.
    /// </summary>
    private bool isInit = false;
    private bool isLoadError;
    /// <summary>
    /// id and pw are bound to IMGUI text areas in the test helpers and are passed straight to
    /// Login_server.
    /// </summary>
    private string id = string.Empty;
    private string pw = string.Empty;
    private bool toggle1 = true;
    private bool toggle2;
    /// <summary>
    /// pwd1 and pwd2 are the two presets that the toggles in showTest2 copy into pw.
    /// </summary>
    private string pwd1 = "TEST_PASSWORD_HASH_1";
    private string pwd2 = "TEST_PASSWORD_HASH_2";
    /// <summary>
    /// A pipe-separated list of integers; showTest2 splits it on '|' and passes each piece to
    /// getPk, whose int.Parse throws on an empty or non-numeric piece, such as one left by a
    /// trailing '|'.
    /// </summary>
    private string pk = "36|32908|65800|98371|131146";
    private string pkvalue = string.Empty;

    /// <summary>
    /// 用于产生游客账号的标识码，目的为了测试
    /// </summary>
    public int testNo;
    #endregion

    #region Unity回调
    private UILoginView()
    {
        Self = this;
    }

    void Start()
    {
        if (!isInit)
        {
            isInit = true;
            // Every lookup uses a hierarchy path. A missing child makes FindChild return null, and
            // the chained call then throws.
            versionLabel = transform.FindChild("BottomAnchor/versionLabel").GetComponent<UILabel>();
            wechatBtn = transform.FindChild("wechatBtn").gameObject;
            visitorBtn = transform.FindChild("visitorBtn").gameObject;
            statementBtn = transform.FindChild("BottomAnchor/stateBtn").gameObject;
            // The toggle sits on the same object as statementBtn, and its value gates both login
            // buttons.
            statementToggle = transform.FindChild("BottomAnchor/stateBtn").GetComponent<UIToggle>();
            GameObject statementLabel = transform.FindChild("BottomAnchor/stateBtn/Label").gameObject;
            statementPanel = transform.FindChild("Statement").gameObject;
            GameObject closeBtn = transform.FindChild("Statement/BtnClose").gameObject;
            scrollview = transform.FindChild("Statement/ScrollView").GetComponent<UIScrollView>();
            UIEventListener.Get(wechatBtn).onClick = ClickWechatLogin;
            UIEventListener.Get(visitorBtn).onClick = ClickVisitorLogin;
            // The listener is on the label child, so tapping that text opens the agreement panel.
            UIEventListener.Get(statementLabel).onClick = ClickStatemtnLabel;
            UIEventListener.Get(closeBtn).onClick = ClickCloseStatement;
            // These static subscriptions are removed in OnDestroy.
            MessageLogic.event_BeginLogin += MessageLogic_event_BeginLogin;
            MessageLogic.event_ConnectResult += MessageLogic_event_ConnectResult;
            MessageLogic.event_Login += MessageLogic_event_Login;
            MessageLogic.event_LoginGame += MessageLogic_event_LoginGame;
            // Registers the callback that VersionCtrl calls when its check ends. On its no-check
            // path VersionCtrl.Start waits 0.1 s before calling it, which gives this Start time to
            // register first.
            VersionCtrl.Self.onFinishCheck = this.OnFinishCheck;
            // Both buttons stay hidden until OnFinishCheck or ShowLoginErrorBtn reveals one of
            // them.
            wechatBtn.SetActive(false);
            visitorBtn.SetActive(false);
        }
        // Runs on every Start, outside the guard. For example, AppVersion 1.2.3 gives "v1.2.3",
        // which becomes "v1.2.3s" when URL_HOST contains the test host marker.
        versionLabel.text = string.Format("v{0}", GameConfig.AppVersion);

        if (GameConfig.URL_HOST.Contains("test.gamehost.example"))
        {
            versionLabel.text += "s";
        }

        // The hall gets the same string, including any suffix.
        UIHall.Self.SetVersion(versionLabel.text);
    }

    private void OnFinishCheck()
    {
        // Reached through VersionCtrl.onFinishCheck, and always with auto-login on.
        ShowLoginView(true);
    }

    /// <summary>
    /// 展示登录面板
    /// </summary>
    /// <param name="autoLogin"></param>
    public void ShowLoginView(bool autoLogin)
    {
        ShowLoginBtn();

        if (autoLogin)
        {
            // The stored account is read as a pair: element 0 is the account and element 1 the
            // password. The array therefore needs at least two entries whenever the first is set.
            string[] accountArr = GameSDK.GetVisitorAccount();
            // Rejects both an empty string and null. string.Empty.Equals(null) is false, so the
            // null case is caught by the second test. With no stored account the buttons simply
            // stay visible for a manual choice.
            if (!string.Empty.Equals(accountArr[0]) && accountArr[0] != null)
            {
                MessageLogic.instance.Login_server(accountArr[0], accountArr[1]);
                return;
            }
        }
    }

    /// <summary>
    /// 配置拉取失败时展示登录按钮
    /// </summary>
    public void ShowLoginErrorBtn()
    {
        print("拉取配置信息失败");
        // Called by VersionCtrl.LoadConfigError after the fallback servers are written, so only
        // the WeChat button is offered.
        visitorBtn.SetActive(false);
        wechatBtn.SetActive(true);
    }

    public void ShowLoginBtn()
    {
        Debug.Log("GameConfig.ActiveApplePay:" + GameConfig.ActiveApplePay);
        // The second call overrides the first, leaving visitor hidden and WeChat shown, the same
        // end state as ShowLoginErrorBtn.
        visitorBtn.SetActive(true);
        visitorBtn.SetActive(false);
        wechatBtn.SetActive(true);
    }
    #endregion

    #region 点击事件
    private void ClickWechatLogin(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick");
        // Nothing is sent until the agreement toggle is checked; the same check guards
        // ClickVisitorLogin.
        if (!statementToggle.value)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]请确认并同意用户协议![-]");
            return;
        }
        NativeBridgeUtil.Self.WeChatLogin();
    }

    private void ClickVisitorLogin(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick");
        if (!statementToggle.value)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]请确认并同意用户协议![-]");
            return;
        }
        // Three ways to pick the account: a fixed pair when isLoadError is set, a testNo suffix
        // when testNo has four digits, and a random suffix otherwise. For example, testNo 1234
        // gives "xxp-30000001234" with the default password "123456".
        string accountStr = string.Empty;
        string pwdStr = "123456";
        if (isLoadError)
        {
            // Random.Range(0, 5) with ints returns 0 to 4, so 0, 1 and 2 pick the first fixed
            // account, a 3-in-5 chance.
            if (UnityEngine.Random.Range(0, 5) <= 2)
            {
                accountStr = "xxp-30000009999";
            }
            else
            {
                accountStr = "xxp-30000009998";
            }
            pwdStr = "FALLBACK_PASSWORD_HASH";
        }
        else if (testNo >= 1000 && testNo < 10000)
        {
            //测试单个玩家，开始一局游戏时的代替方式。
            accountStr = "xxp-3000000" + testNo;
        }
        else
        {
            //增加随机游客号，以便暂时避免游客注册报错问题
            accountStr = "xxp-3000000" + UnityEngine.Random.Range(1000, 9999);
            // Random.Range(1000, 9999) for ints excludes 9999, so the suffix runs from 1000 to
            // 9998. The password is then the result of Utility.GetRandom(12) instead of the
            // default.
            pwdStr = Utility.GetRandom(12);
        }
        MessageLogic.instance.Login_server(accountStr, pwdStr);
    }

    /// <summary>
    /// 声明为按钮
    /// </summary>
    /// <param name="obj"></param>
    private void ClickStatemtnLabel(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick");
        statementPanel.SetActive(true);
        // Called after activation, so the scroll view starts from its initial position each time
        // the panel opens.
        scrollview.ResetPosition();
    }

    private void ClickCloseStatement(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick");
        statementPanel.SetActive(false);
    }
    #endregion

    #region 登录事件
    private void MessageLogic_event_BeginLogin()
    {
        // Shown when MessageLogic begins a login; the failure and login-game handlers hide it.
        UILoading.ShowMsg("正在登录...");
    }

    void MessageLogic_event_ConnectResult(int type, bool connected, string ip, string info)
    {
        // Only a failed connection hides the overlay here; a successful one leaves it up until the
        // login result arrives.
        if (!connected)
        {
            UILoading.Hide();
        }
    }

    private void MessageLogic_event_Login(int ret, Player p, string desc)
    {
        // Codes 1 and 2 leave the overlay up for a later handler to hide. Any code not listed
        // below is also ignored and keeps the overlay shown.
        if (ret == 1 || ret == 2)
        {
        }
        else if (ret == 3)  //处理回复超时
        {
            // Every failure branch follows the same order: hide the overlay, show the message,
            // then reset MessageLogic through Self.Clear.
            UILoading.Hide();
            UIMsgBox.ShowMsgBox("[7e5023FF]登录失败 ! 错误码:" + ret + "[-]");
            MessageLogic.Self.Clear();
        }
        else if (ret == 4)  //处理与服务器连接失败
        {
            UILoading.Hide();
            UIMsgBox.ShowMsgBox("[7e5023FF]登录失败 ! 错误码:" + ret + "[-]");
            MessageLogic.Self.Clear();
        }
        else if (ret == 5 || ret == 6)  //处理用户名或密码错误
        {
            UILoading.Hide();
            UIMsgBox.ShowMsgBox("[7e5023FF]用户名或密码不正确[-]");
            MessageLogic.Self.Clear();
        }
        else if (ret == 7)
        {
            UILoading.Hide();
            UIMsgBox.ShowMsgBox("[7e5023FF]登录失败 ! 错误码:" + ret + "[-]");
            MessageLogic.Self.Clear();
        }
        else if (ret == 100)
        {
            //当玩家登陆了其他地方导致被踢的消息通知
            UILoading.Hide();
            // For code 100 the server-supplied desc is shown as is, inside the color tags.
            UIMsgBox.ShowMsgBox("[7e5023FF]" + desc + "[-]");
            MessageLogic.Self.Clear();
        }
    }

    /// <summary>
    /// 登录游戏事件
    /// </summary>
    /// <param name="ret"></param>
    /// <param name="p"></param>
    private void MessageLogic_event_LoginGame(int ret, Player p)
    {
        // Hidden for every result, before ret is checked.
        UILoading.Hide();
        if (ret == 1)
        {
            // A Deskid above zero does not open the hall from here.
            if (p.Deskid <= 0)
            {
                UIGlobal.ShowHall();
            }
        }
    }
    #endregion

    #region 销毁注销事件
    void OnDestroy()
    {
        // The static events keep delegates to this instance. Removing them stops the handlers from
        // firing after the view is destroyed.
        MessageLogic.event_Login -= MessageLogic_event_Login;
        MessageLogic.event_LoginGame -= MessageLogic_event_LoginGame;
        MessageLogic.event_ConnectResult -= MessageLogic_event_ConnectResult;
        MessageLogic.event_BeginLogin -= MessageLogic_event_BeginLogin;
    }
    #endregion

    #region Test
    void OnGUI()
    {
    }

    /// <summary>
    /// IMGUI helper that draws a login button, two password toggles, id and password text areas,
    /// and the card-decoding row. GUI calls like these only draw when made from OnGUI.
    /// </summary>
    private void showTest2()
    {
        if (GUI.Button(new Rect(0, 0, 50, 30), "Login"))
        {
            MessageLogic.instance.Login_server(id, pw);
        }
        toggle1 = GUI.Toggle(new Rect(60, 0, 50, 30), toggle1, "密码1");
        toggle2 = GUI.Toggle(new Rect(60, 25, 50, 30), toggle2, "密码2");
        // toggle1 takes priority each frame. When on, it forces toggle2 off and selects pwd1; when
        // off, it forces toggle2 on and selects pwd2, so exactly one is checked.
        if (toggle1)
        {
            toggle2 = false;
            pw = pwd1;
        }
        else
        {
            toggle2 = true;
            toggle1 = false;
            pw = pwd2;
        }
        id = GUI.TextArea(new Rect(120, 0, 200, 30), id);
        pw = GUI.TextArea(new Rect(330, 0, 300, 30), pw);

        //PK大小
        pk = GUI.TextArea(new Rect(60, 60, 200, 30), pk);
        GUI.TextArea(new Rect(300, 60, 300, 30), pkvalue);
        if (GUI.Button(new Rect(0, 60, 50, 30), "PK"))
        {
            // pkvalue is rebuilt from scratch on each press.
            pkvalue = string.Empty;
            string[] arr = pk.Split('|');
            for (int i = 0; i < arr.Length; i++)
            {
                pkvalue += getPk(arr[i]);
            }
        }
    }

    /// <summary>
    /// Reads bits 5 to 8 as the suit flag and the low five bits as the number. Example: 70 is
    /// binary 1000110, so (70 &gt;&gt; 5) &amp; 0x0f is 2, giving 梅花, and 70 &amp; 0x1f is 6, so
    /// the result is "梅花6|".
    /// </summary>
    private string getPk(string pk)
    {
        string cardName = string.Empty;
        int pai = int.Parse(pk);
        byte color = (byte)((pai >> 5) & 0x0f);
        byte value = 0;
        // Low bits 0x0f become 2 and 0x0e become 1; any other value passes through unchanged.
        if ((byte)(pai & 0x1f) == 0x0f)
        {
            value = 2;
        }
        else if ((byte)(pai & 0x1f) == 0x0e)
        {
            value = 1;
        }
        else
        {
            value = (byte)(pai & 0x1f);
        }

        // The modulo folds larger values down: 16 becomes 2, and 28 becomes 0, which is then
        // raised to 1.
        value %= 14;
        if (value == 0)
        {
            value = 1;
        }

        // A suit flag other than 1, 2, 4 or 8 adds no suit text, so only the number is returned.
        if (color == 1)
        {
            cardName = "方块";
        }
        else if (color == 2)
        {
            cardName = "梅花";
        }
        else if (color == 4)
        {
            cardName = "红桃";
        }
        else if (color == 8)
        {
            cardName = "黑桃";
        }
        cardName += value;
        return cardName + '|';
    }

    /// <summary>
    /// Second IMGUI helper. An id from 1000 to 9999 is logged and then used as the account suffix.
    /// An empty id logs in with a random suffix and the default password, then returns. Any other
    /// text is appended to the prefix as well. After a typed login the field is cleared.
    /// </summary>
    private void showTest()
    {
        if (GUI.Button(new Rect(0, 0, 100, 50), "Login"))
        {
            int idNumber;
            int.TryParse(id, out idNumber);
            if (idNumber > 999 && idNumber < 10000)
            {
                Debug.Log(id);
            }
            else
            {
                //增加随机游客号，以便暂时避免游客注册报错问题
                if (id == string.Empty)
                {
                    string accountStr = "xxp-3000000" + UnityEngine.Random.Range(1000, 9999);
                    string pwdStr = "123456";
                    MessageLogic.instance.Login_server(accountStr, pwdStr);
                    return;
                }
            }
            string testAccountStr = "xxp-3000000" + id;
            login(testAccountStr);
            id = string.Empty;
        }

        id = GUI.TextArea(new Rect(100, 0, 90, 50), id);
        // Six quick buttons at x = 200, 260 … 500 log in as fixed accounts ending in 4470 to 4475.
        for (int i = 0; i < 6; i++)
        {
            if (GUI.Button(new Rect(200 + (i * 60), 0, 50, 30), "447" + i))
            {
                login("xxp-3000000447" + i);
            }
        }
    }

    private void login(string username)
    {
        // Every helper login here uses the same fixed password.
        MessageLogic.instance.Login_server(username, "123456");
    }
    #endregion

}
