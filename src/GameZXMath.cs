/// <summary>
/// Serializes 16-, 32- and 64-bit integers into byte arrays in little-endian order at an offset.
/// Each method returns false without writing anything when the bytes would not fit. It also formats
/// an int as a dotted IP address and left-pads strings.
/// </summary>
public class GameZXMath
{

    public GameZXMath() { }

    public static bool Ushort16ToBytes(ushort value, byte[] data, int dataIndex)
    {
        int DATA_LENGTH = 2;
        if (data.Length < dataIndex + DATA_LENGTH) { return false; }
        for (int i = 0; i < DATA_LENGTH; i++)
        {
            // Example: Int32ToBytes(0x01020304) writes 04 03 02 01.
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xFF);
        }
        return true;
    }


    public static bool Ushort16ToBytes(ushort value, byte[] data)
    {
        return Ushort16ToBytes(value, data, 0);
    }

    public static bool Short16ToBytes(short value, byte[] data, int dataIndex)
    {
        int DATA_LENGTH = 2;
        if (data.Length < dataIndex + DATA_LENGTH) { return false; }
        for (int i = 0; i < DATA_LENGTH; i++)
        {
            // The short is widened with its sign, and masking keeps the low bytes, so -2 is
            // written as FE FF.
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xFF);
        }
        return true;
    }


    public static bool Short16ToBytes(short value, byte[] data)
    {
        return Short16ToBytes(value, data, 0);
    }

    public static bool Int32ToBytes(int value, byte[] data, int dataIndex)
    {
        int DATA_LENGTH = 4;
        if (data.Length < dataIndex + DATA_LENGTH) { return false; }
        for (int i = 0; i < DATA_LENGTH; i++)
        {
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xFF);
        }
        return true;
    }

    public static bool Int32ToBytes(int value, byte[] data)
    {
        return Int32ToBytes(value, data, 0);
    }


    /// <summary>
    /// LongToBytes
    /// </summary>
    /// <param name="value"></param>
    /// <param name="data"></param>
    /// <param name="dataIndex"></param>
    /// <returns></returns>
    public static bool LongToBytes(long value, byte[] data, int dataIndex)
    {
        int DATA_LENGTH = 8;
        if (data.Length < dataIndex + DATA_LENGTH) { return false; }
        for (int i = 0; i < DATA_LENGTH; i++)
        {
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xFFL);
        }
        return true;
    }

    public static bool LongToBytes(long value, byte[] data)
    {
        return LongToBytes(value, data, 0);
    }

    //根据数值数组返回IP
    public static string IP2String(int ip)
    {
        string Ip;
        byte[] dataN = new byte[4];
        GameZXMath.Int32ToBytes(ip, dataN);
        Ip = dataN[0].ToString();
        for (int i = 1; i < dataN.Length; i++)
        {
            Ip = Ip + "." + dataN[i].ToString();
        }
        return Ip;
    }

    public static string FillString(string str, int Maxlen, string fill)
    {
        string fillstr = string.Empty;
        int len = str.Length;
        // Example: ("7", 3, "0") gives "007". A longer str gets no padding, and a multi-character
        // fill can push the result past Maxlen.
        for (int i = 0; i < (Maxlen - len); i++)
        {
            fillstr += fill;
        }
        return fillstr + str;
    }
}
