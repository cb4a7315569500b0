/*
 * Tries login servers in order on a background thread until MessageManage reports a connection. It
 * first tries the main list on loginPort, arming each attempt with a one-shot timer that tears
 * down the shared socket if it fires before the run ends. It then tries the backup list on
 * LoginBakPort. isConnectFinish marks the end of the run; the Unity coroutines WaitConnect and
 * ConnectOnetimeFail poll it every frame, and WaitConnect aborts the thread after ConnOutTime
 * seconds. Whether a connection was made must be read from MessageManage.IsConnected.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Timers;


/// <summary>
/// 连接器
/// </summary>
public class ServerConnecter
{
    private List<string> loginIps;
    private List<string> loginIpsBak;
    private int loginPort;
    private int LoginBakPort;
    private System.Threading.Thread thread;

    private System.Timers.Timer timeOutTimer;

    public ServerConnecter(List<string> LoginIP, List<string> LoginIpBak ,int LoginPort,int LoginBakPort)
    {
        this.loginIps = LoginIP;
        this.loginIpsBak = LoginIpBak;
        this.loginPort = LoginPort;
        this.LoginBakPort = LoginBakPort;
    }

    /// <summary>
    /// 是否连接完成
    /// </summary>
    public bool isConnectFinish
    {
        get;
        private set;
    }

    /// <summary>
    /// 当前连的服的iP
    /// </summary>
    public string currentConnectIp
    {
        get;
        private set;
    }

    /// <summary>
    /// 连服务器
    /// </summary>
    public void Connect()
    {
        // The thread field is never cleared, so only the first call on an instance starts a run.
        if (thread == null)
        {
            thread = new System.Threading.Thread(Start);
            thread.Start();
        }
    }

    /// <summary>
    /// 等待连服务器
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitConnect()
    {
        float time = 0;
        while (!isConnectFinish)
        {
            time += UnityEngine.Time.deltaTime;
            if (time > MessageLogic.ConnOutTime)
            {
                Stop();
                break;
            }
            yield return null;
        }
        // Set even after a timeout so that pollers stop waiting; it says nothing about whether a
        // connection exists.
        isConnectFinish = true;
    }
    //设置每次连接
    private void SetConnect(string IP , int port , int Index) 
    {
        try{
            // Set before each attempt, so after a full failure it holds the last address tried;
            // exceptions from the attempt are ignored and the loop moves on.
            currentConnectIp = IP;
            MessageManage.ConnectServer(IP, port, Index);
        }catch(Exception){
        }
    }

    private void Start()
    {
        isConnectFinish = false;
        int i = 0;
        while (!MessageManage.IsConnected && loginIps.Count > i)
        {
            StopTimer();
            // The previous timer is disposed first; the new one fires once, OneConnOutTime*1000 ms
            // later, on a thread-pool thread.
            timeOutTimer = new System.Timers.Timer(MessageLogic.OneConnOutTime * 1000);
            timeOutTimer.Elapsed += new ElapsedEventHandler(OnConnectTimeout);
            timeOutTimer.AutoReset = false;
            timeOutTimer.Enabled = true;

            this.SetConnect(loginIps[i++], this.loginPort, 1);
            if (MessageManage.IsConnected)
            {
                break;
            }
        }
        if (!MessageManage.IsConnected)
        {
            i = 0;
            // Backup servers use LoginBakPort, and no per-attempt timer is started for them; the
            // last main attempt's timer is stopped so it cannot close a backup connection.
            StopTimer();
            while (!MessageManage.IsConnected && loginIpsBak.Count > i)
            {
                SetConnect(loginIpsBak[i++], LoginBakPort, 1);
                if (MessageManage.IsConnected)
                {
                    break;
                }
            }
        }
        // Marks the run finished whatever the outcome, which stops both coroutines and disarms
        // later timeout handling.
        isConnectFinish = true;
    }

    public void OnConnectTimeout(object source, ElapsedEventArgs e)
    {
        // The socket is torn down only while the run is unfinished; the timer is released in both
        // cases.
        if (!isConnectFinish)
        {
            MessageManage.CloseSocket();
            MessageManage.DisPosSocket();
        }
        StopTimer();
    }

    public void StopTimer()
    {
        if (timeOutTimer != null)
        {
            timeOutTimer.Stop();
            timeOutTimer.Dispose();
            timeOutTimer = null;
        }
    }

    /// <summary>
    /// 等待一次连接尝试
    /// </summary>
    /// <returns></returns>
    public IEnumerator ConnectOnetimeFail()
    {
        float time = 0;
        while (!isConnectFinish)
        {
            time += UnityEngine.Time.deltaTime;
            // After OneConnOutTime seconds, closes and drops the shared socket; it does not stop
            // the thread or set isConnectFinish.
            if (time > MessageLogic.OneConnOutTime)
            {
                MessageManage.CloseSocket();
                MessageManage.DisPosSocket();
                break;
            }
            yield return null;
        }
    }

    private void Stop()
    {
        if (thread != null)
        {
            // Abort and StopTimer share one try block, so StopTimer is skipped when Abort throws.
            try
            {
                thread.Abort();
                StopTimer();
            }
            catch(Exception){}
            
        }
    }
}
