using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Connects MessageManage to one address of a list on a worker thread, so the main thread only
/// polls MessageManage.IsConnected. clientSocket bounds each attempt by its connect timeout.
/// </summary>
public class SocketConnecter
{
    private List<string> ips;
    private List<int> ports;
    private Thread thread;

    public SocketConnecter(List<string> ips, List<int> ports)
    {
        this.ips = ips;
        this.ports = ports;
    }

    /// <summary>
    /// 当前连的服的iP
    /// </summary>
    public string currentConnectIp
    {
        get;
        private set;
    }

    public void Connect(int index)
    {
        if (index < 0 || index >= ips.Count || ports.Count == 0)
        {
            return;
        }
        string ip = ips[index];
        int port = ports[Math.Min(index, ports.Count - 1)];
        currentConnectIp = ip;
        thread = new Thread(() =>
        {
            try
            {
                MessageManage.ConnectServer(ip, port, index);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("SocketConnecter " + ip + ":" + port + " " + e.Message);
            }
        });
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>
    /// Forgets the worker; an attempt still running ends by itself within the connect timeout.
    /// </summary>
    public void Clear()
    {
        thread = null;
    }
}
