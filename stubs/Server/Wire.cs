// Server stand-in (not the game's server): its own frame codec and TCP connection.
// Frame, little-endian: bodyLen u16, cmd u16, scmd u16, ver u16, uid i32, token i32, body.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
    internal class Packet
    {
        public const int HeadSize = 16;
        public const int MaxBody = 1024;
        private readonly ushort cmd;
        private readonly ushort scmd;
        private readonly MemoryStream body = new MemoryStream();

        public Packet(int cmd, int scmd)
        {
            this.cmd = (ushort)cmd;
            this.scmd = (ushort)scmd;
        }

        public Packet U8(int v)
        {
            body.WriteByte((byte)v);
            return this;
        }

        public Packet I32(int v)
        {
            byte[] b = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(b, v);
            body.Write(b, 0, 4);
            return this;
        }

        public Packet I64(long v)
        {
            byte[] b = new byte[8];
            BinaryPrimitives.WriteInt64LittleEndian(b, v);
            body.Write(b, 0, 8);
            return this;
        }

        /// <summary>Fixed-width UTF-8 field, cut or NUL-padded to len bytes.</summary>
        public Packet Str(string s, int len)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
            for (int i = 0; i < len; i++)
            {
                body.WriteByte(i < b.Length ? b[i] : (byte)0);
            }
            return this;
        }

        public Packet Raw(byte[] b, int offset, int count)
        {
            body.Write(b, offset, count);
            return this;
        }

        public byte[] Frame()
        {
            int size = (int)Math.Min(body.Length, MaxBody);
            byte[] f = new byte[HeadSize + size];
            BinaryPrimitives.WriteUInt16LittleEndian(f, (ushort)size);
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(2), cmd);
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(4), scmd);
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(6), 1024);
            Array.Copy(body.GetBuffer(), 0, f, HeadSize, size);
            return f;
        }
    }

    /// <summary>Reads a received body; past the end it gives 0 and empty strings.</summary>
    internal class BodyReader
    {
        public readonly byte[] Data;
        public readonly int Size;
        private int pos;

        public BodyReader(byte[] data, int size)
        {
            Data = data;
            Size = size;
        }

        public int U8()
        {
            return pos < Size ? Data[pos++] : 0;
        }

        public int I32()
        {
            if (pos + 4 > Size)
            {
                pos = Size;
                return 0;
            }
            int v = BinaryPrimitives.ReadInt32LittleEndian(Data.AsSpan(pos));
            pos += 4;
            return v;
        }

        public long I64()
        {
            if (pos + 8 > Size)
            {
                pos = Size;
                return 0;
            }
            long v = BinaryPrimitives.ReadInt64LittleEndian(Data.AsSpan(pos));
            pos += 8;
            return v;
        }

        public byte[] Bytes(int len)
        {
            int n = Math.Max(0, Math.Min(len, Size - pos));
            byte[] b = new byte[n];
            Array.Copy(Data, pos, b, 0, n);
            pos += n;
            return b;
        }

        public string Str(int len)
        {
            int n = Math.Max(0, Math.Min(len, Size - pos));
            int end = Array.IndexOf(Data, (byte)0, pos, n);
            string s = Encoding.UTF8.GetString(Data, pos, (end < 0 ? pos + n : end) - pos);
            pos += n;
            return s;
        }
    }

    /// <summary>One client connection: a reader thread hands whole messages to the server, a
    /// writer thread sends queued frames so the server never blocks on a slow client.</summary>
    internal class Conn
    {
        public Account Acc;
        public volatile bool Closed;
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private readonly BlockingCollection<byte[]> outq = new BlockingCollection<byte[]>();

        public Conn(TcpClient tcp)
        {
            this.tcp = tcp;
            tcp.NoDelay = true;
            stream = tcp.GetStream();
        }

        public void Run(Action<Conn, int, int, BodyReader> onMessage, Action<Conn> onClosed)
        {
            Thread writer = new Thread(WriteLoop);
            writer.IsBackground = true;
            writer.Start();
            Thread reader = new Thread(() =>
            {
                byte[] head = new byte[Packet.HeadSize];
                try
                {
                    while (ReadFull(head, Packet.HeadSize))
                    {
                        int size = BinaryPrimitives.ReadUInt16LittleEndian(head);
                        byte[] body = new byte[Math.Max(size, 1)];
                        if (size > Packet.MaxBody || !ReadFull(body, size))
                        {
                            break;
                        }
                        int cmd = BinaryPrimitives.ReadUInt16LittleEndian(head.AsSpan(2));
                        int scmd = BinaryPrimitives.ReadUInt16LittleEndian(head.AsSpan(4));
                        onMessage(this, cmd, scmd, new BodyReader(body, size));
                    }
                }
                catch (Exception)
                {
                }
                Close();
                onClosed(this);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public void Send(Packet p)
        {
            if (!Closed)
            {
                try
                {
                    outq.Add(p.Frame());
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        public void Close()
        {
            Closed = true;
            outq.CompleteAdding();
            tcp.Close();
        }

        private void WriteLoop()
        {
            try
            {
                foreach (byte[] f in outq.GetConsumingEnumerable())
                {
                    stream.Write(f, 0, f.Length);
                }
            }
            catch (Exception)
            {
                Closed = true;
                tcp.Close();
            }
        }

        private bool ReadFull(byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(buf, got, count - got);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }
    }
}
