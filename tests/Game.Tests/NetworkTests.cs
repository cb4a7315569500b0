/*
 * Drives clientSocket against a raw loopback TCP listener, and drives MessageDate on its own.
 * Frame builds the wire bytes fed to the client, Connect pairs a client with the accepted server
 * stream, and Next polls pre_Decode until a message has been cut. Each test opens its own
 * connection, so no state is shared between them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// The network layer (MessageDate, clientSocket) against a raw TCP peer: how frames are cut from
/// the stream, reads past a body's end, and a refused connection.
/// </summary>
public class NetworkTests
{
    /// <summary>
    /// Writes a 16-byte header and then the body. The header holds the body length at offset 0, cmd
    /// at 2, scmd at 4 and the constant 1024 at 6, each a ushort in machine byte order, and bytes 8
    /// to 15 stay zero. For Frame(4, 22, 7, 1, 0, 0, 0) the body is 5 bytes, so the frame is 21.
    /// </summary>
    static byte[] Frame(ushort cmd, ushort scmd, params byte[] body)
    {
        byte[] frame = new byte[16 + body.Length];
        BitConverter.GetBytes((ushort)body.Length).CopyTo(frame, 0);
        BitConverter.GetBytes(cmd).CopyTo(frame, 2);
        BitConverter.GetBytes(scmd).CopyTo(frame, 4);
        BitConverter.GetBytes((ushort)1024).CopyTo(frame, 6);
        body.CopyTo(frame, 16);
        return frame;
    }

    /// <summary>
    /// A connected clientSocket and the server side of its link.
    /// </summary>
    static clientSocket Connect(out NetworkStream server)
    {
        // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
        // SockConnect can run before AcceptTcpClient because the started listener queues the
        // connection. Stopping the listener leaves the accepted stream open.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        clientSocket socket = new clientSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 1, AddressFamily.Unknown);
        socket.SockConnect();
        server = listener.AcceptTcpClient().GetStream();
        listener.Stop();
        Assert.True(socket.Connected);
        return socket;
    }

    static MessageDate Next(clientSocket socket)
    {
        MessageDate msg = null;
        // Tries up to 200 times with a 10 ms pause, about two seconds in all, because pre_Decode
        // returns null until a whole frame has arrived.
        for (int i = 0; i < 200 && (msg = socket.pre_Decode()) == null; i++)
        {
            Thread.Sleep(10);
        }
        Assert.NotNull(msg);
        return msg;
    }

    [Fact]
    public void FrameSplitAcrossReadsIsJoined()
    {
        NetworkStream server;
        clientSocket socket = Connect(out server);
        byte[] frame = Frame(4, 22, 7, 1, 0, 0, 0);
        // Only 5 of the 21 bytes go first, which is less than the 16-byte header, so nothing may
        // decode yet.
        server.Write(frame, 0, 5);
        server.Flush();
        Thread.Sleep(100);
        Assert.Null(socket.pre_Decode());
        server.Write(frame, 5, frame.Length - 5);

        MessageDate msg = Next(socket);
        Assert.Equal(4, msg.MessageCmd);
        Assert.Equal(22, msg.MessageSCmd);
        Assert.Equal(7, msg.ReadByte());
        // The body bytes 1, 0, 0, 0 must read back as 1, so ReadInt32 takes the low byte first.
        Assert.Equal(1, msg.ReadInt32());
        socket.Close();
    }

    [Fact]
    public void TwoFramesInOneReadComeOutInOrder()
    {
        NetworkStream server;
        clientSocket socket = Connect(out server);
        byte[] first = Frame(2, 108, 0);
        byte[] second = Frame(100, 1, 1, 0, 0, 0, 9, 0, 0, 0);
        byte[] both = new byte[first.Length + second.Length];
        first.CopyTo(both, 0);
        second.CopyTo(both, first.Length);
        // A 17-byte frame and a 24-byte frame share one 41-byte write, and the 108 frame must come
        // out before the 100 frame.
        server.Write(both, 0, both.Length);

        Assert.Equal(108, Next(socket).MessageSCmd);
        MessageDate keepAlive = Next(socket);
        Assert.Equal(100, keepAlive.MessageCmd);
        Assert.Equal(1, keepAlive.ReadInt32());
        Assert.Equal(9, keepAlive.ReadInt32());
        socket.Close();
    }

    [Fact]
    public void ReadsPastTheEndOfABodyGiveZeroAndEmpty()
    {
        MessageDate msg = new MessageDate();
        msg.InitMessageHead(2, 106, 1024, 0, 0);
        msg.WriteDate((byte)0);
        msg.WriteDate("12", 6);

        Assert.Equal(0, msg.ReadByte());
        Assert.Equal("12", msg.ReadUTf8String(6));
        // The byte and the 6-byte string use up the body, so every later read must give zero or an
        // empty string rather than throw.
        Assert.Equal(0, msg.ReadInt32());
        Assert.Equal(0L, msg.ReadInt64());
        Assert.Equal("", msg.ReadUTf8String(32));
    }

    [Fact]
    public void RefusedConnectionIsNotConnectedAndSendThrows()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // The port was free a moment ago and nothing listens on it now, so the connection is
        // refused; SockConnect does not throw and only leaves Connected false.
        listener.Stop();

        clientSocket socket = new clientSocket("127.0.0.1", port, 1, AddressFamily.Unknown);
        socket.SockConnect();
        Assert.False(socket.Connected);
        MessageDate msg = new MessageDate();
        msg.InitMessageHead(100, 1, 1024, 0, 0);
        Assert.Throws<IOException>(() => socket.SendMessage(msg));
    }
}
