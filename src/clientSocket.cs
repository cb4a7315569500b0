/*
 * On the wire, each message is a header followed by its body. The header holds three little-endian
 * 16-bit fields: body length, command and sub-command. The reader rebuilds each message as a
 * MessageDate, and senders build theirs with ToFrame. sendLock guards client, stream and the
 * connected flag against DisConnect and Close on other threads. closed is never cleared once set,
 * so a closed instance stays dead and reconnecting needs a new one. SocketClose and SocketError
 * are raised on the reader thread, and only when the link ends without DisConnect having been
 * called.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// TCP link to a game server. SockConnect blocks for at most ConnectTimeoutMs (it runs on
/// SocketConnecter's worker thread); a background thread then reads whole messages into a
/// thread-safe queue that pre_Decode empties on the main thread.
/// </summary>
public class clientSocket
{
    public const int ConnectTimeoutMs = 3000;

    public string Address;
    public int Port;
    public int MyIndex;

    public event SocketCloseHandler SocketClose;
    public event Event_Socket_Error SocketError;

    private AddressFamily family;
    private TcpClient client;
    private NetworkStream stream;
    private readonly ConcurrentQueue<MessageDate> received = new ConcurrentQueue<MessageDate>();
    private readonly object sendLock = new object();
    /// <summary>
    /// Volatile because the reader thread reads closed and writes connected, while other threads do
    /// the reverse.
    /// </summary>
    private volatile bool connected;
    private volatile bool closed;

    public clientSocket(string ip, int port, int socketKey, AddressFamily family)
    {
        Address = ip;
        Port = port;
        MyIndex = socketKey;
        this.family = family;
    }

    public bool Connected
    {
        get { return connected; }
    }

    public void SockConnect()
    {
        if (connected || closed)
        {
            return;
        }
        try
        {
            IPAddress address = Resolve();
            TcpClient tcp = new TcpClient(address.AddressFamily);
            tcp.NoDelay = true;
            bool ok = false;
            try
            {
                // Wait gives false when the timeout passes first, and a failed connect makes Wait
                // throw. In both cases the finally block closes the half-made client before the
                // timeout log or the outer catch runs.
                ok = tcp.ConnectAsync(address, Port).Wait(ConnectTimeoutMs) && tcp.Connected;
            }
            finally
            {
                if (!ok)
                {
                    tcp.Close();
                }
            }
            if (!ok)
            {
                UnityEngine.Debug.Log("clientSocket connect timeout " + Address + ":" + Port);
                return;
            }
            // A DisConnect racing this connect either finds this client and closes it, or has
            // already set closed and the new connection is dropped here.
            lock (sendLock)
            {
                if (closed)
                {
                    tcp.Close();
                    return;
                }
                client = tcp;
                stream = tcp.GetStream();
                connected = true;
            }
            // Started only after client and stream are set, because ReceiveLoop copies both when
            // it begins.
            Thread reader = new Thread(ReceiveLoop);
            reader.IsBackground = true;
            reader.Start();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("clientSocket connect failed " + Address + ":" + Port + " " + e.Message);
        }
    }

    private IPAddress Resolve()
    {
        IPAddress address;
        if (IPAddress.TryParse(Address, out address))
        {
            return address;
        }
        IPAddress[] all = Dns.GetHostAddresses(Address);
        foreach (IPAddress a in all)
        {
            // With family Unknown an IPv4 address is preferred, otherwise the first address of the
            // requested family; failing both, the first address of any kind is used.
            if (family == AddressFamily.Unknown ? a.AddressFamily == AddressFamily.InterNetwork : a.AddressFamily == family)
            {
                return a;
            }
        }
        return all[0];
    }

    /// <summary>
    /// The next complete message, or null when none has arrived.
    /// </summary>
    public MessageDate pre_Decode()
    {
        MessageDate msg;
        // Once closed, nothing more is handed out, even if messages are still queued.
        if (!closed && received.TryDequeue(out msg))
        {
            return msg;
        }
        return null;
    }

    public void SendMessage(MessageDate msg)
    {
        byte[] frame = msg.ToFrame();
        lock (sendLock)
        {
            if (!connected)
            {
                throw new IOException("socket not connected");
            }
            try
            {
                stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                // A failed write marks the link down so later sends throw at once; the error then
                // goes on to the caller.
                connected = false;
                throw;
            }
        }
    }

    public void DisConnect()
    {
        lock (sendLock)
        {
            // Set before the socket is shut down, so the reader thread woken by the shutdown sees
            // closed and raises neither event.
            closed = true;
            connected = false;
            if (client != null)
            {
                try
                {
                    client.Client.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                client.Close();
            }
        }
        MessageDate msg;
        // Drops messages that pre_Decode has not yet taken.
        while (received.TryDequeue(out msg))
        {
        }
    }

    public void Close()
    {
        DisConnect();
        lock (sendLock)
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
                stream = null;
            }
        }
    }

    private void ReceiveLoop()
    {
        // Local copies, because Close sets the fields to null while this thread may still be
        // reading.
        TcpClient tcp = client;
        NetworkStream input = stream;
        byte[] head = new byte[MessageDate.HeadSize];
        try
        {
            while (!closed)
            {
                if (!ReadFull(input, head, MessageDate.HeadSize))
                {
                    break;
                }
                // Example: header bytes 10 00 05 00 01 00 give a 16-byte body with command 5 and
                // sub-command 1.
                int size = BinaryPrimitives.ReadUInt16LittleEndian(head);
                // The oversized length goes through the catch below, so SocketError is raised
                // rather than SocketClose.
                if (size > MessageDate.MaxBodySize)
                {
                    throw new IOException("message body too long: " + size);
                }
                MessageDate msg = new MessageDate();
                if (!ReadFull(input, msg.MessageValue, size))
                {
                    break;
                }
                msg.MessageCmd = BinaryPrimitives.ReadUInt16LittleEndian(head.AsSpan(2));
                msg.MessageSCmd = BinaryPrimitives.ReadUInt16LittleEndian(head.AsSpan(4));
                msg.MessageSize = (ushort)size;
                received.Enqueue(msg);
            }
            if (!closed)
            {
                connected = false;
                if (SocketClose != null)
                {
                    SocketClose(tcp);
                }
            }
        }
        catch (Exception e)
        {
            if (!closed)
            {
                connected = false;
                if (SocketError != null)
                {
                    SocketError(tcp, e.Message);
                }
            }
        }
    }

    private static bool ReadFull(NetworkStream input, byte[] buffer, int count)
    {
        int got = 0;
        while (got < count)
        {
            // Read may return fewer bytes than asked, hence the loop. A 0 means the peer closed. A
            // count of 0 returns true without reading, which lets empty bodies through.
            int n = input.Read(buffer, got, count - got);
            if (n <= 0)
            {
                return false;
            }
            got += n;
        }
        return true;
    }
}
