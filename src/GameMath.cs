/*
 * Static helpers that turn values into bytes: an MD5 hex digest of a string, and little-endian
 * writes of 16-, 32- and 64-bit integers into a buffer the caller supplies. Each writer has an
 * overload that starts at index 0 and one that takes an offset. Both return false and write
 * nothing when the buffer is too short, and return true once every byte is written.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class GameMath
{

    /// <summary>
    /// 32位加密
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string  getMd5Hash(string input)
    {
        //获取MD5对象
        System.Security.Cryptography.HashAlgorithm hashAlgorithm = System.Security.Cryptography.MD5.Create();
        //使用GetBytes方法创建byte数组。
        byte[] data = hashAlgorithm.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
        //使用for语句再创建一个byte数组
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Each digest byte becomes two lowercase hex digits, so the 16-byte MD5 result gives a
        // 32-character string; the input is encoded with Encoding.Default first, so the same text
        // can hash differently where the default encoding differs.
        for (int i = 0; i < data.Length; i++)
        {
            //存32位的加密结果
            builder.Append(data[i].ToString("x2"));
        }
        //返回加密的值
        return builder.ToString();
    }

    public static bool Int32ToBytes(int value, byte[] data)
    {
        return Int32ToBytes(value, data, 0);
    }

    public static bool Int32ToBytes(int value, byte[] data, int dataIndex)
    {
        int size = 4;
        // The check runs before any write: with a 6-byte buffer and dataIndex 3, 3 + 4 = 7 exceeds
        // 6, so false is returned and the buffer is untouched.
        if (data.Length < dataIndex + size)
        {
            return false;
        }

        for (int i = 0; i < size; i++)
        {
            // The least significant byte is written first, so 0x12345678 at index 0 fills
            // data[0..3] with 0x78, 0x56, 0x34, 0x12.
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xff);
        }

        return true;
    }

    public static bool LongToBytes(long value, byte[] data)
    {
        return LongToBytes(value, data, 0);
    }

    public static bool LongToBytes(long value, byte[] data, int dataIndex)
    {
        int size = 8;
        if (data.Length < dataIndex + size)
        {
            return false;
        }

        for (int i = 0; i < size; i++)
        {
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xFF);
        }

        return true;
    }

    public static bool Short16ToBytes(short value, byte[] data)
    {
        return Short16ToBytes(value, data, 0);
    }

    public static bool Short16ToBytes(short value, byte[] data, int dataIndex)
    {
        int size = 2;
        if (data.Length < dataIndex + size)
        {
            return false;
        }

        for (int i = 0; i < size; i++)
        {
            // The short is widened to int with its sign kept, and the mask keeps only the low 8
            // bits, so -2 writes 0xFE and then 0xFF.
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xff);
        }

        return true;
    }

    public static bool UInt32ToBytes(uint value, byte[] data)
    {
        // The cast keeps the same 32 bits, so 0xFFFFFFFF becomes -1 and still writes four 0xFF
        // bytes.
        return Int32ToBytes((int)value, data, 0);
    }

    public static bool Ushort16ToBytes(ushort value, byte[] data)
    {
        return Ushort16ToBytes(value, data, 0);
    }

    public static bool Ushort16ToBytes(ushort value, byte[] data, int dataIndex)
    {
        int size = 2;
        if (data.Length < dataIndex + size)
        {
            return false;
        }

        for (int i = 0; i < size; i++)
        {
            data[dataIndex++] = (byte)((value >> (i * 8)) & 0xff);
        }
        return true;
    }
}
