/*
 * Fills the top bar with table facts (desk id, round, play and banker type, base money, banker
 * start score) and device status (clock, battery, signal). OnEnable schedules repeating updates of
 * the time every 60 seconds and the signal every 10. GetSignal asks GameBridge for Wi-Fi or mobile
 * strength; SetWiFiSignal and SetGprsSignal parse a string result into one of four icon levels.
 * Clear empties the table labels and cancels the time and battery updates.
 */
using UnityEngine;


/// <summary>
/// 控制游戏中顶部显示的信息
/// </summary>
public class UITopInfo : MonoBehaviour
{
    public static UITopInfo Self;
    UILabel lbDeskId;
    UILabel lbTurnId;
    UILabel lbBrankerType;
    UILabel lbPlayType;
    UILabel lbDijin;
    UILabel lbTime;
    UILabel lbJuhao;
    UILabel lbBankerBaseScore;//下坐起点分数
    GameObject objBatteryBg;
    UISprite spBatteryFg;
    UISprite spWifiSignal;
    UISprite spGprsSignal;
    UILabel lbWifiSignal;
    UILabel lbGprsSignal;
    UITopInfo()
    {
        Self = this;
    }
    /// <summary>
    /// Self is set again here besides the constructor. All label paths must exist in the hierarchy,
    /// or GetComponent on null throws.
    /// </summary>
    void Start()
    {
        Self = this;
        lbDeskId = transform.Find("Left/DeskIdLabel/Label").GetComponent<UILabel>();
        lbTurnId = transform.Find("Left/TurnIdLabel/Label").GetComponent<UILabel>();
        lbBrankerType = transform.Find("Left/BrankerTypeLabel/Label").GetComponent<UILabel>();
        lbPlayType = transform.Find("Left/PlayTypeLabel/Label").GetComponent<UILabel>();
        lbDijin = transform.Find("Left/DijinLabel/Label").GetComponent<UILabel>();
        lbTime = transform.Find("Right/Time").GetComponent<UILabel>();
        lbJuhao = transform.Find("Right/Juhao").GetComponent<UILabel>();
        lbBankerBaseScore = transform.Find("Left/BankerBaseScoreLabel/Label").GetComponent<UILabel>();
        spWifiSignal = transform.Find("Right/WifiSignal").GetComponent<UISprite>();
        spGprsSignal = transform.Find("Right/GprsSignal").GetComponent<UISprite>();
        // Both signal icons start hidden until the first reading arrives.
        spWifiSignal.gameObject.SetActive(false);
        spGprsSignal.gameObject.SetActive(false);
        objBatteryBg = transform.Find("Right/BatteryBg").gameObject;
        spBatteryFg = transform.Find("Right/BatteryBg/BatteryFg").GetComponent<UISprite>();
    }

    void OnEnable()
    {
        // A first call runs at once (delay 0), so the time and signal show on enable.
        InvokeRepeating("SetTime", 0f, 60f);
        InvokeRepeating("GetSignal", 0f, 10f);
    }

    /// <summary>
    /// 设置桌号
    /// </summary>
    /// <param name="deskId"></param>
    public void SetDeskId(string deskId)
    {
        Debug.Log("SetDeskId:" + deskId);
        lbDeskId.text = deskId;
    }

    /// <summary>
    /// 设置当前是第几局
    /// </summary>
    /// <param name="turn"></param>
    public void SetTurn(byte turn)
    {
        Debug.Log("curturn:" + turn + " totalTurn:" + GameRun.Self.totalJushu);
        // Also stores the round in GameRun.curJushu. The label looks like "3/10", with the current
        // round coloured.
        GameRun.Self.curJushu = turn;
        lbTurnId.text = "[FFD200]" + turn + "[-]/" + GameRun.Self.totalJushu + "";
    }

    /// <summary>
    /// 玩法类型
    /// </summary>
    /// <param name="type"></param>
    public void SetPlayType(PlayType type)
    {
        lbPlayType.text = PlayTypeName.GetPlayTypeName(type);
    }

    /// <summary>
    /// 类型
    /// </summary>
    /// <param name="brankerType"></param>
    public void SetBrankerType(BrankerType brankerType)
    {
        lbBrankerType.text = BrankerTypeName.GetTypeName(brankerType);
    }

    /// <summary>
    /// 设置底金
    /// </summary>
    /// <param name="dijin"></param>
    public void SetDijin(string dijin)
    {
        Debug.Log("dijin:" + dijin);
        // A value of "0" shows an empty label instead of a zero.
        if (dijin.Equals("0"))
        {
            lbDijin.text = string.Empty;
        }
        else
        {
            lbDijin.text = dijin;
        }
    }

    public void SetJuhao(string juhao)
    {
        lbJuhao.text = juhao;
    }

    /// <summary>
    /// 设置庄的起点分数
    /// </summary>
    /// <param name="baseScore"></param>
    public void SetBankerBaseScore(int baseScore)
    {
        lbBankerBaseScore.text = baseScore + "分";
        // A nonzero score shows its row and pushes the round row to y -177 and the base row to y
        // -145. Zero hides the row and puts them at -145 and -114.
        lbBankerBaseScore.transform.parent.gameObject.SetActive(baseScore!=0);
        lbTurnId.transform.parent.localPosition = baseScore != 0 ? new Vector3(10, -177) : new Vector3(10, -145f);
        lbDijin.transform.parent.localPosition = baseScore != 0 ? new Vector3(10, -145f) : new Vector3(10, -114f);
    }

