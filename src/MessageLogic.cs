/*
 * Runs the client's network session on a Unity component it creates itself: it logs in through a
 * list of login servers, moves on to a game server, keeps the link alive and reconnects when the
 * link drops. Outgoing requests are built by the static SendMsg_* methods into MessageDate buffers
 * and handed to MessageManage. Incoming messages arrive through MessageManage's event, and
 * DecodeGameMsg dispatches them to DecodeMsg_* handlers, which update Desk, Room, GameRun and the
 * UI singletons before static events are raised for other listeners. Connection attempts run as
 * coroutines that share the isReceive_1_1/isReceive_2_1 flags, m_LoginState and two
 * SocketConnecter fields. A one-second timer and a fifteen-second keepalive start only after the
 * game server answers the 2-1 login with success.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Callback shapes for the static events MessageLogic raises; most are re-raised from MessageManage
/// or Desk callbacks, or from the static relay helpers further down.
/// </summary>
public delegate void Event_MessageArrivaled(MessageDate msg);
public delegate void Event_Login(int ret, Player p, string desc);
public delegate void Event_LoginGame(int ret, Player p);
public delegate void Event_BeginLogin();
public delegate void Event_ConnectResult(int Type, bool Result, string ip, string info);
public delegate void Event_Socket_Close(int type);
public delegate void Event_Chat(int id, string name, string msg);
public delegate void Event_Desk(int type, string errDesc);
public delegate void Event_Player_Change(Player p, int type);
public delegate void Event_Chat_Tool(int type, string msg);
public delegate void Event_SetSound(int type, bool On_Off, float value);
public delegate void Event_ShowHideSound(bool isShow);
public delegate void Event_SetColor(int type, int value);
public delegate void Event_SwitchChange(int id, bool val);

public enum MessagePool
{
	Pool_Desk = 0,
	Pool_Login = 1
}

/// <summary>
/// Top-level command numbers carried in the message head; DecodeGameMsg switches on them cast to
/// byte, and the senders pass the same numbers to InitMessageHead, e.g. 100 for the keepalive.
/// </summary>
public enum MessageCmd
{
	Cmd_Login = 1,
	Cmd_JinRu = 2,
	Cmd_DeskInfo = 3,
	Cmd_KeepLive = 100
}

/// <summary>
/// Sub-commands under Cmd_Login: 1 is the login request and reply, 2 is a reply that makes the
/// client close and log in again after a delay (DecodeMsg_1_2).
/// </summary>
public enum MessageLoginSub
{
	Cmd_1_1 = 1,
	Cmd_1_2 = 2
}

/// <summary>
/// Sub-commands under Cmd_JinRu; the numbers must match the head's sub-command field, and a pair
/// with no case in DecodeGameMsg falls to its default branch.
/// </summary>
public enum MessageJinRuSub
{

    Cmd_2_1 = 1,
    Cmd_2_2 = 2,
    Cmd_2_3 = 3,
    Cmd_2_5 = 5,
    Cmd_2_6 = 6,
    Cmd_2_7 = 7,
    Cmd_2_8 = 8,
    Cmd_2_50 = 50,
    Cmd_2_51 = 51,
    Cmd_2_52 = 52,
    Cmd_2_53 = 53,
    Cmd_2_54 = 54,
    Cmd_2_55 = 55,
    Cmd_2_78 = 78,
    Cmd_2_80 = 80,
    Cmd_2_81 = 81,
    Cmd_2_106 = 106,
    Cmd_2_107 = 107,
    Cmd_2_108 = 108,
    Cmd_2_109 = 109,
    Cmd_2_110 = 110,
    Cmd_2_111 = 111,
    Cmd_2_112 = 112,
    Cmd_2_113 = 113,
    Cmd_2_114 = 114,
    Cmd_2_115 = 115,
    Cmd_2_116 = 116,
    Cmd_2_117 = 117,
    Cmd_2_118 = 118,

}
/// <summary>
/// DecodeGameMsg handles 3, 10, 72 and 73 of these; anything else under command 3 reaches the
/// default case and is dropped.
/// </summary>
public enum MessageDesk{

	Cmd_3_1 = 1,
	Cmd_3_2 = 2,
	Cmd_3_3 = 3,
	Cmd_3_4 = 4,
	Cmd_3_5 = 5,
	Cmd_3_10 = 10,
	Cmd_3_11 = 11,
    Cmd_3_12 = 12,
    Cmd_3_20 = 20,
    Cmd_3_21 = 21,
    Cmd_3_31 = 31,
    Cmd_3_32 = 32,
    Cmd_3_50 = 50,
    Cmd_3_51 = 51,
    Cmd_3_52 = 52,
    Cmd_3_53 = 53,
    Cmd_3_54 = 54,
    Cmd_3_55 = 55,
    Cmd_3_56 = 56,
    Cmd_3_57 = 57,
    Cmd_3_58 = 58,
    Cmd_3_59 = 59,
    Cmd_3_60 = 60,
    Cmd_3_61 = 61,
    Cmd_3_62 = 62,
    Cmd_3_63 = 63,
    Cmd_3_64 = 64,
    Cmd_3_68 = 68,
    Cmd_3_72 = 72,
    Cmd_3_73 = 73,
    Cmd_3_200 = 200,
	Cmd_3_255 = 255
}

/// <summary>
/// Values kept in m_LoginState as an int. Login_Logining is set only after the game server accepts
/// the 2-1 login, and OnSocket_Close uses it to tell an in-game drop from a drop during connecting.
/// Login_server_sp starts a new attempt only from None or LoginFailed.
/// </summary>
public enum LoginState
{
    Login_None = 0,
    Login_Login = 1,
	Login_LoginSucceed = 2,
	Login_Logining = 3,
	Login_LoginFailed = 100
}

/// <summary>
/// Lives on the hidden GameObject made by the static constructor, so the first use of the class
/// creates it; Unity then drives Awake, Start, Update and the Invoke timers on that object.
/// </summary>
public class MessageLogic : MonoBehaviour {

	/// <summary>
	/// Assigned by the instance constructor; ActionLater and CancelActionLater start and stop their
	/// coroutines on this object.
	/// </summary>
	public static MessageLogic Self;

	/// <summary>
	/// Assigned by the static constructor from AddComponent; Start_SendReLogin and getInstance go
	/// through it.
	/// </summary>
	public static MessageLogic instance;	
	/// <summary>
	/// Seconds each single address gets to report MessageManage.IsConnected in ConnectLogin and
	/// ConnectGame before the next address is tried; the count uses Time.deltaTime, so it is scaled
	/// frame time.
	/// </summary>
	public static float OneConnOutTime = 3;
	public static float ConnOutTime = 5;//秒
	
	public static event Event_MessageArrivaled event_MessageArrivaled;
	/// <summary>
	/// Raised by DecodeMsg_3_10 for every 3-10 message, with the sender's player index or 255 when
	/// type1 is not 3.
	/// </summary>
	internal static Event_RollChat event_RollChat;

	public static event Event_Player_Change event_DeskPlayerChangeInfo;
	public static event Event_Desk event_Desk;
	public static event Event_Chat event_Chat;
	public static event Event_Login event_Login;
	public static event Event_LoginGame event_LoginGame;
	public static event Event_BeginLogin event_BeginLogin;
	public static event Event_ConnectResult event_ConnectResult;
	public static event Event_Socket_Close event_Socket_Close;
	public static event Event_Chat_Tool event_chat_tool;
	public static event Event_SetSound event_SetSound;
	public static event Event_ShowHideSound event_ShowHideSound;//显示隐藏声音按钮
	public static event Event_SetColor event_SetColor;
	public static event Event_SwitchChange event_SwitchChange;
	
	/// <summary>
	/// Holds a LoginState value as an int; it changes in Login_server_sp, ConnectLogin, OnLogin,
	/// OnLoginGame, ReconnectGame and Clear.
	/// </summary>
	private int m_LoginState = 0;
	/// <summary>
	/// Server clock from the keepalive reply; it stays 0 until that reply arrives, and
	/// Timer_Onsecond adds one each second only after it is non-zero.
	/// </summary>
	private int Time_Server = 0;

	/// <summary>
	/// Set when the server reports the account logged in elsewhere (2-2); SendKeepLive clears it
	/// once it finds the link down.
	/// </summary>
	private bool IsKick = false;

	public static MyGameInfo MyGameInfo = new MyGameInfo();
	/// <summary>
	/// Sequence number written into each keepalive; it rises after every send and is reset by
	/// Clear. As a ushort it wraps to 0 after 65535.
	/// </summary>
	private ushort KeepLiveCount = 0;

	/// <summary>
	/// Written by OnSocket_Close and consumed in Update, which raises event_Socket_Close with it
	/// and then resets it to 0, so each close is reported once, from Update.
	/// </summary>
	private int socket_Close_Type = 0;//0未断开，1 是连接中被断开，2 是游戏中被断开

	/// <summary>
	/// Time.time of the last decoded message, or of the moment a connection was made; 0 means unset
	/// and turns off the 20-second silence check in Timer_Onsecond.
	/// </summary>
	private float LastRevMsgTime;

    /// <summary>
    /// When true, Timer_Onsecond treats a lost connection as a drop and calls StartReconnectGame.
    /// OnLoginGame sets it; each connect loop, ReconnectGame, Clear and the kick handler clear it.
    /// The setter logs every change.
    /// </summary>
    public bool CheckDisconnect
    {
        get
        {
            return _checkDisconnect;
        }
        set
        {
            _checkDisconnect = value;
            Debug.Log("CheckDisconnect=" + value);
        }
    }

    /// <summary>
    /// Regaining focus in the game scene closes the socket on purpose, so the one-second timer
    /// reconnects if it is running and CheckDisconnect is set. isFocusReconnect stays true only
    /// when focus came back within 10 seconds, and ReconnectGame then skips its loading message.
    /// Example: focus lost at 100 s and back at 105 s gives 5 s and a quiet reconnect; back at 115
    /// s gives 15 s and the message shows.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        if (isFocus)
        {
            if (UIGlobal.IsGameScene())
            {
                isFocusReconnect = true;

                if (Time.realtimeSinceStartup - focusLostTime > 10)
                {
                    isFocusReconnect = false;
                }
                
                CloseSocket();
            }
        }
        else
        {
            // Uses real time since startup, so a paused or slowed game clock does not shorten the
            // measured absence.
            focusLostTime = Time.realtimeSinceStartup;
        }

    }

    /// <summary>
    /// Runs on first use of the type; creating the GameObject here brings the component into the
    /// scene, so no scene object has to carry it.
    /// </summary>
    static MessageLogic()
	{
		GameObject self = new GameObject("MessageLogicObj");
		instance = self.AddComponent<MessageLogic>();
	}

    /// <summary>
    /// Turns off all Unity logging, caps the frame rate at 30, keeps the screen awake and loads
    /// strings, config and preferences, all before Start subscribes to network events.
    /// </summary>
    void Awake()
    {
        UnityEngine.Debug.logger.logEnabled = false;
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GameString.Init();
        GameConfig.InitGameConfig();
        GameConfig.InitPrefs();
    }

    
    /// <summary>
    /// Unity calls this when AddComponent builds the component, and that is how Self gets assigned
    /// even though the constructor is private.
    /// </summary>
    private MessageLogic()
    {
        Self = this;
    }

	public static MessageLogic getInstance()
	{
        return instance;
	}

    /// <summary>
    /// Attaches the current thread to the Android JNI, then hooks MessageManage's arrival and close
    /// events and Desk's change events; all incoming traffic reaches this class through these
    /// subscriptions.
    /// </summary>
    private void Start()
    {
        AndroidJNI.AttachCurrentThread();
        MessageManage.event_MessageArrivaled += new Event_MessageArrivaled(OnDateArrivaled);
        MessageManage.event_Socket_Close += new Event_Socket_Close(OnSocket_Close);
        Desk.event_Desk += new Event_Desk(OnDeskChange);
        Desk.event_DeskPlayerChangeInfo += new Event_Player_Change(OnDeskPlayerChangeInfo);
        Desk.InitDeskPlayer();

        Time_Server = 0;
    }

    /// <summary>
    /// MessageManage.pre_Decode is called once per frame, and only while connected. Close
    /// notifications are raised here, from the flag OnSocket_Close leaves, and not in that handler.
    /// </summary>
    private void Update()
    {
        if (MessageManage.IsConnected == true)
        {
            MessageManage.pre_Decode();
        }

        if (socket_Close_Type > 0)
        {
            if (event_Socket_Close != null)
            {
                event_Socket_Close(socket_Close_Type);
            }
            socket_Close_Type = 0;
        }
    }


    /// <summary>
    /// Runs every second once the game login succeeds. While connected, it closes the socket once
    /// after more than 20 seconds without any message; isHeatTickClose blocks a second close until
    /// a new connection resets it. While disconnected with CheckDisconnect set, it clears the flag,
    /// stops itself and starts the reconnect. A silent link is therefore dropped on one tick and
    /// recovered on the next.
    /// </summary>
    private void Timer_Onsecond()
    {
        if (Time_Server > 0)
            Time_Server++;

        if (MessageManage.IsConnected == true)
        {
            if (LastRevMsgTime > 0 && (Time.time - LastRevMsgTime) > 20 && !isHeatTickClose)
            {
                Debug.Log("Timer_Onsecond close");
                isHeatTickClose = true;
                CloseSocket();
            }
        }
        else
        {
            Debug.Log("Timer_Onsecond  IsClose ?" + LastRevMsgTime + "," + (Time.time - LastRevMsgTime > 25) + "," + isHeatTickClose + ",CheckDisconnect="+CheckDisconnect);
            if (CheckDisconnect)
            {
                isSocketError = false;
                CheckDisconnect = false;

                disconnectTime = Time.time;
                CloseSocket();
                StopTimerOnsecond();
                StartReconnectGame();
            }
        }
    }

    private void OnGUI()
    {
    }

	/// <summary>
	/// Decodes first and only then records the time and forwards the message, so
	/// event_MessageArrivaled listeners see the state the DecodeMsg handlers have already updated.
	/// </summary>
	private void OnDateArrivaled(MessageDate msg)
	{
		DecodeGameMsg(msg);
        LastRevMsgTime = Time.time;
		if(event_MessageArrivaled!=null)
		{
			event_MessageArrivaled(msg);
		}	
	}

	/// <summary>
	/// Only records the kind of close for Update to forward. The value comes from m_LoginState
	/// alone: 2 when the game session was established (Login_Logining), otherwise 1.
	/// </summary>
	private void OnSocket_Close(int type)
	{	
		socket_Close_Type = 1;
        if(m_LoginState == (int)LoginState.Login_Logining )
		{
			socket_Close_Type = 2;
		}
	}

	/// <summary>
	/// Desk changes are passed on only while connected, so updates that arrive after a disconnect
	/// do not reach the UI.
	/// </summary>
	private void OnDeskChange(int type, string errDesc)
	{
		if(!MessageManage.IsConnected)
			return;
        
		if(event_Desk != null)
		{
			event_Desk(type, errDesc);
		}
	}

	private void OnDeskPlayerChangeInfo(Player p, int type)
	{
		if(!MessageManage.IsConnected)
			return;

		if(event_DeskPlayerChangeInfo != null)
		{
			event_DeskPlayerChangeInfo(p, type);
		}
	}
    /// <summary>
    /// Static relays let any caller raise these settings events without a reference to the
    /// instance; with no subscribers they do nothing.
    /// </summary>
    public static void OnSetChange(int id, bool val)
    {
        if (event_SwitchChange != null)
        {
            event_SwitchChange(id,val);
        }
    }
    public static void OnGameSoundSet(int type, bool On_Off,float value)
    {
        if (event_SetSound != null)
        {
            event_SetSound(type, On_Off, value);
        }
    }
    public static void showHideSound(bool isShow)
    {
        if (event_ShowHideSound != null)
        {
            event_ShowHideSound(isShow);
        }
    }

    public static void OnDeskColorSet(int type, int value)
    {
        if (event_SetColor != null)
        {
            event_SetColor(type, value);    
        }
    }

	/// <summary>
	/// Restarts the 15-second keepalive loop with its first send immediately. Cancelling first
	/// keeps a repeated game login after a reconnect from stacking a second loop that would double
	/// the rate.
	/// </summary>
	private void KeepLive()
    {
        CancelInvoke("SendKeepLive");
        InvokeRepeating("SendKeepLive", 0f, 15);
	}

    /// <summary>
    /// Stops its own repetition as soon as the link is down, so after a reconnect KeepLive must be
    /// called again; OnLoginGame does this.
    /// </summary>
    private void SendKeepLive()
    {
        if (MessageManage.IsConnected)
        {
            SendMsg_KeepLive();
        }
        else
        {
            instance.CancelInvoke("SendKeepLive");

            if (IsKick == true)
            {
                IsKick = false;
            }
        }
	}

	private void LoginFailureCall()
	{
        m_LoginState = (int)LoginState.Login_LoginFailed;
	}

    /// <summary>
    /// Full sign-out: Clear resets the session state, then GameBridge revokes the authorization and
    /// GameSDK clears the visitor account.
    /// </summary>
    public void LogOff()
    {
        Clear();
        GameBridge.Instance.CancelAuthorize();
        GameSDK.ClearVisitorAccount();
    }

    public void StopTimerOnsecond()
    {
        CancelInvoke("Timer_Onsecond");
    }

    /// <summary>
    /// Does not cancel an existing Timer_Onsecond repeat before starting one, whereas OnLoginGame
    /// cancels before restarting.
    /// </summary>
    public void StartTimerOnsecond()
    {
        InvokeRepeating("Timer_Onsecond", 0, 1f);
    }

	/// <summary>
	/// Returns the class to its pre-login state: connectors released, login state None, counters
	/// and timers zeroed, stored game server addresses blanked. StopAllCoroutines comes before the
	/// coroutine fields are nulled, so no running ConnectLogin, ConnectGame or ReconnectGame is
	/// left going without a handle. CheckDisconnect is cleared before CloseSocket so the close is
	/// not taken as a drop to recover from.
	/// </summary>
	public void Clear()
	{
		EndLogin();
		EndLoginGame ();

		m_LoginState = (int)LoginState.Login_None;


		Time_Server = 0;
		KeepLiveCount = 0;
        socket_Close_Type = 0;

        LastRevMsgTime = 0;

        // GameIP and GamePort hold the two game server entries from the last 1-1 reply; they stay
        // blank until a new login fills them.
        for (int i = 0; i < GameIP.Length; i++)
        {
            GameIP[i] = string.Empty;
            GamePort[i] = 0;
        }

        
        StopAllCoroutines();

        disconnectTime = float.MaxValue;
        isSocketError = false;
        isReceive_1_1 = false;
        isReceive_2_1 = false;
        CheckDisconnect = false;
        loginConnecter = null;
        loginCoroutine = null;
        gameConnecter = null;
        gameCoroutine = null;

        CloseSocket();
        CancelInvoke("Timer_Onsecond");
	}

    /// <summary>
    /// Resets the table UI panels and the desk model (Room, Desk, GameRun) to an empty table; Me's
    /// PlayerIndex 255 is the value used elsewhere for having no seat. Playback panels are closed
    /// only when playback is active.
    /// </summary>
    public void ClearGloble()
    {
        Debug.Log("ClearGloble");
        UIMsgBox.Hide();

        UIUserInfo.Self.Clear();
        UIGameTips.Self.Clear();
        UIPatternTip2.Self.Hide();
        UIDisconnection.Self.HideAll();
        UITopInfo.Self.Clear();
        UIRubPoker2.Self.Clear();
        UIPoker.Self.Init();
        UIChip.Self.Init();
        UIEndCount.Self.Clear();
        GameRun.Self.HideAllButton();

        UIVoice.Instance.ClearPlayerVoices();
        UIChat2.Self.HideDuanyu();

        Room.Clear();
        Desk.Players[0] = new Player();
        Desk.Me.playState.playState = default(UserState);
        Desk.DeskState = DeskState.D_STATE_WAIT_START;
        Desk.Me.PlayerIndex = 255;
        Desk.Me.Enable = false;
        Desk.Clear();

        GameRun.Self.curSelectedLookDeskId = int.MaxValue;
        GameRun.Self.isLook = false;
        GameRun.Self.bankerBaseScore = 0;

        if (GameRun.Self.isPlayback)
        {
            GameRecordDetail.Self.HidePlayback();
            GameRecordDetail.Self.Hide(); 
        }
    }

    public static void CloseSocket()
	{
		MessageManage.CloseSocket ();
	}

	/// <summary>
	/// Several senders pass this result back to their callers; the 3-x senders do not and return 0
	/// or nothing.
	/// </summary>
	private static int SendMessage(MessageDate msg)
	{
		return MessageManage.SendMessage(msg);
	}

    private static void InitMessageHead(MessageDate Msg, ushort cmd, ushort scmd)
	{
		MessageManage.InitMessageHead(Msg,cmd,scmd);
	}
    /// <summary>
    /// Logs in with no nickname and the configured GameConfig.GameCurrSP; the result is
    /// Login_server_sp's immediate return code, not the outcome of the login.
    /// </summary>
    public int Login_server(string id,string pw)
	{
        return Login_server_sp(id, pw, string.Empty, GameConfig.GameCurrSP);
	}


    /// <summary>
    /// Holds only the coroutine started most recently by either ActionLater overload, so
    /// CancelActionLater can stop only that one, and earlier pending actions still run.
    /// </summary>
    static IEnumerator ie;
    /// <summary>
    /// 延时delay秒后 执行action方法
    /// </summary>
    public static void ActionLater(float delay, System.Action action)
    {
        ie = Action(delay, action);
        Self.StartCoroutine(ie);
    }

    /// <summary>
    /// The action runs after delay seconds of scaled game time; if the coroutine is stopped first,
    /// it never runs.
    /// </summary>
    static IEnumerator Action(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);
        action.Invoke();
    }

    /// <summary>
    /// 下一帧执行action方法
    /// </summary>
    public static void ActionLater(System.Action action)
    {
        ie = Action(action);
        Self.StartCoroutine(ie);
    }

    /// <summary>
    /// Yielding null once pushes the action to the next frame.
    /// </summary>
    static IEnumerator Action(System.Action action)
    {
        yield return null;
        action.Invoke();
    }

    public static void CancelActionLater()
    {
        if (ie != null)
        {
            Self.StopCoroutine(ie);
        }
    }



    /// <summary>
    /// 延时重新登录游戏服务器
    /// </summary>
    /// <param name="t">时间</param>
    public static void Start_SendReLogin(float t)
    {
        instance.StartCoroutine(instance.DelaySendReLogin(MyGameInfo.userid, MyGameInfo.pwd,MyGameInfo.nick,MyGameInfo.sp, t));
    }

    IEnumerator DelaySendReLogin(string id, string pw, string nick, int sp, float delTime)
    {
        yield return new WaitForSeconds(delTime);

        Login_server_sp(id, pw, nick, sp);
    }

    /// <summary>
    /// Returns -2 and does nothing while a login is in progress or has succeeded. Otherwise it
    /// stores the credentials in MyGameInfo, raises event_BeginLogin and returns 0 at once, while
    /// the real work goes on in the ConnectLoginServer coroutine. Its callback is called only at
    /// the end of ConnectLogin's failure path; on success ConnectLogin exits without calling it.
    /// </summary>
    public int Login_server_sp(string id, string pw, string nick, int sp)
    {
        Debug.Log("Login_server_sp m_LoginState:" + m_LoginState);

        if (m_LoginState != (int)LoginState.Login_None && m_LoginState != (int)LoginState.Login_LoginFailed)
        {
            return -2;
        }

        m_LoginState = (int)LoginState.Login_Login;
        MyGameInfo.Clear();
        MyGameInfo.userid = id;
        MyGameInfo.pwd = pw;
        MyGameInfo.sp = sp;
        MyGameInfo.nick = nick;

        if (event_BeginLogin != null)
        {
            event_BeginLogin();
        }

        ConnectLoginServer((b) =>
        {
            // On failure the user picks exit or retry; the retry first resets m_LoginState to None
            // so that the recursive call gets past the guard above.
            if (!b)
            {
                EndLogin();
                if (loginCoroutine != null)
                {
                    StopCoroutine(loginCoroutine);
                }   
                UILoading.Hide();

                UIMsgBox.ShowMsgBox("[7e5023FF]登录失败,请再次尝试.[-]", () => { GameSDK.ExitApp(); }, () =>
                {
                    CloseSocket();
                    m_LoginState = (int)LoginState.Login_None;
                    Login_server_sp(id,pw,nick,sp);
                }, "退出", "重试");
            }
        });


        Debug.Log(string.Format("Login_server_sp:id = {0},nick = {1},sp = {2}",id,nick,sp));
        return 0;
    }

    /// <summary>
    /// Retry action of the reconnect failure dialog. The socket is closed first because
    /// StartReconnectGame does nothing while MessageManage reports a connection.
    /// </summary>
    void ReconnectLogin()
    {
        CloseSocket();
        Debug.Log("ReconnectLogin");
        m_LoginState = (int)LoginState.Login_None;

        StartReconnectGame();
    }

    #region 重连游戏

    /// <summary>
    /// Stops the previous login coroutine and starts a fresh ConnectLogin over the configured login
    /// addresses.
    /// </summary>
    Coroutine ConnectLoginServer(System.Action<bool> callback = null)
    {
        if (loginCoroutine != null)
        {
            StopCoroutine(loginCoroutine);
        }
        loginCoroutine = ConnectLogin(GameConfig.LoginIPs, GameConfig.LoginIPPorts, callback);
        return StartCoroutine(loginCoroutine);
    }

	/// <summary>
	/// Tries each login address in order: connect, wait up to OneConnOutTime for the socket, send
	/// 1-1, wait up to SendMsgOutTime for the reply, and on a success reply (1 or 2) run
	/// ConnectGame to the game servers that reply named. The first game connection that is still up
	/// afterwards ends the whole attempt. A non-null loginConnecter marks an attempt as already
	/// running and makes this one exit at once, without calling callback.
	/// </summary>
	private IEnumerator ConnectLogin(List<string> LoginIP, List<int> LoginPort, System.Action<bool> callback = null)
    {
        if (loginConnecter!=null)
        {
            Debug.Log("!!!! StartConnectLoginServer  IsConnecting !!!!");
            yield break;
        }
        loginConnecter = new SocketConnecter(LoginIP, LoginPort);
        float timeout = 0;

        for(int i = 0;i<LoginIP.Count;i++)
        {
            CheckDisconnect = false;

            // If the previous address is still connected, it is closed, with a 5-second pause
            // before the next one is dialed.
            if (i > 0 && MessageManage.IsConnected)
            {
                CloseSocket();
                yield return new WaitForSeconds(5);
            }

            // The flags are reset for each address so that a reply or error from the previous try
            // cannot end this try's wait loops.
            CloseSocket();

            isReceive_1_1 = false;
            isSocketError = false;
            m_LoginState = (int)LoginState.Login_None;

            print("开始连接登录服务器：" + LoginIP[i]);
            loginConnecter.Connect(i);
            timeout = 0;

            while (!MessageManage.IsConnected && timeout < OneConnOutTime)
            {
                timeout += Time.deltaTime;
                yield return null;
            }

            if (MessageManage.IsConnected)
            {
                print("成功连接登录服务器：" + LoginIP[i]);

                // Unless GameConfig.isHttpUserDefalutPort is set, GameConfig.URL_HOST follows
                // whichever login address answered.
                if (!GameConfig.isHttpUserDefalutPort)
                {
                    GameConfig.URL_HOST = loginConnecter.currentConnectIp;
                }

                timeout = 0;

                m_LoginState = (int)LoginState.Login_Login;
                isHeatTickClose = false;
                // Starting the silence clock at connect time makes Timer_Onsecond's 20-second
                // check measure from this connection and not from an earlier one.
                LastRevMsgTime = Time.time;
                SendMsg_1_1(MyGameInfo.userid, MyGameInfo.pwd, MyGameInfo.nick, MyGameInfo.sp, GameConfig.GameId,GameConfig.VersionId, (byte)Application.platform);

                // DecodeMsg_1_1 sets isReceive_1_1 when Update decodes the reply; the loop yields
                // every frame so that can happen.
                while(timeout < SendMsgOutTime && !isReceive_1_1 )
                {
                    timeout += Time.deltaTime;
                    yield return null;
                }

                Debug.Log("isReceive_1_1 :"+isReceive_1_1);
                if (isReceive_1_1)
                {
                    Debug.Log("isReceive_1_1 true ret_1_1:" + ret_1_1);
                    // By now DecodeMsg_1_1 has filled GameIP/GamePort and its OnLogin call has
                    // closed the login socket, so ConnectGame starts from a closed link toward
                    // those two entries.
                    if (ret_1_1 == 1 || ret_1_1 == 2)
                    {
                        gameCoroutine = ConnectGame(GameIP, GamePort, null);

                        yield return StartCoroutine(gameCoroutine);

                        // Success is judged by the link still being up after ConnectGame;
                        // otherwise the loop moves on to the next login address.
                        if (MessageManage.IsConnected)
                        {
                            EndLogin();
                            yield break;
                        }
                    }
                }
            }
        }
        // Reached only when no address led to a kept game connection: the socket is closed, the
        // state becomes LoginFailed if the link is down, and callback gets the connection flag as
        // it stands after the close.
        MessageManage.CloseSocket();

        if (!MessageManage.IsConnected)
        {
            m_LoginState = (int)LoginState.Login_LoginFailed;
        }

        if (callback != null)
        {
            callback(MessageManage.IsConnected);
        }
        print("登录登录服务器失败");
        EndLogin();
    }

    /// <summary>
    /// Clearing the connector is what lets a later ConnectLogin get past its guard.
    /// </summary>
    void EndLogin()
    {
        if(loginConnecter!=null)
        {
            loginConnecter.Clear();
        }
        loginConnecter = null;
    }

    /// <summary>
    /// Clearing the connector is what lets a later ConnectGame get past its guard.
    /// </summary>
    void EndLoginGame()
    {
        if (gameConnecter != null)
        {
            gameConnecter.Clear();
        }
        gameConnecter = null;
    }

	/// <summary>
	/// Follows ConnectLogin's pattern for the game servers. It copies the arrays into lists for
	/// SocketConnecter, then for each entry connects, sends 2-1 with the token and uid from the
	/// login, and waits for DecodeMsg_2_1 or isSocketError. The first 2-1 reply ends the attempt
	/// whatever its ret, and the callback gets MessageManage.IsConnected on both exits.
	/// </summary>
	private IEnumerator ConnectGame(string[] ip,int[] sport, System.Action<bool> callback = null)
    {
        if (gameConnecter != null)
        {
            Debug.Log("!!!! StartConnectGameServer  IsConnecting !!!!");
            yield break;
        }

        List<string> ips = new List<string>();
        List<int> ports = new List<int>();

        // sport is indexed within ip's bounds, so it must have at least as many entries as ip.
        for (int i = 0; i < ip.Length;i++)
        {
            ips.Add(ip[i]);
            ports.Add(sport[i]);
        }

        print("开始连接游戏服务器！！！");
        gameConnecter = new SocketConnecter(ips, ports);
        float timeout = 0;

        for (int i = 0; i < ips.Count; i++)
        {
            CheckDisconnect = false;
            if (i > 0 && MessageManage.IsConnected)
            {
                CloseSocket();
                yield return new WaitForSeconds(5);
            }
            CloseSocket();

            isReceive_2_1 = false;
            isSocketError = false;

            timeout = 0;

            print("开始连接游戏服务器:  " + ips[i]);
            gameConnecter.Connect(i);

            while (!MessageManage.IsConnected && timeout < OneConnOutTime)
            {
                timeout += Time.deltaTime;
                yield return null;
            }

            print("连接游戏服务器结果:  " + MessageManage.IsConnected);
            if (MessageManage.IsConnected)
            {
                timeout = 0;
                isHeatTickClose = false;
                LastRevMsgTime = Time.time;
                SendMsg_2_1(MyGameInfo.token, MyGameInfo.uid, MyGameInfo.sp, GameConfig.GameId, MyGameInfo.userid, MyGameInfo.pwd);

                while (timeout < SendMsgOutTime && !isReceive_2_1 && !isSocketError)
                {
                    timeout += Time.deltaTime;
                    yield return null;
                }

                // A reply counts even when its ret is not 1; in that case OnLoginGame has already
                // set LoginFailed.
                if (isReceive_2_1)
                {
                    EndLoginGame();
                    if (callback != null)
                    {
                        callback(MessageManage.IsConnected);
                    }
                    yield break;
                }
                else
                {
                    print("没有收到2-1回包！！");
                }
            }
        }
        print("连接游戏服务器失败！");
        CloseSocket();
        EndLoginGame();

        if (callback != null)
        {
            callback(MessageManage.IsConnected);
        }
    }

    /// <summary>
    /// Does nothing while connected. Otherwise it releases both connectors and stops every login,
    /// game and reconnect coroutine before starting a new ReconnectGame, so only one recovery runs
    /// at a time.
    /// </summary>
    public void StartReconnectGame()
    {
        if (MessageManage.IsConnected)
            return;

        EndLogin();
        EndLoginGame();

        if (loginCoroutine != null)
        {
            StopCoroutine(loginCoroutine);
        }

        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
        }

        if (ReconnectGameEnumerator != null)
        {
            StopCoroutine(ReconnectGameEnumerator);
        }

        ReconnectGameEnumerator = ReconnectGame();
        StartCoroutine(ReconnectGameEnumerator);
    }

    private IEnumerator ReconnectGameEnumerator;

    /// <summary>
    /// Recovery sequence: in the game scene as a seated player, first retry the game servers known
    /// from the last login, then make up to 5 full passes through ConnectLogin, stopping once a
    /// connection is up. If the direct retry succeeds, the loop breaks at i = 0 without any pass;
    /// if everything fails, there are 5 passes with a 2-second wait before each of the last four.
    /// The failure dialog's retry is ReconnectLogin.
    /// </summary>
    IEnumerator ReconnectGame()
    {
        CheckDisconnect = false;
        if(!isFocusReconnect)
        {
            UILoading.ShowMsg("连接服务器中...");
        }
        // The focus flag is used once and then reset, so later reconnects show the message again.
        isFocusReconnect = false;

        if(UIGlobal.IsGameScene() && !GameRun.Self.isLook)
        {
            gameCoroutine = ConnectGame(GameIP, GamePort);
            yield return StartCoroutine(gameCoroutine);
        }

        for (int i = 0; i < 5; i++)
        {
            if (MessageManage.IsConnected)
            {
                break;
            }
            else
            {
                if (i > 0)
                {
                    print("等待2秒再连接");
                    yield return new WaitForSeconds(2);
                }
            }

            Debug.Log("ReconnectGame  " + i+ ",Token="+MessageManage.MessageToken+",uid="+ MessageManage.MessageUid);

            float time = Time.realtimeSinceStartup;
            loginCoroutine = ConnectLogin(GameConfig.LoginIPs, GameConfig.LoginIPPorts);
            yield return StartCoroutine(loginCoroutine);
            Debug.Log("ReconnectGame  Over " + MessageManage.IsConnected +" "+( Time.realtimeSinceStartup-time));
        }

        isSocketError = false;
        UILoading.Hide();

        if (!MessageManage.IsConnected)
        {
            m_LoginState = (int)LoginState.Login_None;
            UIMsgBox.ShowMsgBox("[7e5023FF]无法连接服务器,请再次尝试或重新登录[-]", () => { GameSDK.ExitApp(); }, ReconnectLogin, "退出游戏", "重试");
        }

        // A null field marks that no reconnect is running.
        ReconnectGameEnumerator = null;
    }
    #endregion

	// 1 协议
	public static int SendMsg_1_1(string uname, string pwd, int sp)
	{
		// Short form: no nickname, the configured game and version ids, and the running platform
		// as one byte.
		return SendMsg_1_1(uname,pwd,string.Empty,sp, GameConfig.GameId, GameConfig.VersionId, (byte)Application.platform);
	}

	/// <summary>
	/// Builds the 1-1 login request at fixed offsets: username at bytes 0-31, password 32-63, sp as
	/// 16 bits at 64, nickname 66-97, platform 98, GameId 99-102, VersionId 103-106, a 1 at 107,
	/// three zeros at 108-110 and a zero int at 111, so MessageSize is always 115. Returns -1 or -2
	/// without sending when the username or password is longer than 32 characters; otherwise
	/// returns MessageManage's send result.
	/// </summary>
	public static int SendMsg_1_1(string uname, string pwd, string nick, int sp, int GameId,int VersionId, byte platform)
	{
		MessageDate Msg = new MessageDate();
		if(uname.Length > 32)
		{
			return -1;
		}
		if(pwd.Length > 32)
		{
			return -2;
		}
		InitMessageHead(Msg,1,1);

		int Count = 0;
		int end = 0;
		byte[] name = System.Text.Encoding.UTF8.GetBytes(uname);

		Array.Copy(name,0,Msg.MessageValue,Count,name.Length);
		Count += 32;

        string pwdmd5 = pwd;
        // A password of exactly 32 characters is sent unchanged, any other non-empty password goes
        // through MessageDate.JalrevexPwdMd5, and an empty one writes no bytes.
        if (!pwd.Equals(string.Empty) && pwd.Length != 32)
        {
            pwdmd5 = MessageDate.JalrevexPwdMd5(pwd);
        }
	    name = System.Text.Encoding.UTF8.GetBytes(pwdmd5);
	    Array.Copy(name, 0, Msg.MessageValue, Count, name.Length);
	    Count += 32;

        GameZXMath.Short16ToBytes((Int16)sp, Msg.MessageValue, Count);
        Count += 2;

		name = System.Text.Encoding.UTF8.GetBytes(nick);
		int namelen = name.Length;
		// Capped at 31 bytes so the nickname never writes the last byte of its 32-byte slot; Count
		// still advances by the full 32.
		if(namelen > 31)
		{
			namelen = 31;
		}
		Array.Copy(name,0,Msg.MessageValue,Count,namelen);
		Count +=32;

		Msg.MessageValue[Count] = platform;
		++Count;

		GameZXMath.Int32ToBytes(GameId, Msg.MessageValue, Count);
		Count += 4;

		GameZXMath.Int32ToBytes(VersionId, Msg.MessageValue, Count);
		Count += 4;

		Msg.MessageValue[Count] = (byte)1;
		++Count;

		Msg.MessageValue[Count] = (byte)0; //是否从玩家内存移动到房间的标志（如果玩家内存中存在，必须从游戏服务器玩家内存中清除）
		++Count;
		Msg.MessageValue[Count] = (byte)0;
		++Count;
		Msg.MessageValue[Count] = (byte)0;
		++Count;

		GameZXMath.Int32ToBytes(end,Msg.MessageValue,Count);
		Count += 4;

		Msg.MessageSize = (ushort)Count;

		int ret = SendMessage(Msg);
        Debug.Log("SendMsg_1_1>uname:" + uname + " nick:" + nick + " sp:" + sp + " gameid:" + GameId + " versionid:" + VersionId + " platform:" + platform+",isSend="+ret);
        return ret;
	}

	/// <summary>
	/// Body is a single byte of value 1, so MessageSize is 1.
	/// </summary>
	public static int SendMsg_1_2()
	{
		MessageDate Msg = new MessageDate();
		int Index = 0;
		
		
		InitMessageHead(Msg,1,2);
		
		Msg.MessageValue[Index] = (byte)1;
		++Index;
		
		Msg.MessageSize = (ushort)Index;

		return SendMessage(Msg);
	}
	// 2协议
    public static int SendMsg_2_1(int token, int uid, int sp, int gameid, string uname, string pwd)
	{

        // Layout: sp at bytes 0-3, gameid 4-7, username 8-39 with a zero right after its bytes,
        // password 40-71, a zero int at 72-75 and the platform byte at 76, so MessageSize is 77.
        // The same 32-character limits as SendMsg_1_1 return -1 and -2.
        Debug.Log("SendMsg_2_1 token:" + token + " uid:" + uid + " sp:" + sp + " gameid:" + gameid + " uname:" + uname);

		MessageDate Msg = new MessageDate();
        string pwdmd5;
		int Index = 0;
		int End = 0;

		if(uname.Length > 32)
		{
			return -1;
		}
		if(pwd.Length > 32)
		{
			return -2;
		}
		
		InitMessageHead(Msg,2,1);

        GameZXMath.Int32ToBytes(sp, Msg.MessageValue, Index);
        Index += 4;

        GameZXMath.Int32ToBytes(gameid, Msg.MessageValue, Index);
        Index += 4;

		byte[] uids = System.Text.Encoding.UTF8.GetBytes(uname);
		Array.Copy(uids,0, Msg.MessageValue, Index, uids.Length);
		Msg.MessageValue[Index + uids.Length] = 0;
		Index += 32;
        

        // Same password rule as SendMsg_1_1: 32 characters go unchanged, other non-empty values
        // are converted, and an empty one sends nothing.
        if (pwd.Length == 32)
        {
            pwdmd5 = pwd;
            uids = System.Text.Encoding.UTF8.GetBytes(pwdmd5);
        }
        else if (!pwd.Equals(string.Empty))
        {
            pwdmd5 = MessageDate.JalrevexPwdMd5(pwd);
            uids = System.Text.Encoding.UTF8.GetBytes(pwdmd5);
        }
        else
        {
            uids = System.Text.Encoding.UTF8.GetBytes(pwd);
        }

	    Array.Copy(uids, 0, Msg.MessageValue, Index, uids.Length);
		Index += 32;
		
		GameZXMath.Int32ToBytes(End, Msg.MessageValue, Index);
		Index += 4;

		Msg.MessageValue[Index] = (byte)Application.platform;
		++Index;
		
		Msg.MessageSize = (ushort)Index;

		return SendMessage(Msg);

	}

	public static int SendMsg_2_3(byte opt, int val)
	{
		MessageDate Msg = new MessageDate ();
		InitMessageHead(Msg,(int)MessageCmd.Cmd_JinRu,(int)MessageJinRuSub.Cmd_2_3);
		Msg.WriteDate (opt);
		Msg.WriteDate (val);
		return SendMessage(Msg);
	}

    public static int SendMsg_2_10()
	{
		MessageDate Msg = new MessageDate ();
		InitMessageHead(Msg,2,10);
		byte opt = 0x01;
		Msg.WriteDate (opt);
		return SendMessage(Msg);
    }

    /// <summary>
    /// Field order on the wire is type, nickname in a 32-byte field, sex, then headId, so headId is
    /// written after sex even though it comes before sex in the parameters.
    /// </summary>
    public static void SendMsg_2_80(byte type, byte headId, byte sex, string nick)
    {
        Debug.Log("SendMsg_2_80 type:" + type + " headId:" + headId + " sex:" + sex + " nick:" + nick);
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_80);
        Msg.WriteDate(type);
        Msg.WriteDate(nick, 32);
        Msg.WriteDate(sex);
        Msg.WriteDate(headId);
        SendMessage(Msg);
    }


    public static void SendMsg_2_81(byte type, byte level, string content)
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_81);
        Msg.WriteDate(type);
        Msg.WriteDate(level);
        // content is written with its own character count as the width argument, where other
        // senders pass a fixed width such as 32 or 36.
        Msg.WriteDate(content, content.Length);
        SendMessage(Msg);
    }

    /// <summary>
    /// Copies the key's UTF-8 bytes from offset 0 but fixes MessageSize at 6, so only the first six
    /// bytes go out, whatever the key's length.
    /// </summary>
    public static void SendMsg_2_106(string key)
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_106);
        int count = 0;
        byte[] name = System.Text.Encoding.UTF8.GetBytes(key);

        Array.Copy(name, 0, Msg.MessageValue, count, name.Length);
        count = count + 6;

        Msg.MessageSize = (ushort)count;

        SendMessage(Msg);
    }

    public static void SendMsg_2_107()
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_107);
        Msg.WriteDate(0);
        SendMessage(Msg);
    }

    /// <summary>
    /// Shows a loading message before asking to leave the table; DecodeMsg_2_108 goes back to the
    /// hall on success.
    /// </summary>
    public static void SendMsg_2_108()
    {
        UILoading.ShowMsg("正在加载...");

        byte task = 1;

        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_108);
        Msg.WriteDate(task);
        SendMessage(Msg);
    }

    public static void SendMsg_2_109()
    {
        byte type = 1;
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_109);
        Msg.WriteDate(type);
        SendMessage(Msg);
    }




    public static void SendMsg_2_110()
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_110);
        Msg.WriteDate(1);
        SendMessage(Msg);
    }

    public static void SendMsg_2_111()
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_111);
        Msg.WriteDate(1);
        SendMessage(Msg);
    }

    public static void SendMsg_2_113()
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_113);
        Msg.WriteDate(1);
        SendMessage(Msg);
    }
    /// <summary>
    /// Sends nothing when city is empty, the literal "null" or empty by Utility.IsNullOrEmpty. Only
    /// the city goes into the message, in a 36-byte field; the coordinates appear only in the log.
    /// </summary>
    public void SendMsg_2_118(double longitude, double latitude, string city)
    {
        if (city.Equals(string.Empty) || city.Equals("null") || Utility.IsNullOrEmpty(city))
        {
            return;
        }
        MessageDate Msg = new MessageDate();
        MessageManage.InitMessageHead(Msg, (int)MessageCmd.Cmd_JinRu, (int)MessageJinRuSub.Cmd_2_118);
        Debug.Log("SendMsg_2_118 longitude:" + longitude + " latitude:" + latitude + " city:" + city);

        Msg.WriteDate(city, 36);
        MessageManage.SendMessage(Msg);
    }

    // 3协议
    public static void SendMsg_3_5(int type)
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, (int)MessageCmd.Cmd_DeskInfo, (int)MessageDesk.Cmd_3_5);
        Msg.WriteDate(type);
        SendMessage(Msg);
    }

	/// <summary>
	/// Short form: dijin 0 and realPwd -1.
	/// </summary>
	public static int SendMsg_3_1(byte opt,int deskid,int pwd, byte playtype, byte min)
	{
        return SendMsg_3_1(opt, deskid, pwd, 0, playtype, min, -1);
    }

    /// <param name="realPwd">真实的牌桌key 仅用于后台 无用 填-1</param>
    public static int SendMsg_3_1(byte opt, int deskid, int pwd, byte dijin, byte playtype, byte min, int realPwd)
    {
        // Layout: opt at 0, deskid 1-4, pwd 5-8, dijin 9, playtype 10, min 11, realPwd 12-15 and
        // the characters from GameSDK.GetRandom(12) from 16. MessageSize is 28 whatever the random
        // string encodes to. Always returns 0, whatever the send does.
        MessageDate Msg = new MessageDate();
        int Index = 0;
        InitMessageHead(Msg, (int)MessageCmd.Cmd_DeskInfo, (int)MessageDesk.Cmd_3_1);

        Msg.MessageValue[Index] = opt;
        ++Index;
        GameZXMath.Int32ToBytes(deskid, Msg.MessageValue, Index);
        Index += 4;
        GameZXMath.Int32ToBytes(pwd, Msg.MessageValue, Index);
        Index += 4;
        Msg.MessageValue[Index] = dijin;
        ++Index;
        Msg.MessageValue[Index] = playtype;
        ++Index;
        Msg.MessageValue[Index] = min;
        ++Index;

        GameZXMath.Int32ToBytes(realPwd, Msg.MessageValue, Index);
        Index += 4;

        byte[] buids = System.Text.Encoding.UTF8.GetBytes(GameSDK.GetRandom(12));

        Array.Copy(buids, 0, Msg.MessageValue, Index, buids.Length);
        Index += 12;

        Msg.MessageSize = (ushort)Index;
        SendMessage(Msg);


        return 0;
    }

    /// <summary>
    /// Plain chat form: range, sender, item and target are all 0.
    /// </summary>
    public static int SendMsg_3_10(byte type1, byte type2, string chatMsg)
    {
        return SendMsg_3_10(type1, type2, 0, 0, 0, 0, 0, chatMsg);
    }

    /// <summary>
    /// Voice form: types 3 and 5, sent from the local player's uid, with path carried as the text.
    /// </summary>
    public static int SendMsg_3_10(string path)
    {
        return SendMsg_3_10(3,5,0,Desk.Me.Uid,0,0,0,path);
    }
    /// <summary>
    /// 发送表情和道具
    /// </summary>
    /// <param name="toolId">道具或者表情ID</param>
    /// <param name="sendUid">发送人uid</param>
    /// <param name="toUid">接收道具人uid</param>
    /// <param name="toSiteId">接收道具人siteid</param>
    /// <returns></returns>
    public static int SendMsg_3_10(int toolId, int sendUid, int toUid, int toSiteId)
    {
        return SendMsg_3_10(3, 3, 0, sendUid, toolId, toUid, toSiteId, string.Empty);
    }

    /// <summary>
    /// Item form: type goes in as type2, the target uid and seat are both 255, and there is no
    /// text.
    /// </summary>
    public static void SendMsg_3_10(byte type, int fromID,byte itemIndex)
    {
        SendMsg_3_10(3, type, 0, fromID, itemIndex, 255, 255, string.Empty);
    }
    /// <summary>
    /// 语音 文字 10 与服务器通讯
    /// </summary>
    /// <param name="fromID">玩家的Uid</param>
    public static void SendMsg_3_10(byte type1,byte type2,byte range,int fromID,string str,int toid,byte itemId)
	{
        // Built entirely with WriteDate: type1, type2, range, fromID, toid, the itemId byte, an
        // int 0, the text's UTF-8 length, the local seat byte when type1 is 3, then the text
        // bytes.
        Debug.Log("SendMsg_3_10 type1:" + type1 + " type2:" + type2 + " range:" + range + " fromID:" + fromID + " str:" + str);
		MessageDate Msg = new MessageDate();
		
		InitMessageHead(Msg,3,10);

		Msg.WriteDate(type1);
		Msg.WriteDate(type2);
		Msg.WriteDate(range);
		Msg.WriteDate(fromID);
        Msg.WriteDate(toid);
        Msg.WriteDate(itemId);
        Msg.WriteDate(0);

        byte[] bstr = System.Text.Encoding.UTF8.GetBytes(str);
        int strlen = bstr.Length;
        Msg.WriteDate(strlen);

        if (type1 == 3)
        {
            Msg.WriteDate(Desk.Me.Siteid);
        }

        Msg.WriteDate(bstr);
        SendMessage(Msg);
	}

	/// <summary>
	///  发送表情和道具
	/// </summary>
	/// <param name="frmID">发送人的uid</param>
	/// <param name="effId">道具或者表情id</param>
	/// <param name="toUid">领受人的uid</param>
	/// <param name="toSiteId">领受人的siteid</param>
	public static int SendMsg_3_10(byte type1, byte type2, byte range, int frmID,int effId, int toUid, int toSiteId, string str)
	{
		// end follows the WriteDate position: 3 bytes plus four ints (16) plus the length int (4)
		// makes 23, or 24 with the seat byte when type1 is 3. The text is then copied raw at that
		// offset with a zero after it, and MessageSize leaves the zero out. For "ab" with type1 3:
		// text at 24-25, zero at 26, size 26.
		MessageDate data = new MessageDate ();
		int end = 0;
		InitMessageHead(data, 3, 10);
		data.WriteDate (type1);
		end++;
		data.WriteDate (type2);
		end++;
		data.WriteDate (range);
		end++;
		data.WriteDate (frmID);
		end += 4;
		data.WriteDate (toUid);
		end += 4;
		// Written after toUid, matching DecodeMsg_3_10, which reads the target uid before the item
		// id.
		data.WriteDate (effId);
		end += 4;
		data.WriteDate (toSiteId);
		end += 4;
		UInt16 len;
		byte[] effInfo = System.Text.Encoding.UTF8.GetBytes (str);
		len = (UInt16)effInfo.Length;
		data.WriteDate ((int)len);
		end += 4;

        if (type1 == 3)
        {
            byte Siteid = Desk.Players[0].Siteid;
            data.WriteDate(Siteid);
            end++;
        }

        Array.Copy(effInfo, 0, data.MessageValue, end, effInfo.Length);
        data.MessageValue[end + effInfo.Length] = 0;
        end += effInfo.Length;

        data.MessageSize = (ushort)end;
        SendMessage (data);
		return 0;
	}

	/// <param name="bFinish">客户端是否已经初始化完成</param>
	public static int SendMsg_3_11(byte bFinish)
	{
		MessageDate Msg = new MessageDate();

		
		InitMessageHead(Msg,3,11);

		Msg.WriteDate(bFinish);

		
		SendMessage(Msg);
		
		
		return 0;
	}

	/// <summary>
	/// 发送自建房互动表情
	/// </summary>
	public static int SendMsg_3_31()
	{
		MessageDate Msg = new MessageDate();
		InitMessageHead(Msg,3,31);
        
		Msg.WriteDate((byte)1);
		SendMessage (Msg);
		return 0;
	}

	/// <summary>
	/// 滚动消息
	/// </summary>
	public static int SendMsg_3_32(long cm)
	{
		MessageDate data = new MessageDate ();
		InitMessageHead(data,3,32);

		data.WriteDate (cm);
		SendMessage (data);
		return 0;
	}


    public static int SendMsg_3_72(byte opt = 1)
    {
        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, 3, 72);
        Msg.WriteDate(opt);
        SendMessage(Msg);
        return 0;
    }

    public static int SendMsg_3_73(byte opt)
    {
        Debug.Log("SendMsg_3_73 opt:" + opt);

        MessageDate Msg = new MessageDate();
        InitMessageHead(Msg, 3, 73);
        Msg.WriteDate(opt);
        SendMessage(Msg);
        return 0;
    }
    #region 100:keeplive

    /// <summary>
    /// The payload is KeepLiveCount written at offset 0 by GameZXMath.Ushort16ToBytes, with the
    /// size set to 4; the counter rises after each send.
    /// </summary>
    private int SendMsg_KeepLive()
	{
	    var message = new MessageDate();
	    int index = 0;


	    InitMessageHead(message, 100, 1);


	    GameZXMath.Ushort16ToBytes(KeepLiveCount, message.MessageValue, index);
	    index += 4;

	    message.MessageSize = (ushort)index;

	    SendMessage(message);
	    ++KeepLiveCount;
	    return 0;
	}
    #endregion
    // 解码部分的函数

    private void DecodeGameMsg(MessageDate Msg)
	{
		// Two-level dispatch on the head's command and sub-command; pairs without a case are
		// ignored. Each DecodeMsg_* reads its fields in wire order from the message's read cursor,
		// so a skipped or misread field shifts every field after it.
		switch(Msg.MessageCmd)
		{
		case (byte)MessageCmd.Cmd_Login:
			{
				switch(Msg.MessageSCmd)
				{
				case (byte)MessageLoginSub.Cmd_1_1:
					{
						DecodeMsg_1_1(Msg);
					}
					break;
				case (byte)MessageLoginSub.Cmd_1_2:
					{
						DecodeMsg_1_2(Msg);
					}
					break;
				}
			}
			break;
		case (byte)MessageCmd.Cmd_JinRu:
			{
				switch(Msg.MessageSCmd)
				{
				case (byte)MessageJinRuSub.Cmd_2_1:
					{
						DecodeMsg_2_1(Msg);
					}
					break;
				case (byte)MessageJinRuSub.Cmd_2_2:
					{
						DecodeMsg_2_2(Msg);
					}
					break;
                case (byte)MessageJinRuSub.Cmd_2_106:
                    {
                        DecodeMsg_2_106(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_107:
                    {
                        DecodeMsg_2_107(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_108:
                    {
                        DecodeMsg_2_108(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_109:
                    {
                        DecodeMsg_2_109(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_110:
                    {
                        DecodeMsg_2_110(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_111:
                    {
                        DecodeMsg_2_111(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_112:
                    {
                        DecodeMsg_2_112(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_113:
                    {
                        DecodeMsg_2_113(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_114:
                    {
                        DecodeMsg_2_114(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_115:
                    {
                        DecodeMsg_2_115(Msg);
                    }
                    break;
                case (byte)MessageJinRuSub.Cmd_2_116:
                    {
                        DecodeMsg_2_116(Msg);
                    }
                    break;
                default: break;
				}
			}
			break;
		case (byte)MessageCmd.Cmd_DeskInfo:
			{

				switch(Msg.MessageSCmd)
				{
				case (byte)MessageDesk.Cmd_3_3:
					{
						DecodeMsg_3_3(Msg);
					}
					break;
				case (byte)MessageDesk.Cmd_3_10:
					{
						DecodeMsg_3_10(Msg);
					}
					break;
		    	case (byte)MessageDesk.Cmd_3_72:
			    {
                    DecodeMsg_3_72(Msg);
			    }
			    break;
                case (byte)MessageDesk.Cmd_3_73:
                    {
                        DecodeMsg_3_73(Msg);
                    }
                    break;
					default: break;
				}
			}
			break;
		case (byte)MessageCmd.Cmd_KeepLive:
			{
				switch(Msg.MessageSCmd)
				{
				// Keepalive reply: the first int is skipped and the second becomes the server time
				// that Timer_Onsecond then advances.
				case 1:
					Msg.ReadInt32();
					Time_Server = Msg.ReadInt32();
					break;
				default: break;
				}
				break;
			}
		default: break;
		}
	}
	


    /// <summary>
    /// 登录服务器回包处理
    /// </summary>
	private void OnLogin(int ret, Player p, string desc)
	{
        // A ret of 1 or 2 is a successful login: the session data goes into MyGameInfo and
        // MessageManage, and the login socket is closed so ConnectLogin can move on to the game
        // server. Credentials are saved through GameSDK only for uids above 10000. Any other ret
        // sets LoginFailed; event_Login fires in both cases, after the state change.
        if(ret == 1 || ret == 2)
        {
            m_LoginState = (int)LoginState.Login_LoginSucceed;
            MyGameInfo.nick = p.Nick;
            MyGameInfo.token = p.Token;
            MyGameInfo.uid = p.Uid;
            MyGameInfo.IsLogin = true;
            MyGameInfo.sp = p.sp;
            if (MyGameInfo.uid > 10000)
            {
                GameSDK.SavePlayerInfo(GameConfig.GameId, MyGameInfo.userid, MyGameInfo.pwd, MyGameInfo.sp);
            }
            MessageManage.SetMessageToken(p.Token);
            MessageManage.SetMessageUid(p.Uid);
            CloseSocket();
        }
        else
        {
            m_LoginState = (int)LoginState.Login_LoginFailed;
        }

        if (event_Login != null)
        {
            event_Login(ret, p, desc);
        }

        Debug.Log("OnLogin--->ret = " + ret + ",MyGameInfo.token = " + MyGameInfo.token + ",MyGameInfo.uid = " + MyGameInfo.uid + ",MyGameInfo.IsLogin = " + MyGameInfo.IsLogin + ",MyGameInfo.nick = " + MyGameInfo.nick+",MyGameInfo.sp = "+MyGameInfo.sp);
	}

    /// <summary>
    /// Converts each packed int address with GameZXMath.IP2String; GameIP has two slots, so the
    /// input must have no more than two entries.
    /// </summary>
    private void SetGameIp(int[] gameIps)
    {
        for (int i = 0; i < gameIps.Length; i++)
        {
            GameIP[i] = GameZXMath.IP2String(gameIps[i]);
            Debug.Log("LoadGameScreen:GameIP[" + i + "] = " + GameIP[i]);
        }
    }

    /// <summary>
    /// Two game server slots, filled by DecodeMsg_1_1, read by ConnectLogin and ReconnectGame and
    /// blanked by Clear.
    /// </summary>
    private int[] GamePort = new int[2];
    private string[] GameIP = new string[2];


    /// <summary>
    /// Raises event_LoginGame before acting, so listeners still see the previous m_LoginState. On
    /// ret 1 it starts the session: state Logining, one keepalive at once, the one-second timer
    /// restarted (cancelled first so it never runs twice) and the 15-second keepalive loop.
    /// CheckDisconnect is armed whatever ret is.
    /// </summary>
    private void OnLoginGame(int ret, Player logMyinfo)
    {
        if (event_LoginGame != null)
        {
            event_LoginGame(ret, logMyinfo);
        }

        if (ret == 1)
        {
            m_LoginState = (int)LoginState.Login_Logining;
            logMyinfo.LoginState = 2;
            SendMsg_KeepLive();
            CancelInvoke("Timer_Onsecond");
            InvokeRepeating("Timer_Onsecond", 0, 1f);
            KeepLive();
        }
        else
        {
            m_LoginState = (int)LoginState.Login_LoginFailed;
        }

        CheckDisconnect = true;
        Debug.Log("OnLoginGame :ret = " + ret);

    }

	/// <summary>
	/// Parses the 1-1 login reply into Desk.Me, which is cleared first. isReceive_1_1 and ret_1_1
	/// are set before parsing, so ConnectLogin's wait ends on a failure reply too. Fields must be
	/// read in exactly this order, including the values read only to move the cursor forward.
	/// </summary>
	private void DecodeMsg_1_1(MessageDate Msg)
	{
        isReceive_1_1 = true;

        Desk.Me.Clear();
		Player player = Desk.Me;
	
		string szDesc = string.Empty;
		byte m_ret = Msg.ReadByte ();
        ret_1_1 = m_ret;
		if(m_ret == 1  || m_ret==2)	//! 登录成功
		{	
			player.Gameid = Msg.ReadInt32();
			player.Token = Msg.ReadInt32();
			player.Nick = Msg.ReadUTf8String(32);
			player.m_Uid = Msg.ReadInt32();
			player.m_Coin0 = Msg.ReadInt64 ();						//用户游戏币
			player.m_Coin1 = Msg.ReadInt64 ();						//房卡(钻石)
			player.m_Coin2 = Msg.ReadInt64 ();						//玩家元宝
			player.m_Coin3 = Msg.ReadInt64 ();
			player.m_Coin4 = Msg.ReadInt64 ();
			player.m_Coin5 = Msg.ReadInt64 ();
			player.m_Coin6 = Msg.ReadInt64 ();
			player.HeadId = Msg.ReadInt32();
			player.Sex = Msg.ReadByte();
			player.Title = Msg.ReadInt32();
            player.chatLevel = Msg.ReadInt32();//玩家聊天等级
            player.playerType = Msg.ReadInt32();
            player.WinNum = Msg.ReadInt64();//玩家的赢的局数
            player.LoseNum = Msg.ReadInt64();//玩家的输的局数
            int sendmoney_sp = Msg.ReadInt32();//赠送币数
            int sendmoney_count = Msg.ReadInt32();


            player.DiBao = Msg.ReadInt64();//玩家的庄家底宝
            int serverpartnerid = Msg.ReadInt32();//合作商ID
            int[] ip = new int[2];
            ip[0] = Msg.ReadInt32();//游戏服务器IP1
            ip[1] = Msg.ReadInt32();//游戏服务器IP2
            SetGameIp(ip);			//游戏服务器IP
			
			PlayerPrefs.SetString("LoginUid",player.m_Uid.ToString().Trim());
            GamePort[0] = Msg.ReadInt32();
            // The reply carries one port, and both game server slots use it.
            GamePort[1] =  GamePort[0];			//游戏服务器IP端口

			Int32 state = Msg.ReadInt32();		//用户状态
			byte m_OnLineCount = Msg.ReadByte();  //在线总人数 第一字节单位万人，第二字节单位千人
			byte m_OnLineCount1 = Msg.ReadByte();
			//在线人数不合理则取默认值
			if( (m_OnLineCount <= 0)|| (m_OnLineCount > 100) )
			{
				// A byte cannot be negative, so the <= 0 test catches only 0; 0 or any value above
				// 100 becomes 100.
				m_OnLineCount = 100;
			}
			if( (m_OnLineCount1 <= 0)|| (m_OnLineCount1 > 100) )
			{
				m_OnLineCount1 = 100;
			}
			
			byte m_Year = Msg.ReadByte();		//注册年份
			byte m_Month = Msg.ReadByte();		//注册月份
			// Fourteen bytes are skipped to reach the phone-binding flag.
			for(int i = 0; i < 14; i ++)
			{
				Msg.ReadByte();
			}
			byte m_ISBindCellPhone = Msg.ReadByte();	   //是否绑定电话
			// The three phone fields are present only when the flag is 1; otherwise the next byte
			// is already the partner id.
			if(m_ISBindCellPhone == 1)
			{
				int m_BindCellPhone = Msg.ReadInt32();	   //绑定电话号
				byte m_BindPhoneCount = Msg.ReadByte();    //绑定赠送点卡
				int m_BindPhoneCard = Msg.ReadInt32();	   //剩余短信数
			}
            player.sp = Msg.ReadByte();				   //合作商ID

			int m_OnLineCount2 = Msg.ReadInt32();				 //新数据包
			
			// Each recharge entry is 13 bytes: money 2, level 1, givetype 1, givevalue 4, coin 4,
			// descindex 1.
			int inputInfo_count = Msg.ReadByte();  //充值信息总数

			List<InputInfo> inputInfo = new List<InputInfo>();
			for( int i = 0; i < inputInfo_count; i ++ )
			{
				InputInfo temp_input = new InputInfo();
				temp_input.money = Msg.ReadInt16();
				temp_input.level = Msg.ReadByte();
				temp_input.givetype = Msg.ReadByte();
				temp_input.givevalue = Msg.ReadInt32();
				temp_input.coin = Msg.ReadInt32();
				temp_input.descindex = Msg.ReadByte();
				inputInfo.Add(temp_input);
			}

			// The token is rewritten before use. GameZXMath.Int32ToBytes lays it into four bytes,
			// bytes 0, 1 and 3 are bit-inverted while byte 2 is kept, and BitConverter rebuilds
			// the int in the platform's byte order. MessageManage carries this rewritten token,
			// and OnLogin copies it into MyGameInfo for the 2-1 request.
			byte[] data = new byte[4];
			GameZXMath.Int32ToBytes (player.Token,data);
			data[0] = (byte)~data[0];
			data[1] = (byte)~data[1];
			data[3] = (byte)~data[3];
			player.Token =  System.BitConverter.ToInt32(data,0);


			//心跳协议
			MessageManage.SetMessageToken(player.Token);
			MessageManage.SetMessageUid(player.Uid);
		}
		else if(m_ret == 7 || m_ret == 100)
		{
			// Only ret 7 and 100 carry a description text; other failure codes leave desc empty.
			szDesc = Msg.ReadString(Encoding.UTF8);
		}

        Debug.Log("ret=" + m_ret + " gameid=" + player.Gameid + " uid=" + player.Uid + " gameport=" + GamePort
            + " nick=" + player.Nick+" des="+szDesc);

        OnLogin(m_ret, player, szDesc);
	}



	private void DecodeMsg_1_2(MessageDate Msg)
	{
        // Reads the wait in seconds straight from byte 2 of MessageValue, bypassing the read
        // cursor, then closes the link and schedules Login_server_sp with the saved credentials
        // after that many seconds.
        int index = 2;
        int waitTime = Msg.MessageValue[index];
        CloseSocket();
        Start_SendReLogin(waitTime);
        Debug.Log(" rev 1-2 cmd waitTime=" + waitTime + "  ==" + Time.time);
	}

    /// <summary>
    /// Set by DecodeMsg_1_1 and reset for each address by ConnectLogin; setting it ends the wait
    /// for the 1-1 reply.
    /// </summary>
    private bool isReceive_1_1;
    /// <summary>
    /// Set by DecodeMsg_2_1 and reset for each address by ConnectGame; setting it ends the wait for
    /// the 2-1 reply.
    /// </summary>
    private bool isReceive_2_1;
    /// <summary>
    /// First byte of the last 1-1 reply; ConnectLogin goes on to the game servers only on 1 or 2.
    /// </summary>
    private int ret_1_1;
    private bool isFocusReconnect;
    private float focusLostTime;
    private bool _checkDisconnect;
    private IEnumerator loginCoroutine;
    private IEnumerator gameCoroutine;
    private SocketConnecter loginConnecter;
    private SocketConnecter gameConnecter;
    /// <summary>
    /// Seconds of scaled frame time to wait for the 1-1 or 2-1 reply after sending it.
    /// </summary>
    private float SendMsgOutTime = 5f;
    /// <summary>
    /// Time.time at which Timer_Onsecond began a reconnect; float.MaxValue when none has begun
    /// since Clear.
    /// </summary>
    private float disconnectTime = float.MaxValue;

    /// <summary>
    /// Parses the game server's 2-1 reply; setting isReceive_2_1 ends ConnectGame's wait whatever
    /// ret is. On ret 1 the player record is filled. A Deskid of 0 means the player is not at a
    /// table and forces Siteid 255, while a non-zero Deskid rejoins that table as Players[0] in the
    /// in-game state. OnLoginGame runs for every ret.
    /// </summary>
    private void DecodeMsg_2_1(MessageDate Msg)
    {
        UILoading.Hide();

        isReceive_2_1 = true;

        Player player = Desk.Me;
        byte ret = Msg.ReadByte();

        Debug.Log("DecodeMsg_2_1:ret=" + ret);
        if (ret == 1)
        {
            player.Token = Msg.ReadInt32();
            string nick = Msg.ReadUTf8String(32);
            player.m_Uid = Msg.ReadInt32();
            player.HeadId = Msg.ReadInt32();
            player.Sex = Msg.ReadByte();
            player.m_Coin0 = Msg.ReadInt64();
            player.m_Coin1 = Msg.ReadInt64();
            player.m_Coin2 = Msg.ReadInt64();
            player.m_Coin3 = Msg.ReadInt64();
            player.m_Coin4 = Msg.ReadInt64();
            player.m_Coin5 = Msg.ReadInt64();
            player.m_Coin6 = Msg.ReadInt64();
            player.FangCard = Msg.ReadInt64();
            MyGameInfo.agentId = Msg.ReadInt64();
            player.Ip = Msg.ReadInt32();

            player.WinNum = Msg.ReadInt64();			    //玩家胜局
            player.LoseNum = Msg.ReadInt64();			    //玩家负局 
            long tempWinNm = Msg.ReadInt64();			//游戏赢钱总额 
            long tempLoseNum = Msg.ReadInt64();		    //游戏输钱总额

            player.GameWinNum = Msg.ReadInt32();			//对局赢次数 
            player.GameLoseNum = Msg.ReadInt32();			//对局输次数
            int serverid = Msg.ReadInt32();			//合作商Id
            player.chatLevel = Msg.ReadInt32();	    //聊天等级
            player.playerType = Msg.ReadInt32();

            player.Siteid = Msg.ReadByte();
            player.Deskid = Msg.ReadInt32();
            if (player.Deskid == 0)
            {
                player.Siteid = 255;
            }
            player.RoomIndex = Msg.ReadInt32();		//房间号
            player.IsFull = (Msg.ReadByte() == 0);
            byte m_BankType = Msg.ReadByte(); //token口令类型 Brank_Type
            string m_QifuInfo = Msg.ReadUTf8String(19);//同桌建议
            player.RegisterTime = Msg.ReadInt32();//时间
            player.LoginCity = Msg.ReadUTf8String(36).TrimEnd('\0');
            player.Enable = false;

            Debug.Log(
                string.Format("<color=#00FFFF>DecodeMsg_2_1:Deskid = {0},RoomIndex = {1},FangCard = {2},AgendId={3}</color>",
                              player.Deskid, player.RoomIndex, player.FangCard,MyGameInfo.agentId));
            Debug.Log("<color=#00FFFF>DecodeMsg_2_1 RegisterTime:" + player.RegisterTime + " chatLevel:" + player.chatLevel + " LoginCity:" + player.LoginCity + " IP:" + player.Ip + "gameWin:" + player.GameWinNum + " gameLose:" + player.GameLoseNum + "</color>");
            // Sends the stored location right after login, before any table is restored.
            SendMyLocation();

            if (player.Deskid > 0)
            {
                Room.currRoomInfo.roomIndex = player.RoomIndex;
                player.IsReConnect = true;
                Desk.Players[0] = Desk.Me;
                Desk.Players[0].IsReConnect = true;
                Desk.Players[0].Siteid = Desk.Me.Siteid;
                Desk.Players[0].PlayerIndex = 0;
                Desk.DeskState = DeskState.D_STATE_GAMEIN;
                UIGlobal.ShowGame();
            }
        }
        OnLoginGame(ret, player);

        Debug.Log("DecodeMsg_2_1 : deskid=" + player.Deskid);
    }

    /// <summary>
    /// mylocation is read as longitude|latitude|city, e.g. "113.2|23.1|X". A parse failure or a
    /// missing part throws, and the stored value is then cleared so the same string is not tried
    /// again.
    /// </summary>
    void SendMyLocation()
    {
        if (!string.IsNullOrEmpty(Desk.Me.mylocation))
        {
            try
            {
                string[] arrStrings = Desk.Me.mylocation.Split('|');
                double l = double.Parse(arrStrings[0]);
                double la = double.Parse(arrStrings[1]);
                string c = arrStrings[2];
                SendMsg_2_118(l, la, c);
            }
            catch (Exception)
            {
                Desk.Me.mylocation = string.Empty;
            }
        }
    }


	/// <summary>
	/// Account taken over elsewhere: CheckDisconnect is cleared before the close so the timer does
	/// not reconnect, the authorization and visitor account are dropped, and confirming the dialog
	/// quits the application.
	/// </summary>
	private void DecodeMsg_2_2(MessageDate Msg)
	{
		IsKick = true;
        CheckDisconnect = false;
        CloseSocket();
        GameBridge.Instance.CancelAuthorize();
        GameSDK.ClearVisitorAccount();
        UIMsgBox.ShowMsgBox("[7e5023FF]您的账号在其他地方登录，请注意您的账号安全[-]", Application.Quit);
	}










#region 进入房间


    /// <summary>
    /// Reply to entering a table. On ret 0 the player enters as an observer (isLook true, state
    /// U_STATE_SIDE), and the table rules go to the top bar and pattern tips. Ownership is decided
    /// by comparing the owner uid with Desk.Me.Uid, which overrides the isOwner byte read earlier.
    /// An owner with banker type GuDing is seated at once through SendMsg_2_107 and cannot leave.
    /// </summary>
    void DecodeMsg_2_106(MessageDate Msg)
    {

        byte ret = Msg.ReadByte();
        Debug.Log("<color=#00FFFF>DecodeMsg_2_106 进入房间 ret : " + ret + "</color>");
        if (ret == 0)
        {
            GameModel.Self.isHadEndterRoom = true;
            byte siteId = Msg.ReadByte();
            PlayType playtype = (PlayType)Msg.ReadByte();
            BrankerType brankerType = (BrankerType)Msg.ReadByte();
            int dijin = Msg.ReadInt32();
            byte isOwner = Msg.ReadByte();


            Desk.Me.isOwner = isOwner==1;
            Room.currRoomInfo.roomIndex = Msg.ReadInt32();
            Desk.TableKey = Msg.ReadUTf8String(6);
            Desk.PayType = Msg.ReadByte();
            GameRun.Self.totalJushu = Msg.ReadInt32();
            byte canSitDown = Msg.ReadByte();
            byte rateType = Msg.ReadByte();
            int uid = Msg.ReadInt32();
            string uname = Msg.ReadUTf8String(36);

            byte otherOptions = Msg.ReadByte();

            byte specialPattern = Msg.ReadByte();
            byte laizi = Msg.ReadByte();

            byte rateLimit = Msg.ReadByte();
            
            int resBankerbasecore = Msg.ReadInt32();

            GameModel.Self.ownerUid = uid;
            GameModel.Self.ownerName = uname;



            if (Desk.Me.Uid == uid)
            {
                Desk.Me.isOwner = true;
            }
            else
            {
                Desk.Me.isOwner = false;
            }

            Debug.Log("      <color=#00FFFF>siteId:"+ siteId+ " playtype:"+ playtype+ " dijin:"+ dijin+ " isOwner:"+ isOwner+ " roomIndex:"+ Room.currRoomInfo.roomIndex+ " TableKey:"+ Desk.TableKey+ " PayType:"+ Desk.PayType
                +" TotalJuShu:"+ GameRun.Self.totalJushu+ " canSitDown:"+ canSitDown+ " rateType:"+ rateType+ " otherOptions:"+ otherOptions+ " specialPattern:"+ specialPattern+ " laizi:"+ laizi+ " rateLimit:"+ rateLimit
                +" bankerBaseScore:"+ resBankerbasecore+" </color>");

            GameRun.Self.isLook = true;
            GameRun.Self.bankerBaseScore = resBankerbasecore;

            Desk.Me.Siteid = siteId;
            Desk.Me.playState.playState = UserState.U_STATE_SIDE;
            Room.currRoomInfo.bankerType = brankerType;
            Desk.brankerType = brankerType;
            Desk.playType = playtype;
            Desk.BaseRate = dijin;

            UIGameResult.Self.SetDeskId(Desk.TableKey);

            UITopInfo.Self.SetPlayType(playtype);
            UITopInfo.Self.SetDeskId(Desk.TableKey);
            UITopInfo.Self.SetTurn(0);
            UITopInfo.Self.SetBrankerType(brankerType);
            UITopInfo.Self.SetDijin(dijin.ToString());
            UITopInfo.Self.SetBankerBaseScore(resBankerbasecore);

            UIPatternTip2.Self.SetBrankerType(brankerType);
            UIPatternTip2.Self.SetDifen(dijin, brankerType);
            UIPatternTip2.Self.SetOtherOption(Desk.PayType, otherOptions);
            UIPatternTip2.Self.SetRateRule(rateType);
            UIPatternTip2.Self.SetSpecial(specialPattern, laizi);
            UIStart.Self.ShowBtnShare();
            UIStart.Self.SetBtnStartClickable(false);

            if (Desk.Me.isOwner)
            {
                UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_PREPARE_C);
            }
            else
            {
                UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_OBERSERVE_S);
            }


            UIChat2.Self.ShowChatBtn(false);

            Desk.CoinRate = rateType;
            UIGlobal.HideHall();
            UIGlobal.ShowGame();

            if(canSitDown == 0)
            {
                UIUserInfo.Self.ShowSeat();
            }
            else
            {
                UIUserInfo.Self.HideSeat();
            }

            UIMenu.Self.SetLeaveClickable(true);

            if (Desk.Me.isOwner)
            {
                UIStart.Self.ShowBtnStart();

                UIUserInfo.Self.SetBtnSeatPosition(false);
                UIMenu.Self.SetDismissClickable(true);

                if(brankerType == BrankerType.GuDing)
                {
                    UIMenu.Self.SetLeaveClickable(false);
                    UIUserInfo.Self.HideSeat();
                    SendMsg_2_107();
                }
            }
            else
            {
                UIUserInfo.Self.SetBtnSeatPosition(true);
                UIMenu.Self.SetDismissClickable(false);
            }

            // A DeskState above 10 is treated as a round already running, so the newcomer gets the
            // observe tip.
            if ((int)Desk.DeskState > 10)
            {
                UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_OBERSERVE_S);
                UIGameTips.Self.ShowNotInGameTips();
            }
        }
        else 
        {
            // Failure codes are shown in the join dialog when it is open, only logged if a table
            // was entered earlier in this session, and otherwise shown through ErrorCode, falling
            // back to the raw code when ErrorCode has no text.
            if (UIJoinDesk.Self.gameObject.activeSelf)
            {
                UIJoinDesk.Self.ShowJoinError(ret);
            }
            else
            {
                if (GameModel.Self.isHadEndterRoom)
                {
                    Debug.LogError("进入房间失败, 错误码: " + ret);
                }
                else
                {
                    string str = ErrorCode.GetErrorCode(ret);
                    if (Utility.IsNullOrEmpty(str) || str.Equals(string.Empty))
                    {
                        UIMsgBox.ShowMsgBox("[7e5023FF]进入房间失败,错误码:" + ret + "[-]");
                    }
                    else
                    {
                        UIMsgBox.ShowMsgBox("[7e5023FF]" + str + "[-]");
                    }  
                }
            }

        }
    }


#endregion

#region 2_107 2_108

    private bool isSocketError = false;
    private bool isHeatTickClose;

    /// <summary>
    /// Reply to sitting down. On ret 0 the player becomes Players[0] at the granted seat and joins
    /// the table's voice channel. The player then either waits for the next round (DeskState above
    /// 10 and not over) or sends GameMsg's 4-1 at once. Non-zero codes map to fixed messages, and
    /// 139 offers the shop.
    /// </summary>
    void DecodeMsg_2_107(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        byte siteId = Msg.ReadByte();

        Debug.Log("<color=#00FFFF>DecodeMsg_2_107 牌桌坐下 ret:" + ret + " siteId:" + siteId + "</color>");

        UITip.Self.Hide();
        if (ret == 0)
        {
            GameRun.Self.isLook = false;
            SoundHelper.Self.PlayOneShot("sit", SoundType.deskSound);
            Desk.Me.Siteid = siteId;
            Desk.Players[0] = Desk.Me;
            Desk.Me.PlayerIndex = 0;
            Desk.Me.playState.playState = UserState.U_STATE_IN_DESK;
            UIUserInfo.Self.HideSeat();

            UIVoice.Instance.Enter(Desk.TableKey);
            UIChat2.Self.ShowChatBtn(true);

            if ((int)Desk.DeskState > 10 && Desk.DeskState != DeskState.D_STATE_GAMEOVER)
            {
                UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_WAITNEXTTURN_C);
                UIGameTips.Self.ShowNotInGameTips();
            }
            else
            {
                GameMsg.Self.SendMsg_4_1();
                UIGameTips.Self.HideNotInGameTips();
            }
        }
        else if (ret == 40)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]此座位已有玩家，请重新选择。[-]");
        }
        else if (ret == 41)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]您已在牌桌上。[-]");
        }
        else if (ret == 61)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]错误的座位号。[-]");
        }
        else if (ret == 65)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]坐下失败。[-]");
        }
        else if (ret == 67)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]该牌桌不存在。[-]");
        }
        else if (ret == 138)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]IP相似或地理位置太近的玩家无法进入同一个牌桌。[-]");
        }
        else if (ret == 139)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]您的钻石不足，请前往充值。[-]",()=>{
                UIShop.Self.Show();
            });
        }
        else
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]坐下失败,错误码:" + ret + "[-]");
        }
    }

    void DecodeMsg_2_108(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        Debug.Log("<color=#00FFFF>DecodeMsg_2_108 离桌 ret : " + ret + "</color>");

        if (ret == 0)
        {
            BackToHall();
        }
    }

    /// <summary>
    /// Clears all six seat flags, replaces Players[0] with a blank player and marks Me seatless
    /// (PlayerIndex and Siteid 255) before showing the hall.
    /// </summary>
    public void BackToHall()
    {
        bool[] temp = new bool[6];
        Desk.Update_deskPlayer(temp);
        GameRun.Self.isLook = false;
        Desk.Players[0] = new Player();
        Desk.Players[0].PlayerIndex = 0;
        Desk.Me.playState.playState = default(UserState);
        Desk.Me.PlayerIndex = 255;
        Desk.Me.Siteid = 255;
        UIGlobal.ShowHall();
    }

    /// <summary>
    /// Diamond count refresh: only FangCard and the hall display change; totalJushu is only logged.
    /// </summary>
    void DecodeMsg_2_109(MessageDate Msg)
    {
        long fangka = Msg.ReadInt64();
        int totalJushu = Msg.ReadInt32();
        Debug.Log("<color=#00FFFF>DecodeMsg_2_109 请求房卡(钻石) fangka:" + fangka + " totalJushu:" + totalJushu + " </color>");
        Desk.Me.FangCard = fangka;
        UIHall.Self.UpdateYuanBao();
    }

    void DecodeMsg_2_110(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        Debug.Log("DecodeMsg_2_110 ret : " + ret);
    }

    void DecodeMsg_2_111(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        Debug.Log("DecodeMsg_2_111 ret : " + ret);
    }

    void DecodeMsg_2_112(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        Debug.Log("DecodeMsg_2_112 ret : " + ret);
    }

    void DecodeMsg_2_113(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        Debug.Log("DecodeMsg_2_113 ret : " + ret);
    }

    /// <summary>
    /// On ret 0 it walks curNum entries of 37 bytes each (uid 4, seat 1, nick 32); the parsed
    /// values are not kept.
    /// </summary>
    void DecodeMsg_2_114(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();

        if (ret == 0)
        {

            byte totalPageNum = Msg.ReadByte();
            byte curPage = Msg.ReadByte();
            byte allNum = Msg.ReadByte();
            byte curNum = Msg.ReadByte();

            for (int i = 0; i < curNum; i++)
            {
                int userId = Msg.ReadInt32();
                byte playerIndex = Desk.GetPlayerIndexBySiteId(Msg.ReadByte());
                string nick = Msg.ReadUTf8String(32);
            }
        }
        Debug.Log("DecodeMsg_2_114 ret : " + ret);
    }

    void DecodeMsg_2_115(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        int fromUid = Msg.ReadInt32();
        int toSideIndex = Msg.ReadInt32();

        Debug.Log("DecodeMsg_2_115 ret : " + ret + " ,uid : " + fromUid + " ,index : " + toSideIndex);
    }

    /// <summary>
    /// Reads the record only when the leading length field is 1; of its fields, only InitialValue
    /// is kept.
    /// </summary>
    void DecodeMsg_2_116(MessageDate Msg)
    {
        int len = Msg.ReadInt32();
        if( 1 == len )
        {
            byte ret = Msg.ReadByte();
            byte yy = Msg.ReadByte();
            byte mm = Msg.ReadByte();
            byte dd = Msg.ReadByte();
            Desk.InitialValue = Msg.ReadInt64();
            int id = Msg.ReadInt32();
            byte type = Msg.ReadByte();
        }
    }

    void DecodeMsg_2_117(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        Debug.Log("DecodeMsg_2_117 ret : " + ret);
    }

#endregion

    /// <summary>
    /// Decodes a 3-10 message in the order the 8-argument SendMsg_3_10 writes it: type1, type2,
    /// range, sender uid, target uid, item id (an int of which the low byte is kept), target seat,
    /// text length, a seat byte when type1 is 3, then the text. For type1 3 the sender's seat comes
    /// from looking up its uid, not from that byte. event_RollChat fires for every message before
    /// type2 picks the display.
    /// </summary>
    void DecodeMsg_3_10(MessageDate msg)
    {
        int type1 = msg.ReadByte();
        int type2 = msg.ReadByte();
        byte range = msg.ReadByte();
        int frmID= msg.ReadInt32();
        int toUid = msg.ReadInt32();
        byte itemIndex = (byte)msg.ReadInt32();
        int uindex = msg.ReadInt32();
        int strleng = msg.ReadInt32();
        byte siteId = 255;
        byte playerIndex = 255;
        if(type1 == 3)
        {
            msg.ReadByte();
            siteId = Desk.GetPlayerByUid(frmID).Siteid;
            playerIndex = Desk.GetPlayerIndexBySiteId(siteId);
        }

        string chat = msg.ReadUTf8String(strleng);
        if (event_RollChat != null)
        {
            event_RollChat(type1, type2, playerIndex, chat);
        }

        Debug.Log("type1:" + type1 + " type2:" + type2 + " range:" + range+ " fromID:" + frmID+ " toId:" + toUid + " itemIndex:" + itemIndex + " uindex:" + uindex + " strlen:" + strleng + " siteId:" + siteId + " playerIndex:" + playerIndex + " chat:" + chat);

        // type2 picks the display: 2 and 3 go to the chat panel by seat, 1 plays an item between
        // two players (skipped for the local player's own sends and unknown uids), and 5 queues a
        // voice clip whose path is the text.
        if (type2 == 2)
        {
            UIChat2.Self.ChatInfo(3, 2, siteId, itemIndex);
        }
        else if (type2 == 1)
        {
            if (frmID == Desk.Me.Uid)
            {
                return;
            }

            if (Desk.GetPlayerByUid(frmID) == null || Desk.GetPlayerByUid(toUid) == null)
            {
                return;
            }
            byte fromPlayerindex = Desk.GetPlayerByUid(frmID).PlayerIndex;
            byte toPlayerIndex= Desk.GetPlayerByUid(toUid).PlayerIndex;
            UIUserInfo.Self.UseRoomItem(fromPlayerindex, toPlayerIndex, itemIndex);
        }else if(type2 == 3) {

            UIChat2.Self.ChatInfo(3, 3, siteId, itemIndex);

        }else if (type2 == 5)
        {

            Voice voice = new Voice {seatid = siteId, path = chat};
            UIVoice.Instance.messageQueue.Enqueue(voice);
            
        }

    }


    /// <summary>
    ///   解码协议：3-3
    /// </summary>
	void DecodeMsg_3_3(MessageDate Msg)
	{
		// Seat refresh for a six-seat table. Each record is 103 bytes (seat 1, uid 4, nick 32, ip
		// 4, coin 8, state 1, register time 4, wins 4, losses 4, chat level 4, city 36, sex 1) and
		// is read in full before any check, so skipping a record never shifts the next one.
		// Occupied seats are marked in tempDeskPlayers and passed to Desk.Update_deskPlayer; an
		// empty page clears all six.
		Player[] p = Desk.Players;
		byte totalPageNum = Msg.ReadByte();
        byte curPage = Msg.ReadByte();
        byte allNum = Msg.ReadByte();
        byte curNum = Msg.ReadByte();


        bool[] tempDeskPlayers = new bool[6];
        int[] plidx = new int[6];

        for (int i = 0; i < plidx.Length;i++)
        {
            plidx[i] = 255;
            tempDeskPlayers[i] = false;
        }

        Debug.Log("<color=#00FFFF> DecodeMsg_3_3 刷新玩家 totalpagenum:" + totalPageNum + " curpage:" + curPage + " allnum:" + allNum + " curnum:" + curNum+"</color>");

        if (curNum == 0)
        {
            Desk.Update_deskPlayer(tempDeskPlayers);
        }

        if (curNum > 0)
        {
            for (int k = 0; k < curNum; k++)
            {
                byte siteId = Msg.ReadByte();
                int uid = Msg.ReadInt32();
                string nick = Msg.ReadUTf8String(32).TrimEnd('\0');
                int dwIpAddress = Msg.ReadInt32();
                long coin0 = Msg.ReadInt64();
                UserState playState = (UserState)Msg.ReadByte();
                int registerTime = Msg.ReadInt32(); //注册时间
                int GameWinNum = Msg.ReadInt32();   //对局赢次数
                int GameLoseNum = Msg.ReadInt32();     //对局输次数
                int chatLevel = Msg.ReadInt32();   //聊天等级
                string loginCity = Msg.ReadUTf8String(36).TrimEnd('\0');//36位最后一位为0,去除后换行符无法识别

                byte sex = Msg.ReadByte();
                if (siteId >= 6)
                {
                    continue;
                }

                Debug.Log("k:" + k + " siteId:" + siteId + " uid:" + uid);
                // Choosing the local index: the local player is always 0, an already seated uid
                // keeps its index, and a new uid gets Desk.GetSiteIndexBySiteId; 255 from
                // IfPlayerSitted means not seated.
                byte seatedIndex = Desk.IfPlayerSitted(uid);
                int idx;
                if (uid == Desk.Me.Uid)
                {
                    idx = 0;
                }
                else if (seatedIndex == 255)
                {
                    idx = Desk.GetSiteIndexBySiteId(siteId);
                }
                else
                {
                    idx = seatedIndex; 
                }
                // Skips any index outside 0-5 so neither array is overrun.
                if (idx < 0 || idx >= p.Length || idx >= tempDeskPlayers.Length)
                {
                    continue;
                }
                if (k < plidx.Length)
                {
                    plidx[k] = idx;
                }
                Debug.Log("tempIndex" + k+" :" + idx);
                Debug.Log("     <color=#00FFFF>Siteid:"+ siteId + " Uid:"+ uid + " nick:"+ nick + " ip:"+ dwIpAddress + " coin0:"+ coin0 + " playState:"+ playState + " RegisterTime:" + registerTime + " GameWinNum:" + GameWinNum + " GameLoseNum:" + GameLoseNum + " chatLevel:" + chatLevel + " LoginCity:" + loginCity.TrimEnd('\0') + " sex:" + sex+"</color>");

                p[idx].PlayerIndex = (byte)idx;
                p[idx].Siteid = siteId;
                p[idx].m_Uid = uid;
                p[idx].Nick = nick;
                p[idx].Ip = dwIpAddress;
                p[idx].m_Coin0 = coin0;
                p[idx].playState.playState = playState;

                if (playState == UserState.U_STATE_READY)
                {
                    UIGameTips.Self.ShowPlayerTips((byte)idx, GameEvent.GAME_EVENT_READ);
                }

                p[idx].GameWinNum = GameWinNum;
                p[idx].GameLoseNum = GameLoseNum;
                p[idx].chatLevel = chatLevel;
                p[idx].LoginCity = loginCity;
                p[idx].RegisterTime = registerTime;
                p[idx].Sex = sex;

                // Copies the local player's state back so Desk.Me matches the table view.
                if (p[idx].m_Uid == Desk.Me.m_Uid)
                {
                    Desk.Me.playState = p[idx].playState;
                }
                tempDeskPlayers[idx] = true;

            }

            Desk.Update_deskPlayer(tempDeskPlayers);
        }
    }


	/// <summary>
	/// Dismiss request: 0 opens the vote panel with the requester lit and the countdown, 1 means
	/// the room was dismissed before the start and goes to the hall on confirm, 2 is only logged,
	/// and 3 reports the banker ending the room.
	/// </summary>
	void DecodeMsg_3_72(MessageDate Msg)
	{
		byte ret = Msg.ReadByte();
		byte playerIndex = Desk.GetPlayerIndexBySiteId(Msg.ReadByte());
		string userName = Msg.ReadUTf8String(32).TrimEnd('\0');
		int leftTime = Msg.ReadInt32();

	    Debug.Log("<color=#00FFFF>申请解散 DecodeMsg_3_72 ret:" + ret + " playerindex:" + playerIndex + " nick:" + userName + " leftTime:" + leftTime + "</color>");
        if (ret == 0)
		{
			UIDismiss.Self.Show ();
			UIDismiss.Self.InitLight(userName, leftTime);
			UIDismiss.Self.SetLight (playerIndex,true);
		}
		else if(ret == 1)
		{
            Debug.Log("游戏未开始解散成功");
            UIMsgBox.ShowMsgBox("[7e5023FF]房主已经解散房间，牌局未开始不扣钻石。[-]", UIGlobal.ShowHall);
		}
        else if (ret == 2)
        {
            Debug.Log("申请失败");
        }
        else if(ret == 3)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]庄家" + userName + "已确定下庄，将以当前战绩进行结算并解散房间。[-]");
        }
    }

    /// <summary>
    /// Dismiss vote results: 0 means a player refused and play resumes with the clock restarted; 1
    /// lights that player's agreement, except for observers; 2 or 3 dismiss now and set game over;
    /// 4 and 5 are automatic timeouts back to the hall; 6 and 7 set isGameOverDismiss so the room
    /// closes after the current round.
    /// </summary>
    void DecodeMsg_3_73(MessageDate Msg)
    {
        byte ret = Msg.ReadByte();
        
        if (ret == 0)
        {
            byte serverSiteId = Msg.ReadByte();
            byte time = Msg.ReadByte();
            UITimeCount.Self.RunClock(time);
            UIDismiss.Self.Hide();
            string nick = Desk.GetPlayerBySiteId(serverSiteId).Nick;
            UIMsgBox.ShowMsgBox("[7e5023FF]玩家[-] [3B5CAEFF]"+nick+"[-] [7e5023FF]拒绝解散，游戏继续[-]");
        }
        else if (ret == 1)
        {
            byte serverSiteId = Msg.ReadByte();
            byte playerIndex = Desk.GetPlayerIndexBySiteId(serverSiteId);
            if (!GameRun.Self.isLook)
            {
                UIDismiss.Self.SetLight(playerIndex, ret == 1);
            }
            Debug.Log("<color=#00FFFF>响应申请解散 DecodeMsg_3_73 ret:" + ret + " serverSiteId:" + serverSiteId + "</color>");

        }
        else if (ret == 2 || ret == 3)
        {
            GameRun.Self.HideAllButton();
            UIDismiss.Self.Hide();
            UIStart.Self.ShowBtnShowReport();
            Desk.DeskState = DeskState.D_STATE_GAMEOVER;
            UIMsgBox.ShowMsgBox("[7e5023FF]申请解散房间提议通过，房间立即解散。[-]", () =>
            {
            });
        }
        else if (ret == 4)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]15分钟内未开始游戏，房间自动解散。[-]", UIGlobal.ShowHall);
        }
        else if (ret == 5)
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]24小时内牌局未结束，房间自动解散。[-]", UIGlobal.ShowHall);
        }
        else if (ret == 6)
        {
            UIDismiss.Self.Hide();
            GameModel.Self.isGameOverDismiss = true;
            UIMsgBox.ShowMsgBox("[7e5023FF]本局结束后，房间自动解散。[-]");
        }
        else if (ret == 7)
        {
            UIDismiss.Self.Hide();
            GameModel.Self.isGameOverDismiss = true;
            UIMsgBox.ShowMsgBox("[7e5023FF]服务器即将维护，此房间解散。房费将会退回。[-]");
        }
    }
}
