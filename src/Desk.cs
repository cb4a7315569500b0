/*
 * Holds the client's static state for one game desk: its settings, six player slots and the local
 * player Me. It keeps those slots in step with the server's seat data. Update_deskPlayer compares
 * a per-slot occupied array with Players, resets slots that empty and enables slots that fill. It
 * also refreshes the seat and start-button UI, raises event_DeskPlayerChangeInfo for each change
 * and raises event_Desk when the desk fills or someone leaves. The lookup helpers search the same
 * array and return null or 255 on a miss. InitDeskPlayer must run first, because the array starts
 * out holding null entries and most helpers dereference them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 桌子信息描述类
/// </summary>
public static class Desk
{
    public const int DeskPlayerNum = 6;
    public const int normalPlayerNum = 6;
    public const int playerNumber = DeskPlayerNum;

    public static int DeskType = 0;
    public static int Deskid = 0;
    public static int BaseRate = 0; //比如1,2,3,5等  为0表示单内，如3内
    public static byte CoinRate = 0; //0,1,2
    public static DeskState DeskState = DeskState.D_STATE_WAIT_START;
    public static int Owner = 0;

    public static BrankerType brankerType = BrankerType.GuDing;
    public static PlayType playType = PlayType.SanGong;

    public const int minStartPlayerNum = 2;
    public static string TableKey = null;
    public static byte PayType; // 0 -AA 1 - 群主支付 2 - 房主支付
    public const int Handpainum = 3; //玩家手牌数
    public const int Handpainum_First = 2; //玩家手牌数

    public static int DeskPwd = 0;

    public static UserDefDesk UserDesk = new UserDefDesk();


    public const byte maxval = 13;
    public static long InitialValue = 0;	//系统发牌时扣除的初始金额大小，上局剩余>=该值才可以开始下一局

    /// <summary>
    /// Slot k mirrors siteEnable[k] in Update_deskPlayer. Each entry's PlayerIndex is kept equal to
    /// its position by InitDeskPlayer, the leave branch and Clear.
    /// </summary>
    public static Player[] Players = new Player[DeskPlayerNum];
    public static Player Me = new Player();

    public static event Event_Player_Change event_DeskPlayerChangeInfo;

    /// <summary>
    /// Creates one Player per slot with PlayerIndex set to that slot. It then subscribes to the
    /// shared Player change event so that changes reach event_DeskPlayerChangeInfo.
    /// </summary>
    public static void InitDeskPlayer()
    {
        for (int i = 0; i < Players.Length; i++)
        {
            Players[i] = new Player();
            Players[i].PlayerIndex = (byte)i;
        }
        Player.event_PlayerChange += Player_event_PlayerChange;
    }

    /// <summary>
    /// Forwards only the player and the change type, dropping the old value, new value and nick.
    /// Nothing is raised outside the game scene, while looking on, during playback or when there
    /// are no subscribers.
    /// </summary>
    static void Player_event_PlayerChange(Player p, int type, long ovalue, long nvalue, string nick)
    {
        if (UIGlobal.IsGameScene() && GameRun.Self.isLook == false && GameRun.Self.isPlayback == false && event_DeskPlayerChangeInfo != null)
            event_DeskPlayerChangeInfo(p, type);
    }

    public static event Event_Desk event_Desk;
    /// <summary>
    /// siteEnable[k] tells whether slot k is occupied, and its length must not exceed
    /// Players.Length. The player count is read before any slot changes, so DeskFull fires only on
    /// the step up to six: 5 before and 6 after raises it, while 6 before and 6 after does not.
    /// </summary>
    public static void Update_deskPlayer(bool[] siteEnable)
    {
        int playerNumBefore = Desk.currDeskPlayerNum;
        bool IsPlayerLeft = false;
        for (byte k = 0; k < siteEnable.Length; k++)
        {
            Debug.Log("k:" + k + " siteEnable[k]:" + siteEnable[k] + " Players[k].Enable:" + Players[k].Enable);
            //有玩家进入
            if (siteEnable[k] == true && Players[k].Enable == false)
            {
                Debug.Log("有玩家进入");
                Players[k].Enable = true;
                byte sittedNum = 0;
                for (int i = 0; i < Desk.Players.Length; i++)
                {
                    if (Desk.Players[i].Enable)
                    {
                        sittedNum++;
                    }
                }
                Debug.Log("sittedNum:" + sittedNum + " k:" + k);
                // The seat choice is hidden once the local player has sat down or all six slots
                // are taken.
                if (Players[k] == Me || sittedNum >= normalPlayerNum)
                {
                    UIUserInfo.Self.HideSeat(100);
                }
                if (Players[k] == Me)
                {
                    GameRun.Self.isLook = false;
                    // SendMsg_4_1 goes out only when the local player's state is exactly
                    // U_STATE_IN_DESK.
                    if (Me.playState.playState == UserState.U_STATE_IN_DESK)
                    {
                        GameMsg.Self.SendMsg_4_1();
                    }
                }
                // With at least two seated and the local player as owner, the start button under
                // GuDing is clickable unless the owner's state is U_STATE_SIDE. Under any other
                // banker type it is always clickable. With fewer seated, or for a non-owner, it is
                // disabled.
                if (sittedNum >= minStartPlayerNum && Me.isOwner == true)
                {
                    if (DeskState == DeskState.D_STATE_WAIT_START)
                    {
                        UIGameTips.Self.HideCenterTip();
                    }
                    Debug.Log("minStartPlayerNum人以上坐下且自己是房主并且不能是旁观时,设置开始按钮可点");
                    if (Desk.brankerType == BrankerType.GuDing)
                    {
                        if (Me.playState.playState != UserState.U_STATE_SIDE)
                        {
                            UIStart.Self.SetBtnStartClickable(true);
                        }
                        else
                        {
                            UIStart.Self.SetBtnStartClickable(false);
                        }
                    }
                    else
                    {
                        UIStart.Self.SetBtnStartClickable(true);
                    }
                }
                else
                {
                    UIStart.Self.SetBtnStartClickable(false);
                }
                if (event_DeskPlayerChangeInfo != null)
                    event_DeskPlayerChangeInfo(Players[k], PlayerMsgType.JoinDesk);

            }
            //有玩家退出
            if (siteEnable[k] == false && Players[k].Enable == true)
            {
                Debug.Log("有玩家退出");
                Players[k] = new Player();
                Players[k].PlayerIndex = k;
                // The seat is offered again only while the local player's state is below
                // U_STATE_IN_DESK and curJushu is still 0.
                if (Me.playState.playState < UserState.U_STATE_IN_DESK && GameRun.Self.curJushu == 0)
                {
                    UIUserInfo.Self.ShowSeat(k);
                }
                IsPlayerLeft = true;
                if (event_DeskPlayerChangeInfo != null)
                    event_DeskPlayerChangeInfo(Players[k], PlayerMsgType.LeaveDesk);

                
                Players[k].Enable = false;
                byte sittedNum = 0;
                for (int i = 0; i < Desk.Players.Length; i++)
                {
                    if (Desk.Players[i].Enable)
                    {
                        sittedNum++;
                    }
                }
                if (sittedNum < minStartPlayerNum && Me.isOwner == true)
                {
                    UIStart.Self.SetBtnStartClickable(false);
                }
            }
        }
        // If any seated player is at U_STATE_PLAY_GAME or later, the owner's start button is
        // hidden after the loop, whatever clickability the loop set.
        if (Me.isOwner == true)
        {
            for (int i = 0; i < Desk.Players.Length; i++)
            {
                if (Desk.Players[i].Enable && Desk.Players[i].playState.playState >= UserState.U_STATE_PLAY_GAME)
                {
                    UIStart.Self.HideBtnStart();
                }
            }
        }

        if (Desk.currDeskPlayerNum == normalPlayerNum && playerNumBefore < normalPlayerNum)
        {
            if (event_Desk != null)
                event_Desk(Event_Desk_Type.DeskFull, string.Empty);
        }
        
        if (IsPlayerLeft)
        {
            if (event_Desk != null)
                event_Desk(Event_Desk_Type.PlayerLeft, string.Empty);
        }
    }
    /// <summary>
    /// Logs only enabled players, whereas DumpStr lists every slot, empty ones included.
    /// </summary>
    public static void Dump()
    {
        List<Player> lp = Desk.GetAllActivePlayer();
        foreach (Player p in lp)
        { 
            Debug.Log("<color=purple>Nick:" + p.Nick.TrimEnd('\0') + " Uid:" + p.Uid + " Siteid:" + p.Siteid + " PlayerIndex:" + p.PlayerIndex + " enable:" + p.Enable + "</color>");
        }
    }
    public static string DumpStr()
    {
        string str = string.Empty;
        foreach (Player p in Desk.Players)
        {
            str += "<color=purple>Nick:" + p.Nick.TrimEnd('\0') + " Uid:" + p.Uid + " Siteid:" + p.Siteid + " PlayerIndex:" + p.PlayerIndex + "</color>\n";
        }
        return str;
    }

    public static string DumpPlayer(Player p)
    {
        return "uid:" + p.Uid + " nick:" + p.Nick + " playerSiteId:" + p.Siteid + " playerIndex:" + p.PlayerIndex + " playState:" + p.playState.playState + " enable:" + p.Enable;
    }


    /// <summary>
    /// 当前桌子玩家人数
    /// </summary>
    public static byte currDeskPlayerNum
    {
        get
        {

            // Counts the non-null enabled slots. Returns 0 if the array itself is null.
            byte num = 0;
            if (Desk.Players != null)
            {
                for (int i = 0; i < Desk.Players.Length; i++)
                {
                    if (Desk.Players[i] != null && Desk.Players[i].Enable == true)
                    {
                        num++;
                    }
                }
            }
            return num;
        }
    }

    /// <summary>
    /// 通过本地位置找玩家
    /// </summary>
    /// <param name="siteid"></param>
    /// <returns></returns>
    public static Player GetPlayerBySiteId(byte siteid)
    {
        // Slot 0 is matched even when it is not enabled; the other slots match only when enabled.
        // The first match in slot order wins, and a miss logs an error and returns null.
        // GetPlayerByUid and GetPlayerByPlayerIndex apply the same rule.
        for (int i = 0; i < Desk.DeskPlayerNum; i++)
        {
            Debug.Log("<color=#FF6BFF>siteid:" + siteid + " k:" + i + " Players[k].Enable:" + Desk.Players[i].Enable + " Players[k].Siteid:" + Desk.Players[i].Siteid + "</color>");
            if (Desk.Players[i] != null)
            {
                if (Desk.Players[i].Enable == true || i == 0)
                {
                    if (Desk.Players[i].Siteid == siteid)
                    {
                        return Desk.Players[i];
                    }
                }
            }
        }
        Debug.LogError("GetPlayerBySiteId没有找到座位号为 " + siteid + "的玩家");
        return null;
    }

    /// <summary>
    /// 通过Uid找玩家
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static Player GetPlayerByUid(int uid)
    {
        for (int i = 0; i < Desk.DeskPlayerNum; i++)
        {
            Debug.Log("<color=#FF6BFF>uid:" + uid + " k:" + i + " Players[k].Enable:" + Desk.Players[i].Enable + " Players[k].Siteid:" + Desk.Players[i].Siteid + "</color>");
            if (Desk.Players[i] != null)
            {
                if (Desk.Players[i].Enable == true || i == 0)
                {
                    if (Desk.Players[i].Uid == uid)
                    {
                        return Desk.Players[i];
                    }
                }
            }
        }
        Debug.LogError("GetPlayerByUid没有找到Uid为 " + uid + "的玩家");
        return null;
    }

    public static Player GetPlayerByPlayerIndex(byte playerIndex)
    {
        for (int i = 0; i < Desk.DeskPlayerNum; i++)
        {
            Debug.Log("<color=#FF6BFF>playerIndex:" + playerIndex + " k:" + i + " Players[k].Enable:" + Desk.Players[i].Enable + " Players[k].playerIndex:" + Desk.Players[i].PlayerIndex + "</color>");
            if (Desk.Players[i] != null)
            {
                if (Desk.Players[i].Enable == true || i == 0)
                {
                    if (Desk.Players[i].PlayerIndex == playerIndex)
                    {
                        return Desk.Players[i];
                    }
                }
            }
        }
        Debug.LogError("GetPlayerByPlayerIndex没有找到索引号为 " + playerIndex + "的玩家");
        return null;
    }


    /// <summary>
    /// 取出所有坐下而且已经坐下的玩家，包括已经准备的玩家
    /// </summary>
    /// <returns></returns>
    public static List<Player> GetAllActivePlayer()
    {
        // The result is in slot order.
        List<Player> lp = new List<Player>();
        for (int i = 0; i < Desk.DeskPlayerNum; i++)
        {
            if (Desk.Players[i] != null && Desk.Players[i].Enable == true)
            {
                lp.Add(Desk.Players[i]);
            }
        }
        return lp;
    }

    /// <summary>
    /// 取出所有已经开始玩了的玩家
    /// </summary>
    /// <returns></returns>
    public static List<Player> GetAllInGamePlayer()
    {
        List<Player> lp = new List<Player>();
        for (int i = 0; i < Desk.DeskPlayerNum; i++)
        {
            if (Desk.Players[i] != null && Desk.Players[i].Enable == true && Desk.Players[i].playState.playState >= UserState.U_STATE_PLAY_GAME) //从开始进入游戏状态算玩家已经在玩了
            {
                Debug.Log("玩家参加了游戏:" + Desk.Players[i].Nick + "  state:" + Desk.Players[i].playState.playState);
                lp.Add(Desk.Players[i]);
            }
        }
        return lp;
    }

    /// <summary>
    /// Unlike GetPlayerBySiteId, there is no slot-0 exception here: only enabled slots match. A
    /// miss returns 255 and dumps the active players to the log.
    /// </summary>
    public static byte GetPlayerIndexBySiteId(byte siteid)
    {
        if (Desk.Players != null)
        {
            for (int i = 0; i < Desk.Players.Length; i++)
            {
                Debug.Log("<color=#FF6BFF>siteid:" + siteid + " k:" + i + " Players[k].Enable:" + Desk.Players[i].Enable + " Players[k].Siteid:" + Desk.Players[i].Siteid + "</color>");
                if (Desk.Players[i] != null && Desk.Players[i].Enable == true && Desk.Players[i].Siteid == siteid)
                {
                    return Desk.Players[i].PlayerIndex;
                }

            }
        } 
        Debug.Log("GetPlayerIndexBySiteId没有找到座位号为 " + siteid + "的玩家");
        Dump();
        return 255;
    }

    /// <summary>
    /// Does the reverse of GetPlayerIndexBySiteId over enabled slots and also returns 255 on a
    /// miss.
    /// </summary>
    public static byte GetSiteIdByPlayerIndex(byte PlayerIndex)
    {
        if (Desk.Players != null)
        {
            for (int i = 0; i < Desk.Players.Length; i++)
            {
                Debug.Log("<color=#FF6BFF>GetSiteIdByPlayerIndex PlayerIndex:" + PlayerIndex + " k:" + i + " Players[k].Enable:" + Desk.Players[i].Enable + " Players[k].PlayerIndex:" + Desk.Players[i].PlayerIndex + "</color>");
                if (Desk.Players[i] != null && Desk.Players[i].Enable == true && Desk.Players[i].PlayerIndex == PlayerIndex)
                {
                    return Desk.Players[i].Siteid;
                }

            }
        }
        Debug.LogError("没有找到下标号为 " + PlayerIndex + "的玩家");
        return 255;
    }


    /// <summary>
    /// Finds a free slot by Uid &lt;= 0 rather than by Enable, and never reads siteid. Slots 1 to 5
    /// are checked first. When i reaches 6 it is reset to 0, slot 0 is tested, and the loop ends
    /// either way. Example: slots 1 to 5 hold positive Uids and slot 0 has Uid 0, so 0 is returned;
    /// if slot 0 is also taken, the result is 255.
    /// </summary>
    public static byte GetSiteIndexBySiteId(byte siteid)
    {
        for (byte i = 1; i < DeskPlayerNum + 1; i++)
        {
            if (i == normalPlayerNum)
            {
                i = 0;
                if (Desk.Players[i].Uid <= 0)
                {
                    return i;
                }
                else
                    break;
            }
            if (Desk.Players[i].Uid <= 0)
            {
                return i;
            }
        }
        return 255;
    }




    /// <summary>
    /// Matches on Uid alone without checking Enable, and returns the PlayerIndex of the first
    /// match.
    /// </summary>
    public static byte IfPlayerSitted(int uid)
    {
        foreach (Player p in Players)
        {
            if (p.Uid == uid)
            {
                return p.PlayerIndex;
            }
        }
        return 255;// 表示该玩家当前不在桌子中
    }

    /// <summary>
    /// Checks every slot and returns true when any enabled player holds that PlayerIndex.
    /// </summary>
    public static bool IfPlayerIndexBeTaken(byte playerIndex)
    {
        bool bBeTaken = false;
        foreach (Player p in Players)
        {
            Debug.LogError("p.PlayerIndex:" + p.PlayerIndex + " playerIndex:" + playerIndex + " p.Enable:" + p.Enable);
            if (p.PlayerIndex == playerIndex && p.Enable)
            {
                bBeTaken = true;
            }
        }
        return bBeTaken;
    }

    //玩家代表换桌的时候 获取下个没有被占用的座位
    public static byte GetPlayerIndexOffset(byte playerIndex)
    {
        // Probes at most six slots, starting at playerIndex and stepping forward modulo six, and
        // returns the first disabled one. Example: starting at 4 with slots 4 and 5 enabled and
        // slot 0 free gives 0. The starting value must be below six to index Players.
        for (int i = 0; i < DeskPlayerNum; i++)
        {
            if (Players[playerIndex].Enable == false)
                return playerIndex;
            playerIndex = (byte)((playerIndex + 1) % DeskPlayerNum);
        }
        Debug.LogError("没有找到可用座位");
        return 255;
    }

    public static byte GetMySiteID()
    {
        return Desk.Me.Siteid;
    }

    public static byte GetMyIndex()
    {
        return Desk.Me.PlayerIndex;
    }


    /// <summary>
    /// A 255 from a miss passes straight through, because the conversion returns its input
    /// unchanged.
    /// </summary>
    public static byte GetPukeHelperIndexBySite(byte siteid)
    {
        byte playerIndex = GetPlayerIndexBySiteId(siteid);
        return DeskIndex2PukeHelperIndex(playerIndex);
    }

    /// <summary>
    /// 玩家是否在桌子中
    /// </summary>
    /// <returns></returns>
    public static bool IsInDesk()
    {
        // Requires both a nonzero desk id and a Siteid other than the 255 sentinel.
        if (Desk.Me.Deskid != 0 && Desk.Me.Siteid != 255)
        {
            return true;
        }
        else
            return false;
    }

    public static byte NextSite(byte site)
    {
        return (byte)((site + 1) % normalPlayerNum);

    }

    /// <summary>
    /// 座位转换 以桌子本地座位
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static byte DeskIndex2PukeHelperIndex(byte index)
    {
        return index;
    }

    /// <summary>
    /// Resets only Deskid, BaseRate, CoinRate and each player. DeskState, Owner, TableKey and the
    /// other settings keep their values. PlayerIndex is set again after each player's Clear so that
    /// it matches the slot position.
    /// </summary>
    public static void Clear()
    {
        Debug.Log("清除玩家和桌子信息");
        Desk.Deskid = 0;
        BaseRate = 0;
        CoinRate = 0;
        for (byte i = 0; i < Desk.Players.Length; i++)
        {
            Desk.Players[i].Clear();
            Players[i].PlayerIndex = i;
        }
    }
}
public class UserDefPlayer
{

    public UserDefPlayer()
    { }

    public void Clear()
    { }
}
public class UserDefDesk
{

    public UserDefDesk()
    { }

    public void Clear()
    { }
}
