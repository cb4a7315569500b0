/*
 * Stores and reads login accounts, a visitor account and auto-fill credentials in Unity's
 * PlayerPrefs, and also provides input validators, user-id splitting, random strings, MD5 hex
 * hashing, screen-resolution fitting and Unix-time conversions. The account methods share one key
 * layout: the current account lives under fixed keys, and the list of past logins uses a count key
 * plus indexed id and sex keys. SaveCurrAccount writes the current account first, then either
 * updates the matching list entry or appends a new one. Every list read goes through
 * GetAccountNum, which treats the whole list as empty if any slot is blank or lacks a '-'.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System;

public static class GameSDK
{
    public static string playType;
    public static string IsPlayType;
    public static string lsDifen;
    public static string lsJushu;
    public static string lsPayType;
    public static string lsAAYuanbao;
    public static string lsYuanbao;
    public static string lsIpLimit;
    public static string lsDefault;
    public static string lsRateType;//倍率类型
    public static string lsBankerType;//坐庄类型
    public static string lsBaseScore;//低分类型

    //存储登录用户账户
    const string ACCOUNT_NUM_KEY = "UID_NUM";
    /// <summary>
    /// Past logins are stored as "UID_0", "SEX_0", "UID_1", "SEX_1" and so on, and the count is
    /// kept under ACCOUNT_NUM_KEY.
    /// </summary>
    const string ACCOUNT_PREFIX_KEY = "UID_";
    const string ACCOUNT_SEX_PREFIX_KEY = "SEX_";

    const string CURR_ACCOUNT_KEY = "UID";
    const string CURR_ACCOUNT_SEX_KEY = "SEX";
    const string CURR_ACCOUNT_TOKEN_KEY = "TOKEN";

    /// <summary>
    /// 获取已登录账号个数
    /// </summary>
    public static int GetAccountNum()
    {
        // The default of 1 makes a fresh install check slot 0. That slot is empty, so the method
        // returns 0.
        int num = PlayerPrefs.GetInt(ACCOUNT_NUM_KEY, 1);
        bool isError = false;
        for (int i = 0; i < num; i++)
        {
            string userid = PlayerPrefs.GetString(ACCOUNT_PREFIX_KEY + i, string.Empty);
            // A valid user id must contain '-', the same rule SetCurrAccount and SaveCurrAccount
            // enforce. One bad slot makes the whole list report 0 entries.
            if (string.IsNullOrEmpty(userid) || userid.IndexOf("-") == -1)
            {
                isError = true;
                break;
            }
        }
        if (isError)
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// 获取当前用户账户
    /// </summary>
    public static string[] GetCurrAccount()
    {
        // Returns [userid, sex, token]. When nothing is stored, it returns empty strings and "0".
        string[] accountInfo = new string[] {string.Empty, string.Empty, string.Empty};
        accountInfo[0] = PlayerPrefs.GetString(CURR_ACCOUNT_KEY, string.Empty);
        accountInfo[1] = PlayerPrefs.GetInt(CURR_ACCOUNT_SEX_KEY, 0).ToString();
        accountInfo[2] = PlayerPrefs.GetString(CURR_ACCOUNT_TOKEN_KEY, string.Empty);
        return accountInfo;
    }

    /// <summary>
    /// 根据序号获取已登录账户信息
    /// </summary>
    public static string[] GetAccountInfoByIndex(int index)
    {
        string[] accountInfo = new string[] { string.Empty, string.Empty};
        int num = GetAccountNum();
        // An index at or above the count returns two empty strings. A negative index passes this
        // check and reads absent keys, giving ["", "0"].
        if (index < num)
        {
            accountInfo[0] = PlayerPrefs.GetString(ACCOUNT_PREFIX_KEY + index, string.Empty);
            accountInfo[1] = PlayerPrefs.GetInt(ACCOUNT_SEX_PREFIX_KEY + index, 0).ToString();
        }
        return accountInfo;
    }

    /// <summary>
    /// 设置当前用户账户
    /// </summary>
    public static void SetCurrAccount(string userid, int sex, string token = "")
    {
        if (string.IsNullOrEmpty(userid) || userid.IndexOf("-") == -1)
        {
            return;
        }
        PlayerPrefs.SetString(CURR_ACCOUNT_KEY, userid);
        PlayerPrefs.SetInt(CURR_ACCOUNT_SEX_KEY, sex);
        // An empty token leaves any previously stored token in place. Nothing here calls
        // PlayerPrefs.Save.
        if (token != string.Empty)
        {
            PlayerPrefs.SetString(CURR_ACCOUNT_TOKEN_KEY, token);
        }  
    }

    /// <summary>
    /// 保存账户信息
    /// </summary>
    public static void SaveCurrAccount(string userid, int sex)
    {
        if (string.IsNullOrEmpty(userid) || userid.IndexOf("-") == -1)
        {
            return;
        }
        PlayerPrefs.SetString(CURR_ACCOUNT_KEY, userid);
        PlayerPrefs.SetInt(CURR_ACCOUNT_SEX_KEY, sex);
        PlayerPrefs.Save();
        SaveUserAccount(userid, sex);
    }

    /// <summary>
    /// 保存用户（登录过的用户列表）
    /// </summary>
    static void SaveUserAccount(string userid, int sex)
    {
        // An id that is already listed only has its sex refreshed, so an id is never listed twice.
        if (UpdateAccountInfo(userid, sex)) { return; }
        // If GetAccountNum reported a corrupt list as 0, the new id overwrites slot 0 and the
        // count is reset to 1.
        int num = GetAccountNum();
        PlayerPrefs.SetString(ACCOUNT_PREFIX_KEY + num, userid);
        PlayerPrefs.SetInt(ACCOUNT_SEX_PREFIX_KEY + num, sex);
        num++;
        PlayerPrefs.SetInt(ACCOUNT_NUM_KEY, num);
        PlayerPrefs.Save();
    }

    static bool UpdateAccountInfo(string userid, int sex)
    {
        bool isUpdate = false;
        int index = GetAccountIndex(userid);
        if (index != -1)
        {
            isUpdate = true;
            int cursex = PlayerPrefs.GetInt(ACCOUNT_SEX_PREFIX_KEY + index, 0);
            if (cursex != sex)
            {
                PlayerPrefs.SetInt(ACCOUNT_SEX_PREFIX_KEY + index, sex);
                PlayerPrefs.Save();
            }
        }
        Debug.Log("UpdateAccountInfo:userid=" + userid + ",isUpdate=" + isUpdate);
        return isUpdate;
    }

    public static int GetAccountIndex(string userid)
    {
        int index = -1;
        int num = GetAccountNum();
        for (int i = 0; i < num; i++)
        {
            // Trailing NUL characters are stripped from the argument only, not from stored values.
            // So "12-34\0\0" matches a stored "12-34".
            if (PlayerPrefs.GetString(ACCOUNT_PREFIX_KEY + i) == userid.TrimEnd(new char[] { (char)0 }))
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public static void ExitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// 获取存储金额的键值
    /// </summary>
    public static string GetInputMoneyKey(string str)
    {
        string code = string.Empty;
        return GameMath.getMd5Hash(str + code);
    }

    /// <summary>
    /// 打开新网站地址
    /// </summary>
    public static void OpenNewURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// 获取支持的最大分辨率
    /// </summary>
    public static Resolution GetMaxResolution(float WAndHRate)
    {
        Resolution[] resolutions = Screen.resolutions;
        Resolution res = new Resolution();
        res.width = resolutions[resolutions.Length - 1].width;
        res.height = resolutions[resolutions.Length - 1].height;
        // Example: with a last resolution of 1920x1080 and a rate of 1.5, WAndH is about 1.78,
        // which is larger than 1.5, so the width becomes (int)(1080*1.5) = 1620. An empty
        // Screen.resolutions array throws here.
        float WAndH = (float)res.width / res.height;
        if (WAndH != WAndHRate)
        {
            if (WAndH < WAndHRate)
            {
                res.height = (int)(res.width / WAndHRate);
            }
            else
            {
                res.width = (int)(res.height * WAndHRate);
            }
        }
        return res;
    }

    #region 访客账户
    public static void SetVisitorAccount(string uid, string pwd)
    {
        string key = "niuniu_" + GameConfig.GameId + "_VISITORUID";
        string cacheValue = PlayerPrefs.GetString(key);
        // The password is written only when the uid is non-empty and differs from the cached uid,
        // so calling again with the same uid never updates the password.
        if (!uid.Equals(cacheValue) && !string.Empty.Equals(uid))
        {
            PlayerPrefs.SetString(key, uid);
            key = "niuniu_" + GameConfig.GameId + "_VISITORPWD";
            PlayerPrefs.SetString(key, pwd);
            PlayerPrefs.Save();
        }
    }

    public static string[] GetVisitorAccount()
    {
        // A slot whose key is absent stays null rather than empty.
        string[] acinfo = new string[2];
        string key = "niuniu_" + GameConfig.GameId + "_VISITORUID";
        if (PlayerPrefs.HasKey(key))
        {
            acinfo[0] = PlayerPrefs.GetString(key);
        }
        key = "niuniu_" + GameConfig.GameId + "_VISITORPWD";
        if (PlayerPrefs.HasKey(key))
        {
            acinfo[1] = PlayerPrefs.GetString(key);
        }
        return acinfo;
    }

    public static void ClearVisitorAccount()
    {
        string key = "niuniu_" + GameConfig.GameId + "_VISITORUID";
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
        key = "niuniu_" + GameConfig.GameId + "_VISITORPWD";
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
    #endregion

    #region 登录自动填充

    public static void SavePlayerInfo(int Gameid, string userid, string pwd, int sp)
    {
        PlayerPrefs.SetString("QUNL_UID_" + Gameid, userid);
        // The password and sp keys have no underscore after the prefix, unlike the uid key.
        // Readers must use exactly these strings.
        PlayerPrefs.SetString("QUNL_PWD" + Gameid, pwd);
        PlayerPrefs.SetInt("QUNL_SP" + Gameid, sp);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A key that is missing leaves the caller's ref value unchanged. The method returns true only
    /// when both userid and pwd end up different from string.Empty.
    /// </summary>
    public static bool GetPlayerInfo(int Gameid, ref string userid, ref string pwd, ref int sp)
    {
        if (PlayerPrefs.HasKey("QUNL_UID_" + Gameid))
        {
            userid = PlayerPrefs.GetString("QUNL_UID_" + Gameid);
        }
        if (PlayerPrefs.HasKey("QUNL_PWD" + Gameid))
        {
            pwd = PlayerPrefs.GetString("QUNL_PWD" + Gameid);
        }
        if (PlayerPrefs.HasKey("QUNL_SP" + Gameid))
        {
            sp = PlayerPrefs.GetInt("QUNL_SP" + Gameid);
        }
        if ((userid != string.Empty) && (pwd != string.Empty))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 加密 * 只用于WCF前密码  
    /// </summary>
    public static string EncodePwd(string realPwd)
    {
        // The plain text is 4 random characters, then the password, then 6 random characters.
        // Whoever decodes it must drop those 4 leading and 6 trailing characters.
        string prefix = GetRandom(4);
        string suffix = GetRandom(6);
        return DESEncrypt.encrypt(prefix + realPwd + suffix);
    }

    public static string CombinationPwd(string realPwd)
    {
        string prefix = GetRandom(4);
        string suffix = GetRandom(6);
        return prefix + realPwd + suffix;
    }

    #endregion

    public static string GetUid(string userid)
    {
        string uid = string.Empty;
        if (userid.Contains("-"))
        {
            // Example: "12-345" gives pid "12" from GetPid and uid "345" here. For "a-b-c" only
            // the first two parts are used.
            string[] userInfo = userid.Split(new char[] { '-' });
            uid = userInfo[1];
            return uid;
        }
        else
        {
            return string.Empty;
        }
    }

    public static string GetPid(string userid)
    {
        string pid = string.Empty;
        if (userid.Contains("-"))
        {
            string[] userInfo = userid.Split(new char[] { '-' });
            pid = userInfo[0];
            return pid;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 判断是整数
    /// </summary>
    public static bool CheckInteger(string num)
    {
        string trimmed;
        // The pattern needs at least one non-zero digit, so "007" and "10" pass but "0", "" and
        // "-5" fail. Leading and trailing spaces are trimmed first.
        string Expression = "^[0-9]*[1-9][0-9]*$";       //判断正整数 
        trimmed = num.Trim();
        Match match = Regex.Match(trimmed, Expression);
        return match.Success;
    }

    public static bool CheckUserid(string userid)
    {
        string trimmed;
        string Expression = @"^[_a-zA-Z0-9@.]{3,32}$";
        trimmed = userid.Trim();
        // This length check has the same 3–32 bounds as the regex. Allowed characters are letters,
        // digits, '_', '@' and '.'.
        if (trimmed.Length < 3 || trimmed.Length > 32)
            return false;
        Match match = Regex.Match(trimmed, Expression);
        return match.Success;
    }

    public static bool CheckPwd(string pwd)
    {
        // The length limits are inclusive, so 6 to 30 characters pass. Passing null throws.
        if (pwd.Length < 6 || pwd.Length > 30)
            return false;
        return true;
    }

    public static DateTime GetNoralTime(string now)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone
                .ToLocalTime(new DateTime(1970, 1, 1));
        // Appending seven zeros turns seconds into ticks (10,000,000 per second), so "1" becomes
        // one second after the epoch. A string that is not numeric throws FormatException.
        long lTime = long.Parse(now + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }



    public static bool txtCheckQQ(string str)
    {
        // The string must be 5 to 14 digits and cannot start with 0.
        string reg = "^[1-9]\\d{4,13}$";
        Regex re = new Regex(reg);
        if (re.IsMatch(str))
        {
            return true;
        }
        else
        {
            return false;

        }

    }

    public static bool txtCheckBian(string str)
    {
        // The string must be exactly 6 digits and cannot start with 0.
        string reg = @"^[1-9]\d{5}$";
        Regex re = new Regex(reg);

        if (re.IsMatch(str))
        {
            return true;
        }
        else
        {
            return false;

        }
    }

    public static bool txtCheckTel(string str)
    {
        // The string must be 11 digits whose first two are 13, 15 or 18.
        string reg = @"^(13([0-9])|15([0-9])|18([0-9]))\d{8}$";
        Regex re = new Regex(reg);

        if (re.IsMatch(str))
        {
            return true;
        }
        else
        {
            return false;

        }
    }

    public static bool Has(this LitJson.JsonData data, string key)
    {
        // Looks up the key through JsonData's IDictionary implementation.
        System.Collections.IDictionary dict = data;
        return dict.Contains(key);
    }
    public static string GetShortNick(string nick, int len)
    {
        string userNick = nick;
        // Truncation happens only when the nickname is more than len+2 characters long. With len
        // 4, "abcdef" is kept and "abcdefg" becomes "abcd..", so the result never grows.
        if (nick.Length > len + 2)
        {
            userNick = nick.Substring(0, len) + "..";
        }
        return userNick;

    }

    /// <summary>
    /// 获取唯一号 
    /// </summary>
   public static  string GetRandom(int length)
    {
        string result = string.Empty;
        string seed = "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        for (int i = 0; i < length; i++)
            result += seed[UnityEngine.Random.Range(0, seed.Length)];
        return result;
    }

   //MD5加密
   public static string Md5(string strToEncrypt)
   {
       System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
       byte[] bytes = ue.GetBytes(strToEncrypt);

       // hash bytes 
       MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
       byte[] hashBytes = md5.ComputeHash(bytes);

       // Convert the hashed bytes back to a string (base 16) 
       string hashString = "";

       for (int i = 0; i < hashBytes.Length; i++)
       {
           // Each byte becomes two lowercase hex digits, with padding so 0x0A gives "0a". The 16
           // MD5 bytes therefore already give 32 characters.
           hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
       }

       return hashString.PadLeft(32, '0');
   }

    public static string ToStringWithSign(this int i)
    {
        // Only positive values get a '+', so 5 gives "+5", while 0 and -3 print as "0" and "-3".
        return i > 0 ? "+" + i : i.ToString();
    }

    public static string ToStringWithSign(this double d)
    {
        return d > 0 ? "+" + d : d.ToString();
    }

    static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long GetCurrentUnixTimestampMillis()
    {
        // The cast truncates any fraction toward zero.
        return (long)(System.DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }
    public static DateTime DateTimeFromUnixTimestampMillis(long millis)
    {
        return UnixEpoch.AddMilliseconds(millis);
    }
    public static long GetCurrentUnixTimestampSeconds()
    {
        return (long)(System.DateTime.UtcNow - UnixEpoch).TotalSeconds;
    }

    public static DateTime DateTimeFromUnixTimestampSeconds(long seconds)
    {
        return UnixEpoch.AddSeconds(seconds);
    }

    /// <summary>
    /// 时间转换为K线时间
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static DateTime GeteDateTimeByTimestamp(long time)
    {
        // Converts to UTC, then moves the time four hours earlier. The DateTimeKind stays Utc.
        return DateTimeFromUnixTimestampSeconds(time).AddHours(-4);
    }

    /// <summary>
    ///格式化时间 从1970/01/01年到现在的秒数
    /// </summary>
    public static string FormatDateByTimeStamp(string timestampString, string format = "yyyy/MM/dd")
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Uses the same seconds-to-ticks trick as GetNoralTime, with the same local epoch base.
        long lTime = long.Parse(timestampString + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);

        return dtStart.Add(toNow).ToString(format);
    }
    //时间转化到js需要的Data();
    public static long GetTimeByDateTime(DateTime datetime)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // This is the inverse of FormatDateByTimeStamp: the tick difference divided by 10,000,000
        // gives whole seconds, and integer division truncates the fraction.
        long lTime = (datetime.Ticks - dtStart.Ticks) / 10000000;
        return lTime;
    }


    /// <summary>
    /// 时间戳转成时间
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static DateTime ConvertIntDateTime(double d)
    {
        DateTime time = DateTime.MinValue;
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Unlike the string-based converters, a double keeps fractional seconds.
        time = startTime.AddSeconds(d);
        return time;
    }
    

}
