using System;
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// One message of the game protocol. On the wire, little-endian both ways: a 16-byte header
/// (bodyLen u16, cmd u16, scmd u16, ver u16, uid i32, token i32), then the body. MessageValue is
/// the body buffer; WriteDate appends at MessageSize, the Read methods use their own cursor and
/// return 0 or an empty string past the end instead of throwing.
/// </summary>
public class MessageDate
{
    public const int HeadSize = 16;
    public const int MaxBodySize = 1024;

    public ushort MessageCmd;
    public ushort MessageSCmd;
    public ushort MessageSize;
    public byte[] MessageValue = new byte[MaxBodySize];

    private ushort version;
    private int uid;
    private int token;
    private int readPos;

    public void InitMessageHead(ushort cmd, ushort scmd, int ver, int uid, int token)
    {
        MessageCmd = cmd;
        MessageSCmd = scmd;
        version = (ushort)ver;
        this.uid = uid;
        this.token = token;
        MessageSize = 0;
        readPos = 0;
        Array.Clear(MessageValue, 0, MessageValue.Length);
    }

    #region 写
    public void WriteDate(byte value)
    {
        if (MessageSize < MaxBodySize)
        {
            MessageValue[MessageSize++] = value;
        }
    }

    public void WriteDate(int value)
    {
        WriteLE(value, 4);
    }

    public void WriteDate(long value)
    {
        WriteLE(value, 8);
    }

    public void WriteDate(byte[] value)
    {
        for (int i = 0; i < value.Length; i++)
        {
            WriteDate(value[i]);
        }
    }

    /// <summary>
    /// A fixed-width field: the UTF-8 bytes of s, cut or NUL-padded to len bytes.
    /// </summary>
    public void WriteDate(string s, int len)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
        for (int i = 0; i < len; i++)
        {
            WriteDate(i < bytes.Length ? bytes[i] : (byte)0);
        }
    }

    private void WriteLE(long value, int size)
    {
        for (int i = 0; i < size; i++)
        {
            WriteDate((byte)(value >> (i * 8)));
        }
    }
    #endregion

    #region 读
    public byte ReadByte()
    {
        return (byte)ReadLE(1);
    }

    public short ReadInt16()
    {
        return (short)ReadLE(2);
    }

    public int ReadInt32()
    {
        return (int)ReadLE(4);
    }

    public long ReadInt64()
    {
        return ReadLE(8);
    }

    /// <summary>
    /// Reads exactly n bytes (fewer at the end of the body) and cuts the text at the first NUL.
    /// </summary>
    public string ReadUTf8String(int n)
    {
        int count = Math.Max(0, Math.Min(n, MessageSize - readPos));
        int start = readPos;
        readPos += count;
        int end = Array.IndexOf(MessageValue, (byte)0, start, count);
        return Encoding.UTF8.GetString(MessageValue, start, (end < 0 ? start + count : end) - start);
    }

    /// <summary>
    /// The rest of the body up to the first NUL.
    /// </summary>
    public string ReadString(Encoding encoding)
    {
        int count = Math.Max(0, MessageSize - readPos);
        int start = readPos;
        readPos += count;
        int end = Array.IndexOf(MessageValue, (byte)0, start, count);
        return encoding.GetString(MessageValue, start, (end < 0 ? start + count : end) - start);
    }

    private long ReadLE(int size)
    {
        if (readPos + size > MessageSize)
        {
            readPos = Math.Max(readPos, (int)MessageSize);
            return 0;
        }
        long value = 0;
        for (int i = 0; i < size; i++)
        {
            value |= (long)MessageValue[readPos + i] << (i * 8);
        }
        readPos += size;
        return value;
    }
    #endregion

    /// <summary>
    /// Header and body as they go on the wire.
    /// </summary>
    internal byte[] ToFrame()
    {
        int size = Math.Min((int)MessageSize, MaxBodySize);
        byte[] frame = new byte[HeadSize + size];
        BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(0), (ushort)size);
        BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(2), MessageCmd);
        BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(4), MessageSCmd);
        BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(6), version);
        BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(8), uid);
        BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(12), token);
        Array.Copy(MessageValue, 0, frame, HeadSize, size);
        return frame;
    }

    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 text.
    /// </summary>
    public static string JalrevexPwdMd5(string pwd)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(pwd ?? string.Empty));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