    /// <summary>
    /// 设置回放信息
    /// </summary>
    /// <param name="deskId"></param>
    /// <param name="juhao"></param>
    /// <param name="brankerType"></param>
    /// <param name="dijin"></param>
    /// <param name="coinType"></param>
    public void PlaybackSetInfo(int deskId, string juhao, BrankerType brankerType, long dijin,CoinType coinType)
    {
        lbDeskId.text = deskId.ToString();
        lbJuhao.text = juhao;
        lbBrankerType.text = UIGlobal.GetWordByBrankerType(brankerType);
        lbDijin.text = Utility.ToDecimal(dijin);
    }

    /// <summary>
    /// 全部清空
    /// </summary>
    public void Clear()
    {
        lbDeskId.text = string.Empty;
        lbTurnId.text = string.Empty;
        lbDijin.text = string.Empty;
        lbBrankerType.text = string.Empty;
        lbJuhao.text = string.Empty;
        lbBankerBaseScore.text = string.Empty;
        lbBankerBaseScore.transform.parent.gameObject.SetActive(false);
        // Resets the shared round counter too, so the next round display starts from 0.
        GameRun.Self.curJushu = 0;
        CancelInvoke("SetTime");
        CancelInvoke("SetBattery");
    }

    /// <summary>
    /// 设置电量显示
    /// </summary>
    public void SetBattery(int b)
    {
        Debug.Log("电量:" + b);
        // Any value outside 0 to 100, such as the -1 failure code, hides the battery icon and
        // cancels a repeating SetBattery.
        if (b <= -1 || b > 100)
        {
            objBatteryBg.SetActive(false);
            CancelInvoke("SetBattery");
            return;
        }
        objBatteryBg.SetActive(true);
        float battery = b / 100f;
        spBatteryFg.fillAmount = battery;
        // Colour shifts linearly with charge. At 50 the channels are 145, 150 and 46.5, cast to
        // byte as 145, 150 and 46.
        float r = NGUIMath.Lerp(255f, 35f, battery);
        float g = NGUIMath.Lerp(70, 230, battery);
        float bl = NGUIMath.Lerp(33, 60, battery);
        spBatteryFg.color = new Color32((byte)r, (byte)g, (byte)bl, 255);
        if (!objBatteryBg.activeSelf)
        {
            objBatteryBg.SetActive(true);
        }
      
    }

    public void SetBattery()
    {
        // Same as the overload above, but the level comes from GetBatteryLevel.
        int b = GetBatteryLevel();
        Debug.Log("电量:" + b);
        if (b <= -1 || b > 100)
        {
            objBatteryBg.SetActive(false);
            CancelInvoke("SetBattery");
            return;
        }
        objBatteryBg.SetActive(true);
        float battery = b / 100f;
        spBatteryFg.fillAmount = battery;
        float r =NGUIMath.Lerp(255f, 35f, battery);
        float g = NGUIMath.Lerp(70, 230, battery);
        float bl = NGUIMath.Lerp(33, 60, battery);
        spBatteryFg.color = new Color32((byte)r, (byte)g, (byte)bl, 255);
        if(!objBatteryBg.activeSelf)
        {
            objBatteryBg.SetActive(true);
        }
    }

    /// <summary>
    /// 设置当前时间
    /// </summary>
    void SetTime()
    {
        // Uses the device's local time in the current culture's short format.
        lbTime.text = System.DateTime.Now.ToShortTimeString();
    }

    /// <summary>
    /// 电量
    /// </summary>
    /// <returns></returns>
    private int GetBatteryLevel()
    {
        try
        {
            // Reads the level from a system file as text; any read or parse failure is caught and
            // yields -1.
            string currBatteryValueString = System.IO.File.ReadAllText("/sys/class/power_supply/battery/capacity");
            return int.Parse(currBatteryValueString);
        }
        catch (System.Exception exc)
        {
            Debug.Log("Failed to read battery power; " + exc.Message);
        }
        return -1 ;
    }

    /// <summary>
    /// 获取信号强度
    /// </summary>
    private void GetSignal()
    {
        // Only LAN reachability counts as Wi-Fi; every other state, including no connection, asks
        // for the mobile signal.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            GetWiFiSignal();
        }
        else
        {
           GetGprsSignal();
        }
    }

    private void GetWiFiSignal()
    {
        GameBridge.Instance.GetWiFiSignal();
    }

    private void GetGprsSignal()
    {
        GameBridge.Instance.GetGprsSignal();
    }

    public void SetWiFiSignal(string s)
    {
        // Only one signal icon is shown at a time.
        if (spGprsSignal.gameObject.activeSelf)
        {
            spGprsSignal.gameObject.SetActive(false);
        }
        // int.Parse throws on text that is not a number. Thresholds: above -50 gives 3, above -70
        // gives 2, above -85 gives 1, anything else 0, so -60 gives level 2.
        int signal = int.Parse(s);
        int level = 0;
        if (signal > -50)
        {
            level = 3;
        }
        else if (signal > -70)
        {
            level = 2;
        }
        else if (signal > -85)
        {
            level = 1;
        }
        else if (signal > -100)
        {
            level = 0;
        }
        else
        {
            level = 0;
        }
        spWifiSignal.spriteName = "signal_wifi" + level;
        spWifiSignal.gameObject.SetActive(true);
    }

    public void SetGprsSignal(string s)
    {
        if (spWifiSignal.gameObject.activeSelf)
        {
            spWifiSignal.gameObject.SetActive(false);
        }
        int signal = int.Parse(s);
        // The reading is shifted down by one, and a negative result becomes 3: "1" gives level 0,
        // while "0" gives -1 and then 3.
        int level = signal-1;
        if (level < 0)
        {
            level = 3;
        }
        spGprsSignal.spriteName = "signal_gprs" + level;
        spGprsSignal.gameObject.SetActive(true);
    }
}
