/*
 * Push-to-talk voice chat for a card table, built on the YunVa IM SDK. Pressing the record button
 * records an AMR file, and releasing it or letting the MAX_TIME countdown run out stops the
 * recording. A recording longer than one second, stopped with the finger still close to where it
 * started, is uploaded and its URL is sent through MessageLogic. Incoming voices wait in
 * messageQueue; Update hands them one at a time to HandleMessage, which downloads, plays and
 * animates the speaker's seat until OnPlayRecord frees the queue. Login goes through Relogin,
 * which waits out any pending request, initialises the SDK once and retries one second after a
 * failure, while network notifications toggle isConnect, which gates recording.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;
using YunvaIM;

/// <summary>
/// Scene singleton: Awake assigns Instance, so the most recently awakened component is the one
/// reachable statically.
/// </summary>
public class UIVoice : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of the recording countdown; when it runs out, recording stops exactly as
    /// if the button had been released.
    /// </summary>
    public const int MAX_TIME = 10;
    public const int DEFAULT_CHANNEL = 0;
	public const uint YUNVA_APPID = 0;

    public static Dictionary<string, string> YunvaUserIds = new Dictionary<string, string>();

    public static UIVoice Instance { get; private set; }

    /// <summary>
    /// True between a successful record start and StopRecordSpeak; while set, Update tracks the
    /// finger and leaves the playback queue alone.
    /// </summary>
    private bool isStartVoice;
    /// <summary>
    /// Set while a stopped recording longer than one second waits for the SDK stop callback;
    /// OnPress ignores the button until StopRecordResponse or RevertSending clears it.
    /// </summary>
    private bool isStopRecord;
    /// <summary>
    /// Decided at stop time from how far the finger drifted; StopRecordResponse uploads only when
    /// it is true.
    /// </summary>
    private bool willSendVoice;
    /// <summary>
    /// Real time of the last successful record start, or -1 if none, used for the one-second press
    /// cooldown.
    /// </summary>
    private float lastSendTime = -1;
    private GameObject voiceAnimateGo;
    private UISprite voiceIconMicSprite;
    private UISprite voiceIconCancelSprite;
    private UISprite tipsSprite;
    private UIBasicSprite timeCountdownSprite;
    private UILabel tipsLabel;
    private GameObject voiceMicsGo;
    private GameObject recordGo;
    private GameObject voicebtnRoot;
    /// <summary>
    /// Filled in reverse by Awake, so index 0 holds Mic09 and the last index holds Mic01.
    /// </summary>
    private GameObject[] voiceAnimateObjects = new GameObject[MaxMicAnimate];
    /// <summary>
    /// One seat speaking indicator per table position, found as Voice0, Voice1 and so on.
    /// </summary>
    private GameObject[] playerVoices = new GameObject[Desk.DeskPlayerNum];
    private IEnumerator voiceAnimation;
    private IEnumerator countDownEnumerator;
    private IEnumerator playerVoiceAnimation;
    /// <summary>
    /// Incoming voices waiting to play; StopPlayRecord puts an interrupted voice back at the front.
    /// </summary>
    public Queue<Voice> messageQueue = new Queue<Voice>();
    /// <summary>
    /// True from HandleMessage until HandleCompleted; it stops Update from starting a second voice.
    /// </summary>
    private bool isProcessing = false;
    /// <summary>
    /// Voice currently being processed, kept so StopPlayRecord can requeue it.
    /// </summary>
    private Voice message;
    private const int MaxMicAnimate = 9;
    private const string numid = "NiuNiu";
    /// <summary>
    /// Seat whose speaking indicator is visible, or -1 when none is.
    /// </summary>
    private int lastPlayerIdx = -1;
    private string voiceServerUrl = string.Empty;
    /// <summary>
    /// True while a YunVaOnLogin callback is outstanding; later login coroutines wait for
    /// OnLoginResult to clear it and then re-check IsLogin.
    /// </summary>
    private bool isWaitLoginYunva = false;
    public bool IsLogin { get; private set; }

    /// <summary>
    /// Seconds elapsed in the current recording, written by the countdown; more than 1 is needed
    /// before anything is sent.
    /// </summary>
    private float recordTime = 0;
    /// <summary>
    /// Application.persistentDataPath, used both as the recording directory and as the SDK init
    /// path.
    /// </summary>
    private string Path;
    private bool yunvaIsInit = false;
    /// <summary>
    /// Set on login success or reconnect and cleared on disconnect; while false, a press only
    /// retries login.
    /// </summary>
    private bool isConnect;
    /// <summary>
    /// Last received voice URL per player uid.
    /// </summary>
    private Dictionary<int, string> playerVoiceList = new Dictionary<int, string>();
    /// <summary>
    /// While set, Update starts no new playback.
    /// </summary>
    private bool isPause;

    /// <summary>
    /// Caches the UI pieces, wires the record button to OnPress and registers for SDK network,
    /// reconnect and volume notifications; the button stays hidden until Enter.
    /// </summary>
    void Awake()
    {
        Instance = this;
        IsLogin = false;
        voiceAnimateGo = transform.Find("VoiceAnimate").gameObject;
        voiceIconMicSprite = transform.Find("VoiceAnimate/IconMic").GetComponent<UISprite>();
        voiceIconCancelSprite = transform.Find("VoiceAnimate/IconCancel").GetComponent<UISprite>();
        voiceIconCancelSprite.gameObject.SetActive(false);
        timeCountdownSprite = transform.Find("VoiceAnimate/Countdown").GetComponent<UIBasicSprite>();
        tipsSprite = transform.Find("VoiceAnimate/TipsContainer").GetComponent<UISprite>();
        tipsLabel = transform.Find("VoiceAnimate/TipsContainer/Label").GetComponent<UILabel>();
        voiceMicsGo = transform.Find("VoiceAnimate/Mics").gameObject;
        // For j from 0 to 8 it finds Mic01 to Mic09 and stores each at i-j-1, so Mic01 lands at
        // index 8 and Mic09 at index 0, the first one CreateVoiceAnimation lights.
        for (int i = voiceAnimateObjects.Length, j = 0; j < i; j++)
        {
            GameObject go = transform.Find("VoiceAnimate/Mics/Mic0" + (j + 1)).gameObject;
            voiceAnimateObjects[i - j - 1] = go;
        }
        for (int i = 0; i < playerVoices.Length; i++)
        {
            playerVoices[i] = transform.Find("Voice" + i).gameObject;
            playerVoices[i].SetActive(false);
        }
        voicebtnRoot = transform.Find("VoiceRoot").gameObject;
        recordGo = transform.Find("VoiceRoot/VoiceButton").gameObject;
        UIEventListener.Get(recordGo).onPress = OnPress;
        Path = Application.persistentDataPath;

        Hide();
        voicebtnRoot.SetActive(false);

		YunVaImSDK.instance.YvLog_setLogLevel(1);

		EventListenerManager.AddListener(ProtocolEnum.IM_NET_STATE_NOTIFY, OnNetWorkStateNotify);
		EventListenerManager.AddListener(ProtocolEnum.IM_RECONNECTION_NOTIFY, OnReconnectNotify);

		EventListenerManager.AddListener(ProtocolEnum.IM_RECORD_VOLUME_NOTIFY, ImRecordVolume);
    }

    /// <summary>
    /// Only logs the volume reported while recording.
    /// </summary>
    public void ImRecordVolume(object data)
    {
        ImRecordVolumeNotify param = data as ImRecordVolumeNotify;
        Debug.Log("ImRecordVolumeNotify:v_volume=" + param.v_volume);
    }



	public void Enter(string channel)
    {
        // Clears isStopRecord so the button responds, shows it unless the player is spectating,
        // and starts login, which returns at once if already logged in; channel is only logged.
        try
        {
            isStopRecord = false;
            ShowBtn();
            Debug.Log("UIVoice channel=" + channel);
			Relogin();
            
        }
        catch (Exception ex)
        {
            Debug.Log("Exception");
        }
    }

	private void OnReconnectNotify(object arg) {

		// The notification payload is not used further; any reconnect just marks the connection
		// usable.
		ImReconnectionNotify param = arg as ImReconnectionNotify;
		isConnect = true;
	}

    public void Hide()
    {
        // Stops the recording animation and hides the overlay and every seat indicator; the
        // countdown and the recording itself keep running.
        if (voiceAnimation != null)
        {
            StopCoroutine(voiceAnimation);
        }
        voiceAnimateGo.SetActive(false);
        for (int i = 0; i < playerVoices.Length; i++)
        {
            playerVoices[i].SetActive(false);
        }
    }

    public void ShowBtn()
    {
        // Spectators never get the record button.
        if (!GameRun.Self.isLook)
        {
            voicebtnRoot.SetActive(true);
        }
    }

    /// <summary>
    /// 显示说话玩家麦克风
    /// </summary>
    /// <param name="speakPlayer"></param>
    /// <param name="duration"></param>
    public void ShowPlayerVoice(byte speakPlayer, float duration)
    {
        // Clears the previous indicator first, so only one seat animates at a time.
        HideLastPlayerVoice();
        playerVoiceAnimation = CreatePlayerVoice(speakPlayer, duration);
        StartCoroutine(playerVoiceAnimation);
    }

    /// <summary>
    /// 隐藏上一玩家麦克风
    /// </summary>
    public void HideLastPlayerVoice()
    {
        Debug.Log("HideLastPlayerVoice:lastPlayerIdx=" + lastPlayerIdx);
        if (playerVoiceAnimation != null)
        {
            StopCoroutine(playerVoiceAnimation);
            this.playerVoiceAnimation = null;
        }
        if (lastPlayerIdx > -1)
        {
            playerVoices[lastPlayerIdx].SetActive(false);
            lastPlayerIdx = -1;
        }
    }

    /// <summary>
    /// byte.MaxValue means no seat was found, so nothing is shown. Otherwise it lights the seat's
    /// three bg children in turn every 0.3 s until duration is used up, then hides itself, unless
    /// HideLastPlayerVoice stops it first.
    /// </summary>
    private IEnumerator CreatePlayerVoice(byte speakPlayer, float durtion)
    {
        if (speakPlayer == byte.MaxValue)
        {
            yield break;
        }

        lastPlayerIdx = speakPlayer;
        GameObject playerVoice = playerVoices[speakPlayer];
        playerVoice.SetActive(true);
        GameObject[] mics = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            mics[i] = playerVoice.transform.Find("bg/" + i).gameObject;
            mics[i].SetActive(false);
        }

        float lastTime = Time.time;
        int index = 0;

        while (durtion > 0)
        {
            mics[index].SetActive(true);
            yield return new WaitForSeconds(0.3f);
            mics[index].SetActive(false);
            index++;
            if (index >= 3)
            {
                index = 0;
            }

            // Subtracts the measured time rather than 0.3, so frame delays also count against the
            // duration.
            durtion -= (Time.time - lastTime);
            lastTime = Time.time;
        }
        Debug.Log("CreatePlayerVoice:over===" + lastPlayerIdx);
        playerVoice.SetActive(false);
        this.playerVoiceAnimation = null;
        lastPlayerIdx = -1;
    }

    /// <summary>
    /// Fills the countdown sprite from 1 - pass/total down to 0 each frame and mirrors elapsed time
    /// into recordTime; starting at 0 with a total of 10, after 2.5 s the fill is 0.75 and
    /// recordTime is 2.5.
    /// </summary>
    private IEnumerator CreateCountDown(float passTime, float totalTime)
    {
        recordTime = 0;
        float leftTime = 1 - (passTime / totalTime);
        timeCountdownSprite.fillAmount = leftTime;
        while (passTime < totalTime)
        {
            passTime = passTime + Time.deltaTime;
            timeCountdownSprite.fillAmount = 1 - passTime / totalTime;
            recordTime = passTime;
            yield return null;
        }
        if (passTime >= totalTime)
        {
            // Timeout acts like a release: a drift under 200 px still sends, then recording and
            // its animation stop.
            willSendVoice = Vector3.Distance(startPos, curPos) < 200;
            StopRecordSpeak();
            if (voiceAnimation != null)
            {
                StopCoroutine(voiceAnimation);
            }
            ResetVoiceAnimation();
        }
        // Clears its own handle so release handling finds no countdown to stop.
        this.countDownEnumerator = null;
    }

    public void LoginOut()
    {
        // Interrupting playback requeues the current voice; clearing the queue afterwards makes
        // sure nothing resumes.
        this.StopPlayRecord();
        messageQueue.Clear();
        
        Hide();
        voicebtnRoot.SetActive(false);
        isStopRecord = false;
    }

    /// <summary>
    /// Finger position when recording began; zero means not captured yet, and Update resets it
    /// whenever no recording is active.
    /// </summary>
    private Vector3 startPos = new Vector3();
    private Vector3 curPos;





    #region  录音时的逻辑（包括动画计时表盘已经本人可能会漂出范围的提示）

    /// <summary>
    /// NGUI press callback: state is true on press and false on release.
    /// </summary>
    void OnPress(GameObject go, bool state)
    {
        // While disconnected, a press only retries login and shows a wait tip.
        if (go == recordGo && state && !isConnect)
        {
            Relogin();
            UITip.Self.ShowTip("正在连接语音服务器，请稍候再试", 3f, false);
            return;
        }

        // While isStopRecord is set, presses and releases are both ignored.
        if (go == recordGo && !isStopRecord)
        {
            Debug.Log("state =" + state);

            if (state)
            {
                // Asks GameBridge for audio authorisation before every start attempt.
                GameBridge.Instance.GetAudioAuth();

                if (isStartVoice)
                {
                    Debug.Log("UIVoice已经在录音了");
                    return;
                }

                // Cooldown measured from the last start: after a start at 12.0 s, a press at 12.8
                // s is ignored and one at 13.1 s proceeds.
                if (lastSendTime > 0 && Time.realtimeSinceStartup - lastSendTime <= 1)
                {
                    Debug.Log("UIVoice CD中不允许录音");
                    return;
                }

				int result = 1;
                // The uid plus the current file time gives every recording its own file name.
                string filename = Desk.Me.Uid + System.DateTime.Now.ToFileTime().ToString();
                string path = Path + "/" + filename + ".amr";

                result = YunVaImSDK.instance.RecordStartRequest(path,0);

                // On a failed start no state changes: 1911 shows a microphone permission box, 1002
                // a disconnected tip, and anything else a generic tip.
                if (result != 0)
                {
					switch(result)
                    {
						case 1911:
							UIMsgBox.ShowMsgBox("[7e5023FF]未授权麦克风权限，请前往“设置”下打开权限 [-]");
							break;
                        case 1002:
                            UITip.Self.ShowTip("语音服务器已经断开，请稍候再试", 3f, false);
                            break;
                        default:
                            UITip.Self.ShowTip("语音服务器异常，请稍候再试", 3f, false);
                            break;
                    }
                    return;
                }

                lastSendTime = Time.realtimeSinceStartup;
                this.recordTime = 0;

                isStartVoice = true;
				MessageLogic.showHideSound(false);
                voiceAnimateGo.SetActive(true);
                // Stops any incoming voice that is playing, which puts it back on the queue for
                // later.
                StopPlayRecord();
                if (voiceAnimation != null)
                {
                    StopCoroutine(voiceAnimation);
                }
                voiceAnimation = CreateVoiceAnimation();
                StartCoroutine(voiceAnimation);

                if (countDownEnumerator != null)
                {
                    StopCoroutine(countDownEnumerator);
                }
                countDownEnumerator = CreateCountDown(0, MAX_TIME);
                StartCoroutine(countDownEnumerator);
            }
            else
            {
                Debug.Log(">>>>>>>>>>>>isStartVoice = " + isStartVoice);

                // A release with no active recording, such as after the countdown already stopped
                // it, is ignored.
                if (!isStartVoice)
                {
                    Debug.Log("UIVoice已经停止录音了");
                    return;
                }
                // StopRecordSpeak reads recordTime and the finger positions before the coroutines
                // are stopped.
                StopRecordSpeak();
                if (this.voiceAnimation != null)
                {
                    this.StopCoroutine(voiceAnimation);
                    this.voiceAnimation = null;
                }

                if (this.countDownEnumerator != null)
                {
                    this.StopCoroutine(this.countDownEnumerator);
                    this.countDownEnumerator = null;
                }
                ResetVoiceAnimation();
            }
        }
    }

	/// <summary>
	/// Normal recording look: microphone icon and level bars, with a hint that sliding cancels.
	/// </summary>
	private void ShowMoveTips()
    {
        tipsLabel.text = "手指滑动    取消发送";
        tipsSprite.enabled = false;

        voiceIconMicSprite.gameObject.SetActive(true);
        voiceIconCancelSprite.gameObject.SetActive(false);
        voiceMicsGo.gameObject.SetActive(true);
    }


    /// <summary>
    /// Cancel look: cancel icon with a background, and no level bars.
    /// </summary>
    private void ShowReleaseTips()
    {
        tipsLabel.text = "松开手指    取消发送";
        tipsSprite.enabled = true;

        voiceIconMicSprite.gameObject.SetActive(false);
        voiceIconCancelSprite.gameObject.SetActive(true);
        voiceMicsGo.gameObject.SetActive(false);
    }

    void Update()
    {
        // While recording, Update only tracks the finger and updates the tip, and returns before
        // any playback work.
        if (isStartVoice)
        {
            // The start position is taken from the first frame that has exactly one touch.
            if (Vector3.zero == startPos && Input.touchCount == 1)
            {
                startPos = (Vector3)Input.GetTouch(0).position;
            }
            if (Input.touchCount == 1)
            {
                curPos = (Vector3)Input.GetTouch(0).position;
            }
            // The cancel tip shows once the press no longer selects the button or the finger is
            // 150 px or more from startPos.
            if (UICamera.selectedObject == recordGo && Vector3.Distance(startPos, curPos) < 150)
            {
                ShowMoveTips();
            }
            else
            {
                ShowReleaseTips();
            }
            return;
        }
        else
        {
            // Resets so the next recording captures a fresh start position.
            startPos = Vector3.zero;
        }


        // Voices play one at a time, and none start while paused.
        if (isProcessing ||
            isPause)
        {
            return;
        }

		if (messageQueue.Count > 0)
        {
            var msg = messageQueue.Dequeue();
            try
            {
                // If HandleMessage throws, HandleCompleted frees the queue; the failed voice is
                // dropped.
                HandleMessage(msg);
            }
            catch (Exception ex)
            {
                HandleCompleted();
                Debug.Log("处理消息失败:" + ex);
            }
        }
    }

    #endregion


    /// <summary>
    /// 该接口为我们的服务器返回yunva登录信息
    /// </summary>
    /// <param name="resp"></param>
    public void OnLoginResult(ImThirdLoginResp resp)
    {
        // The wait flag is cleared first so waiting login coroutines can continue. A null resp
        // means init failed; any failure hides the voice UI and schedules Relogin one second
        // later.
        isWaitLoginYunva = false;
        if (resp != null && resp.result == 0)
        {
            Debug.Log("yunva登录成功");
            isConnect = true;
            IsLogin = true;
        }
        else
        {
            string msg = null;
            if (resp != null)
            {
                msg = "result=" + resp.result + ",msg=" + resp.msg + "," + resp.thirdUserId;
            }
            Debug.Log("yunva登录失败:" + IsLogin + "," + msg);

            IsLogin = false;
            Hide();
            Invoke("Relogin", 1f);
        }
    }

    public void Relogin() 
    {
        // The YunVa user id combines the game id and the player's uid.
        LoginYunva("NiuNiu_" + GameConfig.GameId + "_" + Desk.Me.Uid.ToString(), Desk.Me.Nick);
    }

    /// <summary>
    /// 登陆语言服务器
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="nick"></param>
    public void LoginYunva(string uid, string nick)
    {
        // Only starts a coroutine, so the login runs asynchronously.
        Debug.Log("登陆yunva:" + uid + "," + nick);
        StartCoroutine(LoginYunvaWithWait(uid, nick));
    }

    private IEnumerator LoginYunvaWithWait(string uid, string nick)
    {
        // Order matters: wait for any pending login, skip if already logged in, initialise, then
        // send the request.
        while (isWaitLoginYunva)
        {
            yield return null;
        }
        if (this.IsLogin)
        {
            Debug.Log("已经登录");
            yield break;
        }

        // A failed init goes through the normal failure path, which retries after one second.
        if (!InitYunva())
        {
            OnLoginResult(null);
            yield break;
        }

		// Set before sending so that concurrent logins wait for this result.
		isWaitLoginYunva = true;

        // The nick is only logged; the uid fills both nickname and uid.
        var user = new YYUser();
        user.nickname = uid;
        user.uid = uid;
        var userJson = JsonMapper.ToJson(user);
        Debug.Log("YunVaOnLogin:" + uid + "," + nick);
        YunVaImSDK.instance.YunVaOnLogin(userJson, "1", new string[]{"0x002"}, 0, OnLoginResult);
        yield break;
    }

    /// <summary>
    /// Once init has succeeded, later calls return true without calling the SDK; after a failure,
    /// each call tries again. RecordSetInfoReq runs after every init attempt, whatever its result.
    /// </summary>
    public bool InitYunva()
    {
        if (this.yunvaIsInit)
        {
            return true;
        }
        int result = YunVaImSDK.instance.YunVa_Init(0, YUNVA_APPID, Path);
        MonoBehaviour.print("||Yunva初始化...init=" + result + ". Path路径=" + Path);


        this.yunvaIsInit = result == 0; 


		YunVaImSDK.instance.RecordSetInfoReq(true);


        return this.yunvaIsInit;
    }

    /// <summary>
    /// 语音退出时调用
    /// </summary>
    public void LogoutYunva()
    {
        // Resets the flags so the next Relogin initialises and logs in from scratch.
        Hide();
        MonoBehaviour.print("断开语言服务器");
        IsLogin = false;
        this.yunvaIsInit = false;
    }


    void OnNetWorkStateNotify(object data)
    {
        // Only disconnects are handled here; reconnection is reported through OnReconnectNotify.
        ImNetStateNotify notify = data as ImNetStateNotify;
        if (notify != null)
        {
            if (notify.netState == YvNetStatus.YvNetStatusDisconnect)//断线
            {
                isConnect = false;
                Hide();
            }
        }
    }

    /// <summary>
    /// 消息处理
    /// </summary>
    /// <param name="notify"></param>
    public void HandleMessage(Voice notify)
    {
        // Marks the queue busy and finds the table index of the enabled player in the voice's
        // seat. It then records the URL, builds a local file path and downloads. A successful
        // download shows that seat's indicator for up to 10 s and plays the file, and OnPlayRecord
        // completes it; a failed download completes immediately.
        isProcessing = true;
        message = notify;
        byte speakPlayer = byte.MaxValue;
        for (byte i = 0; i < Desk.DeskPlayerNum; i++)
        {
            if (Desk.Players[i] != null && Desk.Players[i].Siteid == notify.seatid && Desk.Players[i].Enable)
            {
                speakPlayer = i;
                break;
            }
        }

		// Must come before GetPlayerVoicePath, which returns an empty path for uids not yet in
		// playerVoiceList.
		SavePlayerVoices(Desk.Players [speakPlayer].Uid, notify.path);

        string filename = Desk.Players[speakPlayer].Uid + System.DateTime.Now.ToFileTime().ToString();
        string filePath = this.GetPlayerVoicePath(Desk.Players[speakPlayer].Uid);
        // Removes any file already at the target path before downloading.
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }
        Debug.Log("HandleMessage:uid=" + Desk.Players[speakPlayer].Uid+",index=" + speakPlayer);
        if (speakPlayer != byte.MaxValue)
        {

            YunVaImSDK.instance.DownLoadFileRequest(notify.path, filePath, filename,
                   (ImDownLoadFileResp downloadResp) =>
                   {
                       if (downloadResp.result == 0)
                       {
                           Debug.Log("语音下载成功");

                           MessageLogic.showHideSound(false);
                           ShowPlayerVoice(speakPlayer, 10);
                           YunVaImSDK.instance.RecordStartPlayRequest(filePath, value: filePath, callback: OnPlayRecord);
                       }
                       else
                       {
                           Debug.Log("语音下载失败：" + downloadResp.msg);

                           this.HandleCompleted();
                       }
                   });


        }
        else
        {
            this.HandleCompleted();
        }
    }

    /// <summary>
    /// End of playback: hides the indicator, frees the queue for the next voice and turns game
    /// sound back on.
    /// </summary>
    void OnPlayRecord(ImRecordFinishPlayResp resp)
    {
        this.HideLastPlayerVoice();
        Debug.Log("========voice finish play callback：result=" + resp.result + ",ext=" + resp.ext + ",describute=" + resp.describe);
        this.HandleCompleted();

        MessageLogic.showHideSound(true);
    }

    void ReloginIfNotCallback()
    {
        // Forces a fresh init and login, cancelling pending Relogin and ReloginIfNotCallback
        // invokes so they do not run again afterwards.
        this.yunvaIsInit = false;
        IsLogin = false;

        this.CancelInvoke("Relogin");
        this.CancelInvoke("ReloginIfNotCallback");
        Relogin();
    }

    /// <summary>
    ///开始录音
    /// </summary>
    public void StartRecordSpeak()
    {
        // Starts recording directly, without the cooldown, result check, animation or countdown
        // that OnPress adds.
        recordTime = 0;
        isStartVoice = true;
        MessageLogic.showHideSound(false);
        string filename = Desk.Me.Uid + System.DateTime.Now.ToFileTime().ToString();
        string path = Path + "/" + filename + ".amr";
		YunVaImSDK.instance.RecordStartRequest(path, 0);
        voiceAnimateGo.SetActive(true);
        StopPlayRecord();
    }

    /// <summary>
    /// 结束录音（生成最终语音解码结果）
    /// </summary>
    public void StopRecordSpeak()
    {
        // The voice is marked for sending only if the finger ended less than 200 px from where it
        // started.
        willSendVoice = Vector3.Distance(startPos, curPos) < 200;
        isStartVoice = false;
        Debug.Log(">>>>>>>>>>>>>>>>>>>OnGameSoundSet = " + PlayerPrefs.GetFloat("NIUNIU_BGMUSIC"));
        MessageLogic.showHideSound(true);
        voiceAnimateGo.SetActive(false);
        CancelInvoke("RevertSending");
        // A recording over one second locks the button until the stop callback or a 5 s timeout.
        // Shorter ones are never uploaded, so the button is released at once.
        if (recordTime > 1)
        {
            isStopRecord = true;
            //发送超时, 允许重新录语音发送
            Invoke("RevertSending", 5f);
        }
        else
        {
            isStopRecord = false;
        }

        YunVaImSDK.instance.RecordStopRequest(StopRecordResponse);
    }

    private void StopRecordResponse(ImRecordStopResp data)
    {
        // The callback arrived, so the timeout unlock is cancelled and the button released.
        CancelInvoke("RevertSending");
        isStopRecord = false;
        Debug.Log(">>>>>>>>>>>>>>>>>>>data.strfilepath = " + data.strfilepath);
        // Uploads only when a file path came back, willSendVoice is set and more than one second
        // was recorded; a reported duration of 0 after over a second is shown as a microphone
        // failure, for example a 3 s hold returning time 0.
        if (!string.IsNullOrEmpty(data.strfilepath) && willSendVoice)
        {
            var timer = int.Parse(data.time.ToString());
            if (timer == 0 && recordTime > 1)
            {
                UIMsgBox.ShowMsgBox("[7e5023FF]录音失败，请检查麦克风权限！[-]");
                return;
            }
            else if (recordTime > 1)
            {
                YunVaImSDK.instance.UploadFileRequest(data.strfilepath, string.Empty, OnUploadResp);
            }
        }
    }

    /// <summary>
    /// A successful upload forwards the file URL; a failure is only logged.
    /// </summary>
    void OnUploadResp(ImUploadFileResp uploadResp)
    {
        if (uploadResp.result == 0)
        {
            this.voiceServerUrl = uploadResp.fileurl;
            Debug.Log("语音上传成功" + this.voiceServerUrl);
            SendVoice(this.voiceServerUrl);
        }
        else
        {
            Debug.Log("语音上传失败：" + uploadResp.msg);
        }
    }

    public void SendVoice(string path)
    {
        // Cleared so a later stop has to decide again whether to send.
        willSendVoice = false;
        MessageLogic.SendMsg_3_10(path);
    }

    void RevertSending()
    {
        // Timeout path that unlocks the button if the stop callback never clears isStopRecord.
        isStopRecord = false;
    }

    public void Resume() 
    {
        // Lets Update start the next queued voice again.
        this.isPause = false;
    }
    public void Pause()
    {
        // Also stops the voice that is playing, which requeues it for after Resume.
        this.isPause = true;
        this.StopPlayRecord();
    }


    /// <summary>
    /// 停止当前的语音播放和解码
    /// </summary>
    public void StopPlayRecord()
    {
        // Does nothing when not logged in or when nothing is playing. Otherwise it rebuilds the
        // queue with the current voice first, followed by the rest, skipping entries already
        // present; playing A with queue B, C gives A, B, C.
        if (!this.IsLogin)
        {
            return;
        }
        if (isProcessing)
        {
            if (message != null)
            {
                var arr = messageQueue.ToArray();
                messageQueue.Clear();
                messageQueue.Enqueue(message);
                if (arr != null)
                {
                    foreach (var item in arr)
                    {
                        // Contains on Voice uses reference equality, so only the same object
                        // counts as a duplicate.
                        if (!messageQueue.Contains(item))
                        {
                            messageQueue.Enqueue(item);
                        }
                        else
                        {
                            Debug.Log("messageQueue中已经有该条消息了:" + item.path);
                        }
                    }
                }
            }
            HideLastPlayerVoice();
            YunVaImSDK.instance.RecordStopPlayRequest();
            this.HandleCompleted();
        }
    }

    private void HandleCompleted()
    {
        // Frees the queue so Update can start the next voice.
        this.message = null;
        isProcessing = false;
    }

    #region 语音录音动画

    private IEnumerator CreateVoiceAnimation()
    {
        // Lights bars 0 to 8 one by one, one every 0.3 s, and they stay on. After the last, bars 1
        // to 8 turn off, leaving bar 0 lit, and the cycle restarts, about every 2.7 s, until the
        // coroutine is stopped.
        Debug.LogError("创建一个语音录音动画");
        int index = 0;
        while (true)
        {
            var n = index % voiceAnimateObjects.Length;
            voiceAnimateObjects[n].SetActive(true);
            yield return new WaitForSeconds(0.3f);
            if (n == voiceAnimateObjects.Length - 1)
            {
                for (int i = 1; i < voiceAnimateObjects.Length; i++)
                {
                    voiceAnimateObjects[i].SetActive(false);
                }
                index = 0;
            }
            else
            {
                index++;
            }
        }
    }

    private void ResetVoiceAnimation()
    {
        // Turns off every bar, including bar 0, which the animation loop leaves on.
        for (int i = 0; i < voiceAnimateObjects.Length; i++)
        {
            voiceAnimateObjects[i].SetActive(false);
        }
    }
    #endregion

    #region 语音播放时的动画效果

	/// <summary>
	/// 获取已经播放过的语音文件的网址
	/// </summary>
	public string GetPlayVoicesUrl(int uid){
		// Returns the last URL saved for the uid, or an empty string.
		if (playerVoiceList.ContainsKey (uid)) {
			return playerVoiceList[uid];
		}
		return string.Empty;
	}

	/// <summary>
	/// 保存玩家语音地址，下次可直接读取
	/// </summary>
	private void SavePlayerVoices(int uid, string msg){
		// Adds or overwrites, so only the latest voice per uid is kept.
		if (!playerVoiceList.ContainsKey (uid)) {
			playerVoiceList.Add(uid,msg);
		}else{
			playerVoiceList[uid] = msg;
		}
	}

	/// <summary>
	/// 清除玩家语音保存的地址
	/// </summary>
	public void ClearPlayerVoices(){
		// Empties the map; an already empty map stays empty.
		for(int i=0,max = playerVoiceList.Count;i < max;i++){
			playerVoiceList.Clear();
		}
	}

	public string GetPlayerVoicePath(int uid){
		// Each call makes a new timestamped path, but only for uids already in playerVoiceList.
		if(playerVoiceList.ContainsKey(uid)){
			string filename = uid+ System.DateTime.Now.ToFileTime().ToString();
			string path = Application.persistentDataPath + "/" + filename + ".amr";
			return path;
		}
		return string.Empty;
	}
    #endregion

    /// <summary>
    /// Plain chat record with type constants; ToString lists every field for logging.
    /// </summary>
    public class ChatItem
    {
        /// <summary>
        /// 普通文本消息
        /// </summary>
        public const int ChatType_Text = 1;
        /// <summary>
        /// 语音消息
        /// </summary>
        public const int ChatType_Voice = 2;
        /// <summary>
        /// 表情消息
        /// </summary>
        public const int ChatType_Expression = 3;
        /// <summary>
        /// 语音文本消息
        /// </summary>
        public const int ChatType_SpeachText = 4;
        /// <summary>
        /// 昵称
        /// </summary>
        public string Nick;
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Text;
        /// <summary>
        /// 消息类型
        /// </summary>
        public int Type;
        /// <summary>
        /// 时长：也是套接子里的timer。废弃
        /// </summary>
        public int Duration;
        /// <summary>
        /// 消息唯一id
        /// </summary>
        public string Path;
        /// <summary>
        /// 语音url，在语音服务器上
        /// </summary>
        public string Url;
        /// <summary>
        /// 发送者的uid
        /// </summary>
        public int Uid;

        public override string ToString()
        {
            return string.Format("Duration: {0}, Nick: {1}, Path: {2}, Text: {3}, Type: {4}, Uid: {5}, Url: {6}", Duration, Nick, Path, Text, Type, Uid, Url);
        }
    }

}


/// <summary>
/// Named YunVa SDK error codes; OnPress checks the literal values 1911 and 1002 rather than these
/// constants.
/// </summary>
class YvErrorCode
{
    /// <summary>
    /// 未知错误
    /// </summary>
    public const int YvErrorCodeUnknown = 1;

    /// <summary>
    ///编号1001表示修改信息(昵称，等级，VIP，点卡，金币等)保存服务器失败
    /// </summary>
    public const int YvErrorCodeModifyUserInfo = 1001;

    /// <summary>
    /// 编号 1002，表示消息发送失败 
    /// </summary>
    public const int YvErrorCodeChatSendMsgFail = 1002;

    /// <summary>
    /// 编号 1003，表示消息文件上传失败 
    /// </summary>
    public const int YvErrorCodeChatUploadFileFail = 1003;

    /// <summary>
    /// 编号 1004，表示该用户被禁言 
    /// </summary>
    public const int YvErrorCodeChatByBanned = 1004;

    /// <summary>
    /// 编号 1005，表示发送超过限制最大字符数 
    /// </summary>
    public const int YvErrorCodeChatTextMaxNum = 1005;

    /// <summary>
    /// 编号 1006，表示发送未登录 
    /// </summary>
    public const int YvErrorCodeChatNotLogin = 1006;

    /// <summary>
    /// 编号 1007，表示发送频繁 
    /// </summary>
    public const int YvErrorCodeChatSendTooFrequently = 1007;

    /// <summary>
    /// 编号 1008，表示包含敏感字过滤 
    /// </summary>
    public const int YvErrorCodeChatWildCardInvalid = 1008;

    /// <summary>
    /// 编号 1101，表示登录超时 
    /// </summary>
    public const int YvErrorCodeLoginTimeOut = 1101;

    /// <summary>
    /// 编号 1102，表示登录返回非正确JSON 
    /// </summary>
    public const int YvErrorCodeLoginNotJar = 1102;

    /// <summary>
    /// 编号 1103，表示登录返回非正确JSON 
    /// </summary>
    public const int YvErrorCodeLoginCallBackJar = 1103;

    /// <summary>
    /// 编号 1104，表示查看发生异常
    /// </summary>
    public const int YvErrorCodeLoginStrlenMax = 1104;

    /// <summary>
    /// 编号 1900，表示YunVa 业务未登录，不能收发消息
    /// </summary>
    public const int YvErrorCodeNotlogged = 1900;

    /// <summary>
    /// 编号 1901，表示 http upload 上传文件失败
    /// </summary>
    public const int YvErrorCodeUploadFile = 1901;

    /// <summary>
    /// 编号 1902，表示 http download 下载文件失败
    /// </summary>
    public const int YvErrorCodeDownFile = 1902;

    /// <summary>
    /// 编号 1903，表示获取上传域名失败
    /// </summary>
    public const int YvErrorCodeDomainFail = 1903;

    /// <summary>
    /// 编号 1904，表示文件正在上传中
    /// </summary>
    public const int YvErrorCodeUploadRepeat = 1904;

    /// <summary>
    /// 编号 1905，表示文件正在下载中
    /// </summary>
    public const int YvErrorCodeDownRepeat = 1905;

    /// <summary>
    /// 编号 1911，表示未获取到PC 机器的根目录
    /// </summary>
    public const int YvErrorCodeRecordPower = 1911;

    /// <summary>
    /// 编号 1912，表示分辨率过低，编码到固定格式失败
    /// </summary>
    public const int YvErrorCodeRecordEncode = 1912;

    /// <summary>
    /// 编号 1913，表示语音文件的路径创建失败
    /// </summary>
    public const int YvErrorCodeRecordPathError = 1913;

    /// <summary>
    /// 编号 1921，表示播放的URL 为空或文件大小为零
    /// </summary>
    public const int YvErrorCodePlayFileNull = 1921;

    /// <summary>
    /// 编号 1922，表示播放文件太小
    /// </summary>
    public const int YvErrorCodePlayFileSmall = 1922;

    /// <summary>
    /// 编号 1923，表示播放URL 解析失败
    /// </summary>
    public const int YvErrorCodePlayUrlError = 1923;

    /// <summary>
    /// 编号 1931，表示http 网络请求失败
    /// </summary>
    public const int YvErrorCodeSpeechHttpFail = 1931;

    /// <summary>
    /// 编号 1932，文件转换为BASE64 字符失败
    /// </summary>
    public const int YvErrorCodeSpeechFileFail = 1932;

    /// <summary>
    /// 编号 1933，表示请求数据未经过验证
    /// </summary>
    public const int YvErrorCodeSpeechAuthFail = 1933;

    /// <summary>
    /// 编号 1934，表示录音文件转文字识别错误
    /// </summary>
    public const int YvErrorCodeSpeechResultFail = 1934;
}


/// <summary>
/// 语音播放缓冲项
/// </summary>
public class Voice
{
    /// <summary>
    /// 客户端座位id(0-5)
    /// </summary>
    public int seatid;
    /// <summary>
    /// 语音路径
    /// </summary>
    public string path;
}





/// <summary>
/// Serialized with JsonMapper into the login JSON; LoginYunvaWithWait overwrites both defaults.
/// </summary>
class YYUser
{
    public string nickname = "1";
    public string uid = "1";
}
