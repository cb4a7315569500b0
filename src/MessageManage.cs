/*
 * Keeps one static client socket that the whole program shares, and moves all message traffic
 * through it. ConnectServer makes a new clientSocket when none is connected, connects it
 * synchronously and hooks its close and error callbacks, which are passed on to the public static
 * events. pre_Decode takes decoded messages from the socket and raises event_MessageArrivaled for
 * at most five of them per call. SendMessage writes through the same socket; if the write throws,
 * it closes the socket and asks MessageLogic.instance to reconnect. The uid and token stored here
 * go into every header built by InitMessageHead, and Clear resets them together with the socket.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;

public static class MessageManage
{    
    public static event Event_Socket_Close event_Socket_Close;
    public static event Event_Socket_Error event_Socket_Error;
    public static event Event_MessageArrivaled event_MessageArrivaled;
    public static int MessageUid=0;
    public static int MessageToken=0;
    private static int SendMessageCount = 0;
    private static clientSocket Socket = null;

    /// <summary>
    /// Returns false when no socket exists or when reading Connected throws, so callers can poll it
    /// at any time, even after DisPosSocket has set the socket to null.
    /// </summary>
    public static bool IsConnected
    {
        get
        {
            if (Socket == null)
            {
                return false;
            }
            try
            {
                return Socket.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Disconnects through CloseSocket before dropping the reference, then zeroes the identifiers
    /// and the send counter.
    /// </summary>
    public static void Clear()
    {
        if (Socket != null)
        {
            CloseSocket();
        }
        Socket = null; 
        MessageUid = 0;
        MessageToken = 0;
        SendMessageCount = 0;
    }
    //设置消息Uid
    public static void SetMessageUid(int Uid)
    {
        MessageUid = Uid;
    }
    //设置消息Token
    public static void SetMessageToken(int Token)
    {
        MessageToken = Token;
    }

    /// <summary>
    /// 连接服务器（同步）
    /// </summary>
    /// <param name="ip"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    public static bool ConnectServer(string ip, int port ,int socketKey)
    {
        UnityEngine.Debug.Log("ConnectServerBefore="+IsConnected);
       
        if(!IsConnected)
        {
            // The old socket's handlers are removed before it is replaced, so its late close or
            // error events no longer reach listeners; any exception from disconnecting it is
            // ignored.
            if (Socket != null)
            {
                try
                {
                    Socket.SocketClose -= Socket_SocketClose;
                    Socket.SocketError -= Socket_SocketError;
                    Socket.DisConnect();
                }
                catch (Exception)
                {
                }
               
            }
            
            Socket = new clientSocket(ip, port , socketKey, AddressFamily.Unknown);
            UnityEngine.Debug.Log("ConnectServer:IP=" + Socket.Address + ",Port :" + Socket.Port + ",Socketkey=" + Socket.MyIndex);
        
        }
        // A socket that is already connected is kept as it is, and the call returns true without
        // reconnecting.
        if (Socket.Connected)
        {
            return true;
        }
        UnityEngine.Debug.Log("ConnectServer:IP=" + Socket.Address + ",Port :" + Socket.Port+ ",Socketkey="+Socket.MyIndex);
        // Any close or error raised while SockConnect runs comes before the two handlers below are
        // attached.
        Socket.SockConnect();
        Socket.SocketClose += Socket_SocketClose;
        Socket.SocketError += Socket_SocketError;
        // The result is read again from the socket rather than assumed from the connect call.
        return IsConnected;
    }

    /// <summary>
    /// Listeners always get 0 here; the TcpClient argument is not passed on.
    /// </summary>
    static void Socket_SocketClose(TcpClient socket)
    {
        UnityEngine.Debug.Log("Socket_SocketClose");
        if (event_Socket_Close != null)
        {
            event_Socket_Close(0);
        }
    }

    static void Socket_SocketError(TcpClient socket, string Error)
    {
        if (event_Socket_Error != null)
        {
            event_Socket_Error(socket, Error);
        }
    }

    ///<summary>
    /// 消息解析函数
    /// </summary>
    public static void pre_Decode()
    {
        if (Socket != null)
        {
            int DecodeCount = 0;
            // Socket is checked again after every handler, because a handler may call Clear or
            // DisPosSocket and set it to null; that ends the loop instead of dereferencing null.
            for (MessageDate messageBuffer = Socket.pre_Decode(); messageBuffer != null && Socket != null; messageBuffer = Socket != null ? Socket.pre_Decode() : null)
            {
                if (messageBuffer.MessageCmd != 100)
                {
                    UnityEngine.Debug.Log("<color=green>DecodeMsg CMD<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<:" + messageBuffer.MessageCmd + "_" + messageBuffer.MessageSCmd + " time:" + UnityEngine.Time.time+"</color>");
                }

                if (event_MessageArrivaled != null)
                {
                    event_MessageArrivaled(messageBuffer);
                }

                DecodeCount++;
                // Messages past the cap stay in the socket for the next call; for example, eight
                // waiting messages take two calls, five and then three.
                if (DecodeCount >= 5)
                {
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// 填充客户端数据到数据信息
    /// </summary>
    /// <param name="Msg"></param>
    /// <param name="cmd"></param>
    /// <param name="scmd"></param>
    public static void InitMessageHead(MessageDate Msg, ushort cmd, ushort scmd)
    {
        // Fills the header with the command pair, the fixed value 1024 and the current MessageUid
        // and MessageToken, so SetMessageUid and SetMessageToken must come first.
        Msg.InitMessageHead(cmd, scmd, 1024, MessageUid, MessageToken);
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="msg">MessageDate msg 消息</param>
    public static int SendMessage(MessageDate msg)
    {
   
        // Returns -1 only when not connected; both a successful send and a caught failure return
        // 0.
        if (!IsConnected)
        {
            return -1;
        }

        try
        {
            Socket.SendMessage(msg);
        }
        catch (Exception e)
        {
            // After a failed write, the socket is closed but the reference is kept, and the
            // reconnect flow is started.
            Socket.Close();
            UnityEngine.Debug.Log(string.Format("SendMessage_{0}_{1},fail={2}", msg.MessageCmd, msg.MessageSCmd,e));
            MessageLogic.instance.StartReconnectGame();
            return 0;
        }

        SendMessageCount++;
        if (msg.MessageCmd != 100)
        {
            UnityEngine.Debug.Log("<color=yellow>SendMsg CMD>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>:" + msg.MessageCmd + "_" + msg.MessageSCmd + "</color>");
        }       
        return 0;
    }


    /// <summary>
    /// Disconnects but keeps the instance, so IsConnected turns false while Socket stays non-null;
    /// the next ConnectServer replaces it.
    /// </summary>
    public static void CloseSocket()
    {
        if (Socket != null)
        {
            
            Socket.DisConnect();
        }


    }

    /// <summary>
    /// Closes the socket and drops the reference, so IsConnected returns false straight away.
    /// </summary>
    public static void DisPosSocket()
    {
        if (Socket != null)
        {
            Socket.Close();
            Socket = null;
        }
    }
}
