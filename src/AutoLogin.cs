/*
 * Builds a random guest login from this machine's first resolved IP address. The IP is turned into
 * a 12-digit number, a random offset is added, and the sum is written in base 32 and cut or padded
 * to seven characters. That string becomes the account name, and its first six characters become
 * the nickname. A random password, avatar number and pay flag are added, and all five values are
 * joined with '|'.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;

using UnityEngine;

public class AutoLogin
{
    static int platform=0;
    static int ver=0;

    static int SP = 200;

	public static string AutoCreateAccount() {
		string ip = GetIP();
        long ip10 = ip2long(ip) + rand() % 10000;    // 10进制IP（带进行随机数）
        long numb = ip10;
        BetterList<char> digits = new BetterList<char>();
        while (numb > 0)
        {
            long digit = numb % 32; //先取最后一位
            numb -= digit;
            numb = numb / 32;//除完，取整
            // Digits 10 to 31 are moved past the punctuation between '9' and 'A', so they become
            // 'A' to 'V'.
            if (digit > 9)
                digit += 7; //大于9的话，进到ASCII中A-Z
            digits.Add((char)(48 + digit));//从字符‘0’开始偏移digit
        }
        string val = string.Empty;
        while (digits.size > 0)
        {
            val += digits.Pop();
        }
        // A 12-digit number needs eight base-32 digits, because 32^7 is about 3.4e10. Long values
        // keep only their last seven characters, and short ones are padded with '0' so
        // Substring(0, 6) always has room.
        if (val.Length > 7)
            val = val.Remove(0, val.Length - 7);
        else
            val = val.PadRight(7, '0');

        string sVal = val.ToLower();    // To Lower
        string account = sVal;
        string password = "s" + randomToken(7);

		// avator is in 1 to 12 and payLimit is 0 or 1, because rand() returns 0 to 32766.
		int avator = rand() % 12 + 1;
		int payLimit = rand() % 2;
		string nick = sVal.Substring (0, 6);

		return account+"|"+nick+"|"+password+"|"+payLimit+"|"+avator;

    }

    static int rand() {
        return UnityEngine.Random.Range(0, 32767);
    }

    static string randomToken(int length)
    {
        const string chars = "0123456789abcdefghijklmnopqrstuv";
        byte[] buf = new byte[length];
        RandomNumberGenerator.Create().GetBytes(buf);
        char[] result = new char[length];
        for (int i = 0; i < length; i++)
        {
            // 256 is a multiple of the 32-character alphabet, so every character is equally
            // likely.
            result[i] = chars[buf[i] % chars.Length];
        }
        return new string(result);
    }

    static long ip2long(string ip)
    {
        string retVal = string.Empty;
        if (ip != null && ip != string.Empty)
        {
            string[] parts = ip.Split(new char[] { '.' });
            for (int i = 0; i < parts.Length; i++)
            {
                string val = parts[i];
                int padCount = 3 - val.Length;
                // Each dotted part is left-padded to three digits, so "1" becomes "001".
                if (val.Length < 3)
                {
                    for (int j = 0; j < padCount; j++)
                    {
                        val = "0" + val;
                    }
                }
                retVal += val;
            }
            long parsed;
            if (long.TryParse(retVal, out parsed))
                return parsed;
        }
        // This value is returned for a null or empty ip, or when the joined digits don't parse. An
        // IPv6 string contains no dots, so it fails to parse.
        return 255255255255;
    }

    static string GetIP()
    {
        string str = string.Empty;

        try
        {
            string hostName = Dns.GetHostName();
            IPAddress[] ipAddress = Dns.GetHostAddresses(hostName);

            // The first non-null address is used. If the lookup throws or finds nothing, the empty
            // string is returned.
            foreach (IPAddress ip in ipAddress)
            {
                if (ip != null)
                {
                    str = ip.ToString();
                    break;
                }
            }
        }
        catch (Exception)
        {
        }

        return str;
    }

    static long time()
    {
      return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
    }

}
