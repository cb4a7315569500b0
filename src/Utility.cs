/*
 * Static helpers for Unity scenes and game data: transform searches and layer changes that walk
 * child hierarchies, dictionary merge and upsert, random strings from a cryptographic generator,
 * Unix-second time conversions, and text formatting for lists, bytes, chip amounts and nicknames.
 * Poker cards are packed into one short, with the suit code shifted left five bits and the rank in
 * the low five bits. The card helpers unpack that value into descriptive text, sprite names and
 * suit colours. The only state shared between calls is the random generator.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Linq;

public static class Utility {

    /// <summary>
    /// Shared by both random-string helpers through SecureRange.
    /// </summary>
    private static readonly RNGCryptoServiceProvider secureRandom = new RNGCryptoServiceProvider();

    /// <summary>
    /// Returns a value in [min, max) by reading four random bytes as an unsigned int modulo the
    /// range width; e.g. min 0, max 36 turns 1000 into 1000 % 36 = 28. An empty or inverted range
    /// returns min without drawing any bytes.
    /// </summary>
    private static int SecureRange(int min, int max)
    {
        if (max <= min)
        {
            return min;
        }
        byte[] buffer = new byte[4];
        secureRandom.GetBytes(buffer);
        uint value = BitConverter.ToUInt32(buffer, 0);
        return min + (int)(value % (uint)(max - min));
    }

    public static bool IsNullOrEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }
    public static Transform FindChild(this GameObject go, string name)
    {
        return go.transform.FindChild(name);
    }

    public static Transform FindChild(this MonoBehaviour mb, string name)
    {
        return mb.transform.FindChild(name);
    }

    /// <summary>
    /// Searches depth-first: each level first asks for a direct child with the name, then recurses
    /// into the children in index order and returns the first hit. Returns null when nothing in the
    /// subtree matches.
    /// </summary>
    public static Transform FindFirstChild(this Transform transform,string name)
    {
        Transform trfChild = transform.FindChild(name);
        if (trfChild == null && transform.childCount > 0)
        {
            for (int i=0;i< transform.childCount;i++)
            {
                trfChild = FindFirstChild(transform.GetChild(i), name);
                if (trfChild)
                {
                    return trfChild;
                }
            }
        }
        return trfChild;
    }

    /// <summary>
    /// 生成随机密钥
    /// </summary>
    /// <returns></returns>
    public static string GetSeed()
    {
        string result = string.Empty;
        string chars = "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        // Twelve characters, each picked independently from the 36 digits and uppercase letters.
        for (int i = 0; i < 12; i++)
            result += chars[SecureRange(0, chars.Length)];
        return result;
    }

    /// <summary>
    ///指定长度随机密钥
    /// </summary>
    /// <param name="length">长度</param>
    /// <returns></returns>
    public static string GetRandom(int length)
    {
        string result = string.Empty;
        string chars = "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        // A zero or negative length yields an empty string because the loop never runs.
        for (int i = 0; i < length; i++)
            result += chars[SecureRange(0, chars.Length)];
        return result;
    }

    public static void AddRange<K,V>(this Dictionary<K, V> dict, Dictionary<K, V> copy, bool overwrite)
    {
        if (copy == null)
        {
            return;
        }
        foreach (KeyValuePair<K, V> pair in copy)
        {
            // With overwrite true, an existing key takes the new value. Otherwise Add is used, so
            // a key present in both dictionaries throws ArgumentException, and keys added before
            // it stay in dict.
            if (dict.ContainsKey(pair.Key) && overwrite)
            {
                dict[pair.Key] = pair.Value;
            }
            else
            {
                dict.Add(pair.Key,pair.Value);
            }
        }
    }

    public static void AddOrUpdate<K, V>(this IDictionary<K, V> dict, K k, V v)
    {
        if (dict.ContainsKey(k))
        {
            dict[k] = v;
        }
        else
        {
            dict.Add(k, v);
        }
    }

    public static string String(this Vector3 position)
    {
        // Writes each component with an f suffix, e.g. (1f,2.5f,0f), using the current culture's
        // number format.
        return string.Format("({0}f,{1}f,{2}f)",position.x, position.y, position.z);
    }

    public static long Min(long a, long b)
    {
        return a > b ? b : a;
    }
    public static long Max(long a, long b)
    {
        return a > b ? a : b;
    }
    /// <summary>
    /// Snaps a 0..1 fraction to a multiple of step above min, clamped to max. With min 0, max 23
    /// and step 5 there are 5 steps: value 0.5 gives (int)2.5 = 2, so 10; value 1 gives 25, clamped
    /// to 23. A zero step returns 0 before any division.
    /// </summary>
    public static long CalcStepByPercent(float value, long step, long min, long max)
    {
        if (step == 0)
        {
            return 0;
        }
        long result = 0;
        long distance = max - min;
        //假如有103个值,步长为5 那么分成21份 ，每份5 最后一份3  ，当前区间范围 0 - 3
        int steps = (int)(distance / step);   // 103/5 = 20
        if (distance % step != 0)
            steps++;                //最后一份不足step  =  21

        int subRangeSteps = (int)(value * steps);
        result = min + subRangeSteps * step;        //0+step*18
        result = result < max ? result : max;
        return result;
    }

    public static string PokerValueToString(short value)
    {
        // The suit sits in bits 5 to 8 and the rank in bits 0 to 4; e.g. 270 gives suit (270 >> 5)
        // & 15 = 8 and rank 270 & 31 = 14, shown as A.
        int type = (value >> 5) & 15;
        int cardValue = value & 31;
        string typeStr = string.Empty;
        // Only suit codes 1, 2, 4 and 8 have names; any other code gets the error label.
        switch (type)
        {
            case 1:
                typeStr = "方块";
                break;
            case 2:
                typeStr = "梅花";
                break;
            case 4:
                typeStr = "红桃";
                break;
            case 8:
                typeStr = "黑桃";
                break;
            default:
                typeStr = "错误类型";
                break;
        }
        string cardValueStr = cardValue == 14 ? "A" : cardValue.ToString();
        return "扑克原值:" + value + ",牌型:" + typeStr + ",牌值:" + cardValueStr;
    }
    /// <summary>
    /// (type << 5) + value转为扑克原本值
    /// </summary>
    /// <param name="type">花色</param>
    /// <param name="value">点数</param>
    public static short GetPokerValue(int type, int value)
    {
        // Inverse of the unpacking in PokerValueToString: suit 8 with rank 14 gives 256 + 14 =
        // 270. The rank must fit in five bits or it spills into the suit bits.
        return (short)((type << 5) + value);
    }

    public static string DictToString<TKey, TValue>(this Dictionary<TKey, TValue> dict)
    {
        string temp = string.Empty;
        foreach (var item in dict)
        {
            temp += "[" + item.Key + ":" + item.Value + "]";
        }
        return temp;
    }

    public static string ListToString<T>(this List<T> list)
    {
        string temp = string.Empty;
        foreach (var item in list)
        {
            temp += item + ",";
        }
        // Drops the trailing comma; an empty list gives an empty string.
        return temp.Length>0? temp.Substring(0,temp.Length-1):temp;
    }

    public static string Array2String(this byte[] arr)
    {
        string temp = string.Empty;
        // Counting from 1 lets i % 8 mark every eighth byte. Each byte is preceded by a space and
        // a newline follows every eighth, so nine bytes give one line of eight and a second line
        // holding the ninth.
        for (int i = 1; i < arr.Length + 1; i++)
        {
            temp = temp + " " + arr[i - 1];
            if (i % 8 == 0)
            {
                temp += '\n';
            }
        }
        return temp;

    }
    public static byte[] ToBytes(this string text)
    {
        // The UTF-8 bytes are re-encoded as UTF-16 little-endian, giving two bytes per character
        // for basic-plane text, with no byte-order mark.
        return Encoding.Convert(Encoding.UTF8, Encoding.Unicode, Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// 流写入
    /// </summary>
    /// <param name="stream">需要写入的流</param>
    /// <param name="text">文本内容</param>
    /// <returns>返回流</returns>
    public static FileStream Write(this FileStream stream, string text)
    {
        // Writes at the stream's current position and returns the same stream so calls can be
        // chained.
        byte[] buffer = text.ToBytes();
        stream.Write(buffer, 0, buffer.Length);
        return stream;
    }

    public static void ChangeLayersRecursively(this Transform trans, string name)
    {
        // NameToLayer returns -1 for a name that is not a defined layer, and that -1 is passed on
        // unchanged.
        int layer = LayerMask.NameToLayer(name);
        ChangeLayersRecursively(trans, layer);
    }
    public static void ChangeLayersRecursively(this Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        // Enumerating a Transform yields its direct children, so the recursion reaches every
        // descendant.
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
    }
    /// <summary>
    /// 转换从1970年以来的秒数
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static DateTime ConvertIntDateTime(double d)
    {
        // The epoch goes through the current time zone's local conversion, so this method and
        // ConvertDateTimeInt depend on the machine's zone and invert each other.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        return startTime.AddSeconds(d);
    }

    /// <summary>
    /// 转化1970.1.1至目标时间总共的秒数
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static double ConvertDateTimeInt(System.DateTime time)
    {
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (time - startTime).TotalSeconds;
    }

    /// <summary>
    /// 将时间转为1970年天发，用长整数格式返回
    /// </summary>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static long GetTimeByDateTime(DateTime datetime)
    {
        DateTime dtFrom1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // A tick is 100 ns, so dividing by 10,000,000 gives whole seconds, truncated toward zero,
        // unlike the fractional result of ConvertDateTimeInt.
        return (datetime.Ticks - dtFrom1970.Ticks) / 10000000;
    }

    /// <summary>
    /// Characters below 127 count as width 1 and all others as 2. A string whose character count is
    /// within length comes back unchanged even if its width is larger. Otherwise the character that
    /// first pushes the width past length, and everything after it, is replaced by emb: with length
    /// 3, "ab中文" counts 1, 2, then 4, giving "ab...". Null returns null.
    /// </summary>
    public static string CutString(this string str, int length, string emb = "...")
    {
        if(str != null && str.Length > length)
        {
            int bytelength = 0;
            for(int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if(c < 127)
                {
                    bytelength += 1;
                }
                else
                {
                    bytelength += 2;
                }
                if(bytelength > length)
                {
                    str = str.Substring(0, i) + emb;
                    return str;
                }

            }
        }

        return str;
    }

    public static string ToThousands(this long num)
    {
        // Groups of three digits are separated by commas; e.g. 1234567 gives "1,234,567".
        return num == 0 ? "0" : num.ToString("#,##0");
    }

    public static string ToDecimal(this long num)
    {
        return num.ToString();
    }
    public static string ToDecimal(this int num)
    {
        return ((long)num).ToDecimal();
    }
    public static Vector2 ToV2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 ToV3(this Vector2 v)
    {
        return new Vector3(v.x, v.y, 0);
    }

    /// <summary>
    /// Removes everything up to and including the first '-', plus the one character after it, then
    /// prefixes "**"; e.g. "ab-cd" drops 4 characters and leaves "d", giving "**d". Math.Min keeps
    /// the removal inside the string when the dash is last.
    /// </summary>
    public static string ToSave(this string nick)
    {
        if (nick.Contains("-"))
        {
            nick = nick.Remove(0, Math.Min(nick.IndexOf('-') + 2, nick.Length));
            nick = nick.Insert(0,"**");
        }
        return nick;
    }

    /// <summary>
    /// 根据扑克牌原值获取图片图标名
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string GetPokerPatternSpriteNameByValue(short value)
    {
        if (value > 0)
        {
            int type = (value >> 5) & 15;

            // Suits 8, 4 and 2 map to their own icons; any other suit, including 1, falls back to
            // the block icon. Values of zero or below return null.
            return type == 8 ? "iconSpade" : type == 4 ? "iconRed" : type == 2 ? "iconPeach" : "iconBlock";
        }
        return null;
    }

    public static Tuple<string, Color32, int, int> GetPokerValueSpriteNameByValue(int value)
    {
        if (value > 0)
        {
            int type = (value >> 5) & 15;
            // Suits 8 and 2 are drawn black and all others dark red.
            Color32 typeColor = type == 8 || type == 2 ? new Color32(0, 0, 0, 255) : new Color32(0xCC, 0, 0, 255);

            int cardValue = value & 31;
            string cardValueSprite = "cardNB";
            // The ace is stored as 14 but uses sprite suffix 1 and is reported as rank 1. The
            // tuple holds sprite name, colour, rank and suit.
            string cardValueSpriteSuffix = cardValue == 14 ? "1" : cardValue.ToString();//A牌为14
            if (cardValue == 14) cardValue = 1;
            return new Tuple<string, Color32, int, int>(cardValueSprite + cardValueSpriteSuffix, typeColor, cardValue, type);
        }
        return null;
    }

    public static Tuple<string, Color32, int, int> GetMinPokerValueSpriteNameByValue(short value)
    {
        if (value > 0)
        {
            int type = (value >> 5) & 15;
            Color32 typeColor = type == 8 || type == 2 ? new Color32(0, 0, 0, 255) : new Color32(0xCC, 0, 0, 255);
            int cardValue = value & 31;
            string cardValueSprite = "cardN_mini";
            // Unlike the full-size variant, this keeps 14 as the returned ace rank while the
            // sprite suffix is 1.
            string cardValueSpriteSuffix = cardValue == 14 ? "1" : cardValue.ToString();//A牌为14

            return new Tuple<string, Color32, int, int>(cardValueSprite + cardValueSpriteSuffix, typeColor, cardValue, type);
        }
        return null;
    }
    /// <summary>
    /// 根据扑克牌原值获取图片图标名
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string GetMinPokerPatternSpriteNameByValue(short value)
    {
        if (value > 0)
        {
            int type = (value >> 5) & 15;
            return type == 8 ? "icon_spade_mini" : type == 4 ? "icon_red_mini" : type == 2 ? "icon_peach_mini" : "icon_block_mini";
        }
        return null;
    }


    /// <summary>
    /// 获取每三位加,的string
    /// </summary>
    /// <param name="chip"></param>
    /// <returns></returns>
    public static string GetChipStringWithComma(string chip)
    {
        // The part from the first '.' onward is set aside and re-appended unchanged, so only the
        // integer digits are grouped.
        string fraction = string.Empty;
        if (chip.Contains<char>('.'))
        {
            fraction = chip.Substring(chip.IndexOf('.'));
            chip = chip.Remove(chip.IndexOf('.'));
        }

        // count is the number of commas needed, (length - 1) / 3, so 1 to 3 digits need none.
        int count = (chip.Length - 1) / 3;
        if(count < 1) return chip + fraction;
        string withCommas = chip;
        byte commasInserted = 0;
        for(int i = 0; i < count; i++)
        {
            // Each inserted comma shifts later positions by one, hence the stride of 4. The first
            // comma goes after length % 3 digits, or after 3 when the length is a multiple of 3:
            // "1234567" inserts at 1 then 5, giving "1,234,567", and "123456" inserts at 3, giving
            // "123,456".
            if(chip.Length % 3 == 0)
            {
                withCommas = withCommas.Insert((chip.Length % 3) + (commasInserted * 4) + 3, ",");
                
            }
            else
            {

                withCommas = withCommas.Insert((chip.Length % 3) + (commasInserted * 4), ",");
            }
            commasInserted++;
        }
        return withCommas + fraction;
    }
}
