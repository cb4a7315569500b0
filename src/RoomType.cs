/*
 * Keeps the client's room list and current room record. Checks whether a player meets a room's
 * level and coin limits, and finds rooms by server RoomIndex. RoomType, Limit_RoomCoin and
 * CurrRoomInfo carry the room data, and setting CurrRoomInfo.bankerType also updates
 * UIGlobal.openNumWhileSendPoker. ShowWindowTweenEffect adds alpha and scale tweens and replays
 * them each time its object is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Room
{
    public static List<RoomType> RoomList = new List<RoomType>();
    public static CurrRoomInfo currRoomInfo = new CurrRoomInfo();

    /// <summary>
    /// 小于返回false 大于返回 true
    /// </summary>
    /// <param name="p"></param>
    /// <param name="room"></param>
    /// <returns></returns>
    public static bool checkCanEnterRoom(Player p, RoomType room)
    {
        return checkCanEnterRoom(p, room, false);
    }

    public static bool checkCanEnterRoom(Player p, RoomType room, bool IsSafeBox)
    {
        // The level is checked first. A limit entry with both ends at 0 is skipped; otherwise a
        // positive limitMin fails a lower balance and a positive limitMax fails a higher one, so a
        // balance above the maximum also returns false. With IsSafeBox, coin type 0 also counts
        // GetCoin(2). Example: with min 1000, max 0 and a type-0 balance of 800, the check fails;
        // with 300 more in type 2 and IsSafeBox, the total of 1100 passes.
        if (p.chatLevel < room.Limit_Level)
        {
            return false;
        }

        for (int i = 0; i < room.LimitCoin.Count; i++)
        {
            if (room.LimitCoin[i].limitMin == 0 && room.LimitCoin[i].limitMax == 0) // 0 0 则忽略该条件
                continue;

            var type = room.LimitCoin[i].type;
            long coin = p.GetCoin(type);
            if (IsSafeBox && type == 0)
            {
                coin += p.GetCoin(2); //带入保险柜的钱
            }
            if ((room.LimitCoin[i].limitMin > 0 && coin < room.LimitCoin[i].limitMin)
                || (room.LimitCoin[i].limitMax > 0 && coin > room.LimitCoin[i].limitMax))
            {
                //max为0或min为0时 小于返回false 大于返回 true
                return false;
            }
        }
        return true;
    }

    // 用于判断房间准入金额是否足够
    public static bool checkCanPlayGame(Player p, RoomType room)
    {
        // Works like checkCanEnterRoom, but without the safe-box amount and without the limitMax
        // test, so a balance above the maximum still passes.
        if (p.chatLevel < room.Limit_Level)
        {
            return false;
        }

        //只判断最小 去掉最大的判断
        for (int i = 0; i < room.LimitCoin.Count; i++)
        {
            if (room.LimitCoin[i].limitMin == 0 && room.LimitCoin[i].limitMax == 0) // 0 0 则忽略该条件
                continue;

            var type = room.LimitCoin[i].type;
            long coin = p.GetCoin(type);
            if ((room.LimitCoin[i].limitMin > 0 && coin < room.LimitCoin[i].limitMin))
            {
                return false;
            }
        }
        return true;
    }

    public static string GetLimitDesc(RoomType room)
    {
        var result = string.Empty;
        

        return result;
    }

    // 用于换池开始游戏后得到底金文本
    public static string GetRoomDiJingDes(RoomType room)
    {
        var result = string.Empty;
        var msg = string.Empty;

        return result;


    }

    private static string GetCoinNumStr(long num)
    {
        var result = string.Empty;
        var dblwan = num;

        return result;
    }


    public static void Clear()
    {
        RoomList.Clear();
        // The fresh CurrRoomInfo has roomIndex -1, so GetCurrRoomType returns null until roomIndex
        // is set again, unless some room has RoomIndex -1. The bankerType setter is not run, so
        // openNumWhileSendPoker keeps its value.
        currRoomInfo = new CurrRoomInfo();
    }

    public static string GetRoomTip(Player p, RoomType room)
    {
        var tip = string.Empty;
        // Uses the two-argument check, so safe-box money never affects which description is shown.
        if (checkCanEnterRoom(p, room))
        {
            tip = room.roomDesc1;
        }
        else
        {
            tip = room.roomDesc2;
        }
        return tip;
    }

    public static RoomType GetCurrRoomType()
    {
        // Linear search by server RoomIndex. The first match wins and a miss returns null.
        int currRoomIndex = currRoomInfo.roomIndex;
        for (int j = 0; j < RoomList.Count; j++)
        {
            if (RoomList[j].RoomIndex == currRoomIndex)
            {
                return RoomList[j];
            }

        }
        return null;
    }

    public static RoomType GetRoomTypeByRoomIndex(int roomindex)
    {
        for (int j = 0; j < RoomList.Count; j++)
        {
            if (RoomList[j].RoomIndex == roomindex)
            {
                return RoomList[j];
            }

        }
        return null;

    }

    /// <summary>
    /// 本地获取RoomIndex下标
    /// </summary>
    /// <param name="roomindex"></param>
    /// <returns></returns>
    public static int GetIndesByRoomIndex(int roomindex)
    {
        // Returns the position in RoomList rather than the RoomIndex, or -1 when the room is
        // absent.
        for (int j = 0; j < RoomList.Count; j++)
        {
            if (RoomList[j].RoomIndex == roomindex)
            {
                return j;
            }

        }
        return -1;

    }







}



public class RoomType
{
    public int RoomIndex; //房间服务器下标 唯一的
    public int RoomId = 0; //房间Id 如果是（比赛场）就为0
    public byte roomtype = 0; //房间类型 0-金币场 1-比赛场 -1  意外情况
    public int CoinType; //底金类型 0-金币 3-奖金卡 5-钻石场 6-点券场 7-现金币场  11 - 5000金币场
    public int MjPlayType = 0; //1-广东麻将 2-江西麻将
    public string RoomName; //房间名称
    public long DiJin = 0; //底金
    public int CurrNum = 0; //当前人数
    public int RoomPower = 0;//服务器返回的进入房间条件
    public bool IsCreate = false; //是否是局域网房间
    public byte IsFengDing = 0; //是否有封顶  0-无封顶 1-有封顶
    public byte RoomState = 0;//是否维护中 ，1为维护中 0为开放中
    public int Limit_Level = 0; //进入房间限定的诈金花等级
    public int max_Dijing = 1;//翻页时显示的页数
    public string roomDesc1 = string.Empty;
    public string roomDesc2 = string.Empty;
    public string roomDesc3 = string.Empty;

    /// <summary>
    /// 最小的info,和鹌鹑场类似,如果为全0,则不检查上限(min=0,max=0).如果min>0 则检查下线 如果max>0则检查上限
    /// </summary>
    public List<Limit_RoomCoin> LimitCoin = new List<Limit_RoomCoin>();   //3-奖金卡,0-X万金币场,2-绿色奖金场   
}

public class Limit_RoomCoin
{
    /// <summary>
    /// Passed to Player.GetCoin. limitMin and limitMax are each ignored when 0, and when both are 0
    /// the whole entry is skipped.
    /// </summary>
    public byte type;
    public int limitMin;
    public int limitMax;
}

public class CurrRoomInfo
{
    public int roomIndex = -1; // 当前房间下标
    public byte matchType = 0; // 0 - 非比赛场 1 - 比赛场
    public int bsIndex;   //这是赛事index
    public int matchId; //比赛场配置表的Id
    
    public byte coinType = 0;  //不用
    private BrankerType _brankerType;// 定庄类型
    /// <summary>
    /// Setting this also sets UIGlobal.openNumWhileSendPoker: 2 for KanPai and 0 for any other
    /// type. Writing _brankerType directly skips that update.
    /// </summary>
    public BrankerType bankerType
    {
        get
        {
            return _brankerType;
        }
        set
        {
            _brankerType = value;
            if (value == BrankerType.KanPai)
            {
                UIGlobal.openNumWhileSendPoker = 2;
            }
            else
            {
                UIGlobal.openNumWhileSendPoker = 0;
            }
        }
    }

    public int diJin = 0;      //下局底金
    public byte IsInMatch = 0; //准入条件 (金币场 cm_isCanInjoin为0为中间值,<0时悬浮框为关闭按钮 >0时悬浮框为比赛配置)
    public byte gameType = 0; //游戏类型(麻将-1,扑克-0)
}


public class ShowWindowTweenEffect : MonoBehaviour
{

    private TweenAlpha ta;
    private TweenScale ts;
    public float startAlpha = 0.5f;
    public Vector3 startScale = new Vector3(0.88f, 0.88f, 0.88f);
    public float showTime = 0.3f;

    private void Start()
    {

    }

    void Awake()
    {
        // The tweens are created and configured once here from startAlpha, startScale and
        // showTime, so later changes to those fields do not reach them.
        ta = gameObject.AddComponent<TweenAlpha>();
        ts = gameObject.AddComponent<TweenScale>();

        ta.from = startAlpha;
        ta.to = 1;
        ta.duration = showTime;

        ts.from = startScale;
        ts.to = Vector3.one;
        ts.duration = showTime;
    }

    void Update()
    {

    }

    /// <summary>
    /// Awake runs before the first OnEnable, so the tweens exist here. Each enable rewinds them and
    /// plays from the start values to full alpha and unit scale over showTime.
    /// </summary>
    void OnEnable()
    {
        if (ta)
        {
            ta.enabled = true;
            ta.ResetToBeginning();
            ta.PlayForward();
        }

        if (ts)
        {
            ts.enabled = true;
            ts.ResetToBeginning();
            ts.PlayForward();
        }
    }

    void OnDisable()
    {
        // Stops the tweens when the object is disabled.
        if (ta)
        {
            ta.enabled = false;
        }

        if (ts)
        {
            ts.enabled = false;
        }


    }
}
