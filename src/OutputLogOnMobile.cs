/*
 * Captures Unity log messages into a static in-memory list while logging is switched on. The list
 * can be written to a UTF-8 text file under the persistent data path, either through the
 * Ctrl+Alt+L shortcut or through a debug button. When an error that carries a stack trace arrives,
 * the last 100 entries are posted to a log URL. The ShowLog setter does the wiring: it subscribes
 * HandleLog to Application.logMessageReceived and turns the Debug logger on or off. Start switches
 * capture on only when GameConfig.showLog is true.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 在UnityEngine.Debug.Log的基础上，扩展了系统的Log输出，记录日志并可保存到日志文件中。 
///  将此段Code放置在初期Init的Console中，并设置Show Log为True即可。若设置为False，则不能打印出Console和日记。
/// </summary>
public class OutputLogOnMobile : MonoBehaviour
{
    /// <summary>
    /// Marks the component whose callback is currently subscribed; while it is set, setting ShowLog
    /// to true returns early, so no second subscription is added.
    /// </summary>
    private static OutputLogOnMobile Instance;
    private static string outpath;
    private string logName = "/nn_Log_";

    private bool showLog = false;
    public bool ShowLog
    {
        get
        {
            return showLog;
        }
        set
        {
            showLog = value;
            if (value)
            {
                if (Instance != null)
                {
                    return;
                }

                UnityEngine.Debug.logger.logEnabled = true;

                // The delegate is kept in a field so that the false branch can remove the same
                // subscription.
                logCallBack = new UnityEngine.Application.LogCallback(this.HandleLog);
                UnityEngine.Application.logMessageReceived += logCallBack;

                if (Instance == null)
                {
                    Instance = this;
                }
            }
            else
            {
                // Switching capture off also disables all Debug logging through the shared logger,
                // not only this capture.
                UnityEngine.Debug.logger.logEnabled = false;
                Instance = null;
                UnityEngine.Application.logMessageReceived -= logCallBack;
            }
        }
    }

    //--记录集合
    private static List<string> mLines = new List<string>();
    //--保存日志方法集合
    private static List<string> mWriteTxt = new List<string>();

    private UnityEngine.Application.LogCallback logCallBack;

    /// <summary>
    /// Assigned in Start, so Self stays null until the first Start has run.
    /// </summary>
    private static OutputLogOnMobile self;

    public static OutputLogOnMobile Self
    {
        get { return self; }
    }

    void Start()
    {
        self = this;
        // A false config value leaves showLog at its default false, so no callback is subscribed.
        if (GameConfig.showLog)
        {
            ShowLog = GameConfig.showLog;
        }
    }

    void Update()
    {
        // The modifiers use GetKey (held down) while L uses GetKeyDown, so each press of L saves
        // only once.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.L))
        {
            saveLog();
        }
    }

    /// <summary>
    /// 记录LOG,非Warning记录堆栈,Error时上传日志
    /// </summary>
    /// <param name="logString"></param>
    /// <param name="stackTrace"></param>
    /// <param name="type"></param>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // A non-warning adds two entries (message, then stack trace), while a warning adds one;
        // the timestamp has minutes, seconds and ten-thousandths but no hour.
        if (type != LogType.Warning)
        {
            mWriteTxt.Add(System.DateTime.Now.ToString("mm:ss:ffff") + ">>>> " + logString);

            mWriteTxt.Add("stackTrace>>>> " + stackTrace);
            // Only LogType.Error triggers an upload, and only with a non-empty stack trace while
            // capture is on; Exception and Assert entries are recorded but not sent.
            if (type == LogType.Error && !string.IsNullOrEmpty(stackTrace) && showLog)
            {
                sendLog();
            }
        }
        else
        {
            mWriteTxt.Add(System.DateTime.Now.ToString("mm:ss:ffff") + ">>>> " + logString);
        }
    }
    #region 网络上传日志

    void sendLog()
    {
        StartCoroutine(PostLog());
    }

    IEnumerator PostLog()
    {
        // 100 entries cover about the last 50 non-warning logs, since each one takes two entries.
        List<string> logs = getLogByLen(100);

        string log = string.Empty;
        foreach (string entry in logs)
        {
            log += entry + "\n";
        }

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("uid", Desk.Me.Uid);
        wwwForm.AddField("content", log);

        // The coroutine waits until the request finishes; the response is not inspected.
        WWW www = new WWW(GameConfig.URL_Log, wwwForm);

        yield return www;
    }

    /// <summary>
    /// Returns a new list holding the tail: with 130 entries and len 100 it copies GetRange(30,
    /// 100); with len or fewer entries it copies all of them, and an empty log gives an empty list.
    /// </summary>
    List<string> getLogByLen(int len=50)
    {
        List<string> rList = new List<string>();
        if (mWriteTxt.Count > len)
        {
            rList.AddRange(mWriteTxt.GetRange(mWriteTxt.Count - len, len));
        }
        else
        {
            rList.AddRange(mWriteTxt.GetRange(0, mWriteTxt.Count));
        }
        return rList;
    }
    #endregion

    #region OnGUI测试
    void OnGUI()
    {
        // The debug buttons are drawn only when the config flag is on; the showLog branch draws
        // nothing.
        if (GameConfig.showLog)
        {
            test();
        }
        else if(showLog)
        {
        }
    }

    void test()
    {
        if (GUI.Button(new Rect(0, 120, 100, 30), "保存日记"))
        {
            saveLog();
        }
        if (GUI.Button(new Rect(0, 160, 80, 30), "断线"))
        {
            // Disconnect check is turned off before the socket closes; the second button only
            // turns the check back on.
            MessageLogic.Self.CheckDisconnect = false;
            MessageManage.CloseSocket();
        }
        if (GUI.Button(new Rect(0, 200, 80, 30), "重连"))
        {
            MessageLogic.Self.CheckDisconnect = true;
        }
    }

    void saveLog()
    {
        // The fallback name means rid is never empty, so the check below always passes.
        string rid = "niuniulog";
        if (!string.IsNullOrEmpty(MessageLogic.MyGameInfo.userid))
        {
            rid = MessageLogic.MyGameInfo.userid;
        }

        if (!string.IsNullOrEmpty(rid))
        {
            outpath = Application.persistentDataPath + "/NiuNiuLog_" + rid + ".txt";
            // Append is false, so each save overwrites the file with the whole list, which is
            // never cleared or trimmed.
            using (StreamWriter writer = new StreamWriter(outpath, false, Encoding.UTF8))
            {
                mWriteTxt.ForEach(t => writer.WriteLine(t));
            }
            UIMsgBox.ShowMsgBox("日记已经保存到此目录: " + outpath + "  :" + mWriteTxt.Count + "  url : " + GameConfig.URL_HOST);
        }
    }

    #endregion
}
