/*
 * Builds and sends this client's game-table requests under command 4, and turns the server's
 * command-4 messages into changes to Desk, GameModel.Self, GameRun.Self and the UI panels. Start
 * registers the static Self and subscribes DealGameMsg, which picks a DealMsg handler by
 * sub-command; each handler reads its fields strictly in wire order, updates shared desk and
 * player state, then hands off to a GameRun step. The room snapshot (4_2) rebuilds everything on
 * entry or reconnect, and the stage broadcasts (4_14 to 4_28) move the desk and its players
 * forward through the round. Show-card broadcasts (4_25) go through a queue drained by a
 * coroutine, each acknowledged after a 0.5 s delay, until 4_28 flushes the queue and starts the
 * round-end count; clear stops both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Must sit on an active GameObject, because Start does the registration and both the show-card
/// queue and the round-end count run as coroutines on this component.
/// </summary>
public class GameMsg : MonoBehaviour
{

	/// <summary>
	/// Pending show-card (4_25) broadcasts in arrival order; index 0 is the one currently shown and
	/// waiting out its delay, so a count of 1 right after an Add normally means no drain loop is
	/// running. Created on first use, so it can be null.
	/// </summary>
	private List<MessageDate> msgList_4_25;

	void Start ()
    {

        // Keeps the first instance as the static Self; a later GameMsg does not replace it, and
        // Self stays null until some instance's Start has run.
        if (self == null) {
            self = this;
        }

        // From here on every message raised by MessageLogic reaches DealGameMsg, so no handler
        // below runs before Start.
        MessageLogic.event_MessageArrivaled += DealGameMsg;
    }

    
    /// <summary>
    /// 重置msg
    /// </summary>
    public void clear()
    {
        // Stops every coroutine owned by this component, which covers the 4_25 drain loop and the
        // round-end count started in DealMsg_4_28.
        StopAllCoroutines();

        // Queued show-card messages are dropped without being shown or acknowledged with 4_25.
        if (msgList_4_25 != null && msgList_4_25.Count > 0)
        {
            msgList_4_25.Clear();
        }
    }

	#region Deal_Msg 处理消息
	private void DealGameMsg(MessageDate msg)
    {
        // Only command 4 is handled; any other command, and any sub-command without a case below,
        // is ignored.
        switch (msg.MessageCmd)
        {
            case 4: //牌面
                switch (msg.MessageSCmd)
                {
                    case 1: DealMsg_4_1(msg); break;
                    case 2: DealMsg_4_2(msg); break;
                    case 5: DealMsg_4_5(msg); break;
                    case 7: DealMsg_4_7(msg); break;
                    case 9: DealMsg_4_9(msg); break;
                    case 10: DealMsg_4_10(msg); break;
                    case 14: DealMsg_4_14(msg); break;
                    case 15: DealMsg_4_15(msg); break;
                    case 16: DealMsg_4_16(msg); break;
                    case 17: DealMsg_4_17(msg); break;
                    case 18: DealMsg_4_18(msg); break;
                    case 22: DealMsg_4_22(msg); break;
                    case 24: DealMsg_4_24(msg); break;
                    case 25: DealMsg_4_25(msg); break;
                    case 27: DealMsg_4_27(msg); break;
                    case 28: DealMsg_4_28(msg); break;
                    case 30: DealMsg_4_30(msg); break;
                    case 40: DealMsg_4_40(msg); break;
                    case 41: DealMsg_4_41(msg); break;
                    case 50: DealMsg_4_50(msg); break;
					default: break;
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region Send_Msg 发送消息
    /// <summary>
    /// 发送准备消息 4_1
    /// </summary>
    public void SendMsg_4_1()
    {
        // Every sender follows the same order: a new MessageDate, its head set to command 4 and
        // the sub-command, the body written field by field, then SendMessage.
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 1);

        string seed = GetSeed();

        // The cast picks the byte overload of WriteDate, so the body is a single byte.
        message.WriteDate((byte)20);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 请求重连消息 4_2
    /// </summary>
    public void SendMsg_4_2()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 2);
        // A constant byte 1 is the whole body here, as in 4_9, 4_10, 4_16, 4_22, 4_27, 4_28 and
        // 4_40; the sub-command in the head is what tells these requests apart.
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 房主请求开始游戏 4_9
    /// </summary>
    public void SendMsg_4_9()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 9);
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 房主结束庄家申请 4_10
    /// </summary>
    public void SendMsg_4_10()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 10);
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 庄家请求结束游戏 4_14
    /// </summary>
    public void SendMsg_4_14(byte isBank)
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 14);
        // Body is our own server seat id followed by the isBank byte, in that order.
        byte siteId = Desk.GetMySiteID();
        message.WriteDate(siteId);
        message.WriteDate(isBank);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 玩家请求开局游戏 4_16
    /// </summary>
    public void SendMsg_4_16()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 16);
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 玩家下注 4_17
    /// </summary>
    /// <param name="betChip">注</param>
    public void SendMsg_4_17(long betChip)
    {
        Debug.Log("SendMsg_4_17 betChip:" + betChip);
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 17);
        // Seat byte, then the bet; betChip is a long, so the long overload of WriteDate is chosen
        // and the field width follows that type.
        byte siteId = Desk.GetMySiteID();
        message.WriteDate(siteId);
        message.WriteDate(betChip);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 玩家请求亮牌 4_18
    /// </summary>
    /// <param name="siteId">服务器座位号</param>
    public void SendMsg_4_18(byte siteId)
    {
        Debug.Log("SendMsg_4_18:" + siteId);
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 18);
        message.WriteDate(siteId); //亮牌玩家siteId
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 玩家请求摇骰子 4_22
    /// </summary>
    public void SendMsg_4_22()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 22);
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 动画控制请求比牌 4_24
    /// </summary>
    public void SendMsg_4_24()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 24);
        // Unlike SendMsg_4_25, this always reports our own seat.
        byte siteId = Desk.GetMySiteID();
        message.WriteDate(siteId); //动画播放完成的玩家信息
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 亮牌动画完成 4_25
    /// </summary>
    /// <param name="siteId"></param>
    public void SendMsg_4_25(byte siteId)
    {
        Debug.Log("亮牌动画完成 SendMsg_4_25:" + siteId);
        // Called by DealMsg_4_25_Queue once per queued show-card broadcast, after its 0.5 s delay,
        // and it echoes that broadcast's seat rather than ours.
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 25);
        message.WriteDate(siteId); //动画播放完成的玩家信息
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 退出房间 4_27
    /// </summary>
    public void SendMsg_4_27()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 27);
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 玩家动画播放完成信息 4_28
    /// </summary>
    public void SendMsg_4_28()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 28);
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 座位排序 4_29
    /// </summary>
    public void SendMsg_4_29(List<int> value) 
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 29);
        // Writes one int per element in list order; an empty list sends only the head, and a null
        // list throws NullReferenceException in the foreach.
        foreach (int i in value)
        {
            message.WriteDate(i);
        }
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 申请解散游戏 4_40
    /// </summary>
    public void SendMsg_4_40()
    {
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 40);
        message.WriteDate((byte)1);
        MessageManage.SendMessage(message);
    }

    /// <summary>
    /// 响应解散 4_41
    /// </summary>
    /// <param name="opt">1同意  2不同意</param>
    public void SendMsg_4_41(byte opt)
    {
        Debug.Log("响应解散 SendMsg_4_41 opt:" + opt);
        MessageDate message = new MessageDate();
        MessageManage.InitMessageHead(message, 4, 41);
        // opt goes out as given; no range check is made here.
        message.WriteDate(opt);
        MessageManage.SendMessage(message);
    }
    #endregion

    #region Deal_Msg 处理消息
    private void DealMsg_4_1(MessageDate msg)
    {
        byte serverSiteId = msg.ReadByte();
        byte opt = msg.ReadByte();
        Debug.Log(string.Format("<color=#00FFFF>广播玩家准备信息 DealMsg_4_1 serverSiteId:{0} opt:{1}</color>", serverSiteId, opt));

        // The index is looked up first; the player is marked READY whatever opt holds, and opt is
        // passed on to G_Ready.
        byte playerIndex = Desk.GetPlayerIndexBySiteId(serverSiteId);
        Desk.GetPlayerBySiteId(serverSiteId).playState.playState = UserState.U_STATE_READY;

        GameRun.Self.G_Ready(playerIndex, opt);
    }

    /// <summary>
    /// Applies the full room snapshot sent on entering or reconnecting. Fields are read in wire
    /// order, desk and model state are overwritten, the view is rebuilt through G_Reset and then
    /// G_Reconnect or G_WaitStart, and buttons, chat and any open dismissal vote are restored.
    /// </summary>
    private void DealMsg_4_2(MessageDate msg)
    {

        GameModel.Self.isHadEndterRoom = true;

        // Show-card broadcasts left over from before the snapshot are discarded so they are not
        // replayed over the restored table.
        if (msgList_4_25 != null) {
            msgList_4_25.Clear();
        }

    
        // Every read below depends on the exact order and widths of the fields before it; adding
        // or moving one field shifts all later reads.
        byte deskState = msg.ReadByte(); //deskState
        PlayType playType = (PlayType)msg.ReadByte();
        BrankerType brankerType = (BrankerType)msg.ReadByte();
        byte coinType = msg.ReadByte(); //金币类型
        // The table key is a fixed 6-byte field; trailing NUL padding is trimmed.
        string tableKey = msg.ReadUTf8String (6).TrimEnd('\0'); //table Key 房间号
        byte curTurn = msg.ReadByte();
        byte totalTurn = msg.ReadByte();
        int rateType = msg.ReadInt32();  //底金
        byte rateRule = msg.ReadByte();  //倍率房规则
        byte countdown_second = msg.ReadByte();

        UIGameTips.Self.Clear();
        byte bankerServerSiteId = msg.ReadByte();
        // 255 is the "no banker" index: it is used while banker bidding is open, and for the
        // fixed-banker type once the desk has reached the show-card stage or later.
        GameRun.Self.bankerIndex = Desk.GetPlayerIndexBySiteId(bankerServerSiteId);
        if ((DeskState)deskState == DeskState.D_STATE_WAIT_QIANGZHUANG)
        {
            GameRun.Self.bankerIndex = 255;
        }
        // This comparison relies on the numeric order of DeskState values.
        if ((DeskState)deskState >= DeskState.D_STATE_WAIT_LIANGPAI && brankerType == BrankerType.GuDing)
        {
            GameRun.Self.bankerIndex = 255;
        }

        //抢庄倍数
        byte getBankerRateNum = msg.ReadByte();
        // One long per bid multiplier; a count of 0 gives an empty list.
        List<long> getBankerRates = new List<long>();
        for (int i = 0; i < getBankerRateNum; i++)
        {
            getBankerRates.Add(msg.ReadInt64());
        }

        //解散申请
        byte dismissSiteId = msg.ReadByte();
        byte betOpt = msg.ReadByte();  // 按位
        List<byte> openAbles = new List<byte>();
        // Each of the low six bits set in betOpt adds its bit position to openAbles; for example
        // betOpt 5 (bits 1 and 4) gives {0, 2}, and bits 6 and 7 are ignored. These values are
        // later treated as seat ids whose dismissal light is turned on.
        byte[] indexs = { 1, 2, 4, 8, 16, 32 };
        for (byte i = 0; i < indexs.Length; i++)
        {
            if ((byte)(indexs[i] & betOpt) > 0)
            {
                openAbles.Add(i);
            }
        }

        //房主信息
        int uid = msg.ReadInt32();
        // The owner nickname is a fixed 36-byte field and is stored as read.
        string nick = msg.ReadUTf8String(36);
        GameModel.Self.ownerUid = uid;
        GameModel.Self.ownerName = nick;

        // isOwner is recomputed on every snapshot, so ownership can be cleared as well as set.
        if (Desk.Me.Uid == uid)
        {
            Desk.Me.isOwner = true;
        }
        else
        {
            Desk.Me.isOwner = false;
        }

        //玩家信息

        byte playerNum = msg.ReadByte();
        List<ReconnectData> countDatas = new List<ReconnectData>();

        // Starts true and turns false only for a player who holds exactly three cards and has not
        // shown them; players with fewer cards never clear it.
        bool isAllShowPoker = true;

        // Rebuilt from the player records below.
        GameModel.Self.inGameIndexs.Clear();

        Debug.Log(string.Format("<color=#00FFFF>进入游戏 DealMsg_4_2 deskstate:{0} playType:{1} coinType:{2} tableKey:{3} turnNum:{4} rateType:{5} timeCount:{6} bankerSiteId:{7} bet0: playerNum:{8}</color>", (DeskState)deskState, playType, coinType, tableKey, curTurn, rateRule, countdown_second, bankerServerSiteId, playerNum));
        byte readyPalyerNum = 0;
        for (int i = 0; i < playerNum; i++)
        {
            ReconnectData data = new ReconnectData();
            byte serverSiteId = msg.ReadByte();
            // Per-player record, in order: seat, total score, two card-type bytes, a card count
            // followed by that many ints, state, bet, round result, bid byte, shown flag.
            long score = msg.ReadInt64();
            byte pokerType = msg.ReadByte();  
            byte pokerType_jinhua = msg.ReadByte();  //牌型金花
            byte showPokerNum = msg.ReadByte();
            List<int> pokersValues = new List<int>();
            string pokerStr = string.Empty;
            for (int j = 0; j < showPokerNum; j++)
            {
                int value = msg.ReadInt32();
                pokerStr += value.ToString() + ",";
                pokersValues.Add(value);
            }
            byte playerState = msg.ReadByte();
            long bet = msg.ReadInt64();
            long realWin = msg.ReadInt64();
            byte getBanker = msg.ReadByte(); //抢庄
            byte hadShowPoker = msg.ReadByte(); //是否已经亮牌

            data.siteId = serverSiteId;
            data.curScore = score;
            data.pokerType = pokerType;
            data.pokerType_jinHua = pokerType_jinhua;
            data.pokerValue = pokersValues;
            data.playState = (UserState)playerState;
            data.bet = bet;
            data.realWin = realWin;
            data.getBanker = getBanker;
            // Only the value 1 counts as shown.
            data.hadShowPoker = hadShowPoker == 1;
            
            // Counts READY players for the start-button check near the end of this method.
            if (data.playState == UserState.U_STATE_READY) {
                readyPalyerNum ++;
            }
            if (!data.hadShowPoker && showPokerNum == 3) {
                isAllShowPoker = false;
            }


            Debug.Log(string.Format("解析重连玩家数据：siteId= {0}玩家状态：{1}  有几张牌：{2}牌值：{3}本局输赢：{4}本局下注：{5}抢庄：{6}总输赢：{7}", serverSiteId, playerState, showPokerNum, pokerStr, realWin, bet, getBanker, score));

            //游戏进行中的玩家
            if (deskState > 10)
            {
                // The test compares the raw byte, not the enum; when it passes, the player's local
                // index is stored in the record and added to inGameIndexs.
                data.playerIndex = Desk.GetPlayerIndexBySiteId(data.siteId);
                GameModel.Self.inGameIndexs.Add(data.playerIndex);
            }

            countDatas.Add(data);
        }

        // Room-rule block after the player list: a 15-byte round id, then the option bytes, then a
        // 4-byte banker base score.
        string juhao = msg.ReadUTf8String(15);
        byte zhuangxianMod = msg.ReadByte();
        byte otherOptions = msg.ReadByte();
        byte specialPattern = msg.ReadByte();// 特殊牌型设置
        byte laizi = msg.ReadByte();
        byte rateLimit = msg.ReadByte();
        int bankerBaseScore = msg.ReadInt32();
        Debug.Log(string.Format("<color=#00FFFF>otherOptions:{0} specialPattern:{1} laizi:{2} rateLimit:{3} bankerBaseScore:{4}</color>",otherOptions,specialPattern,laizi,rateLimit,bankerBaseScore));
        // Desk and room settings are written before G_Reset and the later calls in this method.
        Desk.DeskState = (DeskState)deskState;
        Room.currRoomInfo.bankerType = brankerType; // 游戏类型
        Desk.brankerType = brankerType;
        Desk.playType = playType;
        Desk.CoinRate = rateRule;
        Room.currRoomInfo.coinType = coinType;
        Desk.BaseRate = rateType;
        Desk.TableKey = tableKey;

        // Records the banker index as finally chosen above, including the 255 cases.
        GameModel.Self.lastBankerIndex = GameRun.Self.bankerIndex;  //本场第一局庄家index
        // Show tracking starts fresh: hadShowPokerPlayerNum restarts at 0 even mid-round, so
        // RealDealMsg_4_25 counts only shows received after this snapshot.
        GameModel.Self.hadShowBankerPoker = false;
        GameModel.Self.isAllPlayerShowPoker = false;
        GameModel.Self.hadShowPokerPlayerNum = 0;
        GameModel.Self.playerNum = playerNum;

        //初始化游戏
        GameRun.Self.G_Reset();

        GameRun.Self.curJushu = curTurn;
        GameRun.Self.totalJushu = totalTurn;

        UITopInfo.Self.SetTurn(curTurn);
        UITopInfo.Self.SetBrankerType(brankerType);
        UITopInfo.Self.SetPlayType(playType);
        UITopInfo.Self.SetDeskId(tableKey);
        UITopInfo.Self.SetDijin(rateType.ToString());
        UITopInfo.Self.SetJuhao(juhao);
        UITopInfo.Self.SetBankerBaseScore (bankerBaseScore);

        UIPatternTip2.Self.SetBrankerType(brankerType);
        UIPatternTip2.Self.SetDifen(rateType, brankerType);
        UIPatternTip2.Self.SetOtherOption(zhuangxianMod, otherOptions);
        UIPatternTip2.Self.SetRateRule(rateRule);
        UIPatternTip2.Self.SetSpecial(specialPattern, laizi);

        UIStart.Self.HideBtnShare();

        UIRubPoker2.Self.Hide2();

        UIDismiss.Self.Hide();

        // Replaces the false written a few lines up with the value computed in the player loop.
        GameModel.Self.isAllPlayerShowPoker = isAllShowPoker;

        // Same raw threshold as in the player loop: above it the table is mid-round and is rebuilt
        // with G_Reconnect; otherwise the waiting-room view is shown.
        if (deskState > 10)
        {
            GameRun.Self.G_Reconnect(countdown_second, getBankerRates, countDatas, isAllShowPoker, rateLimit);
            // Leaving is enabled only for a local player whose state is below PLAY_GAME while the
            // desk is not at GAMEOVER, and that player also gets the not-in-game tip.
            if (Desk.Me.playState.playState < UserState.U_STATE_PLAY_GAME && Desk.DeskState != DeskState.D_STATE_GAMEOVER) {
                UIMenu.Self.SetLeaveClickable(true);
                UIGameTips.Self.ShowNotInGameTips();
            }
            else{
                UIMenu.Self.SetLeaveClickable(false);
            }

            // A spectator (isLook) can always leave but cannot start a dismissal, which overrides
            // the choice just made.
            if(GameRun.Self.isLook)
            {
                UIMenu.Self.SetDismissClickable(false);
                UIMenu.Self.SetLeaveClickable(true);
            }
        }
        else {
            GameRun.Self.G_WaitStart(countdown_second, countDatas);
        }

        // Applied after the branches above, so for the owner at a fixed-banker table it overrides
        // any earlier enabling of the leave button.
        if (Desk.Me.isOwner && Desk.brankerType == BrankerType.GuDing) {
            UIMenu.Self.SetLeaveClickable(false);
        }


        UIStart.Self.HideBtnStart();
        // Only at round 0 does the owner get the start and share buttons. Start is made clickable
        // only when at least two players were READY in the snapshot; for example 2 of 3 ready
        // enables it, while 1 leaves its clickable state unchanged here.
        if (Desk.Me.isOwner && GameRun.Self.curJushu == 0)
        {
            UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_PREPARE_C);
            UIStart.Self.ShowBtnStart();
            UIStart.Self.ShowBtnShare ();
            if (readyPalyerNum >= 2)
            {
                UIStart.Self.SetBtnStartClickable(true);
            }
        }
      
        // The chat button, and the voice channel keyed by the table key, are turned on when the
        // local player's raw state value is above 5.
        if ((int)Desk.Me.playState.playState > 5) {
            UIChat2.Self.ShowChatBtn (true);
            UIVoice.Instance.Enter (tableKey);
        }

        //解散房间发起提出
        if (dismissSiteId != 255)
        {
            // A dismissal vote is open unless the seat is 255. The panel opens only if that seat
            // maps to a known player, and it lights the applicant and each seat listed in
            // openAbles.
            Debug.Log("打开申请解散的界面:"+betOpt+"_"+openAbles.Count);
            Player player = Desk.GetPlayerBySiteId(dismissSiteId);
            if (player != null)
            {
                UIDismiss.Self.Show();
                UIDismiss.Self.InitLight(player.Nick, countdown_second);
                UIDismiss.Self.SetLight(player.PlayerIndex, true);
                openAbles.ForEach(site => {
                    UIDismiss.Self.SetLight(Desk.GetPlayerIndexBySiteId(site), true);
                });
            }
        }

    }

    private void DealMsg_4_5(MessageDate msg)
    {
        // Round-end countdown: the ready button is always shown, and the end-banker button also
        // appears when the server allows ending (1) and we are the current banker.
        byte timeCount = msg.ReadByte();
        byte isAbleToEnd = msg.ReadByte();
        Debug.Log(string.Format("<color=#00FFFF>倒计时 DealMsg_4_5 timeCount:{0} isAbleToEnd:{1} </color>", timeCount, isAbleToEnd));
        Debug.Log("开始准备下一局");
        UIStart.Self.ShowBtnReady();
        if (isAbleToEnd == 1 && Desk.Me.PlayerIndex == GameRun.Self.bankerIndex)
        {
            UIStart.Self.ShowBtnEndBanker();
        }
    }

    private void DealMsg_4_7(MessageDate msg)
    {
        byte serverSiteId = msg.ReadByte();
        byte state = msg.ReadByte();
        Debug.Log(string.Format("<color=#00FFFF>广播玩家状态更新 DealMsg_4_7 serverSiteId:{0} state:{1}</color>", serverSiteId, state));

        // Forwards the raw state byte with the player's local index; the desk state is not changed
        // here.
        byte playerIndex = Desk.GetPlayerIndexBySiteId(serverSiteId);
        GameRun.Self.G_Disconnect(playerIndex, state);
    }

    private void DealMsg_4_9(MessageDate msg)
    {
        byte opt = msg.ReadByte();
        if (opt == 0) {  //请求成功
            Debug.Log("游戏开始成功");
            UIStart.Self.StartGameAnimation(1);
        }
        else {
            Debug.LogError("游戏开始失败 ret:" + opt);
            // Any non-zero opt is a failure. Its text comes from ErrorCode, and the start button
            // comes back only when the box's callback runs.
            UIMsgBox.ShowMsgBox("[7e5023FF]" + ErrorCode.GetErrorCode(opt) + "[-]", () =>
            {
                UIStart.Self.ShowBtnStart();
            });
        }

        // Runs on both outcomes, so the start timeout is cleared once any reply arrives.
        UIStart.Self.StopStartTimeout ();
    }

    private void DealMsg_4_10(MessageDate msg)
    {
        byte opt = msg.ReadByte(); //1 本局游戏第一局 2 非第一局
        string juhao = msg.ReadUTf8String(15).TrimEnd('\0');

        // The 128-byte hash is NUL-trimmed and passed unchanged to G_GameStart.
        string hashValue = msg.ReadUTf8String(128).TrimEnd('\0'); //Hash值 发牌使用
        int curTurn = msg.ReadInt32();
        int totalTurn = msg.ReadInt32();
        byte playerNum = msg.ReadByte();

        // inGameIndexs is rebuilt from the list that follows.
        GameModel.Self.inGameIndexs.Clear();
        Debug.Log(string.Format("<color=#00FFFF>游戏正式开始 DealMsg_4_10 opt:{0} juhao:{1} hashValue:{2} curTurn:{3} totalTurn:{4} playerNum:{5}</color>", opt, juhao, hashValue, curTurn, totalTurn, playerNum));
        for (byte i = 0; i < playerNum; i++)
        {
            // The per-player state byte is only logged; every listed player is set to IN_GAME
            // regardless.
            byte playerState = msg.ReadByte();
            byte serverSiteId = msg.ReadByte();
            Player player = Desk.GetPlayerBySiteId(serverSiteId);
            player.playState.playState = UserState.U_STATE_IN_GAME;
            GameModel.Self.inGameIndexs.Add(player.PlayerIndex);
            Debug.Log(string.Format("<color=#00FFFF>     游戏正式开始 DealMsg_4_10 i:{0} playerState:{1} serverSiteId:{2}</color>", i, playerState, serverSiteId));
        }

        GameModel.Self.hadShowBankerPoker = false;
        // Per-round show counters are reset so RealDealMsg_4_25 counts this round's shows from
        // zero.
        GameModel.Self.hadShowPokerPlayerNum = 0;
        GameModel.Self.playerNum = playerNum;

        Desk.DeskState = DeskState.D_STATE_GAMEIN;

        // With an empty list, every active player is counted and set to IN_GAME instead, and
        // inGameIndexs stays empty.
        if (GameModel.Self.playerNum == 0)
        {
            List<Player> players = Desk.GetAllActivePlayer();
            GameModel.Self.playerNum = players.Count;
            for (int i = 0; i < players.Count; i++) {
                players[i].playState.playState = UserState.U_STATE_IN_GAME;
            }
        }

        //初始化游戏
        GameRun.Self.G_Reset();
        // G_Reset has run first; then the turn and round id are shown, and G_GameStart receives
        // the hash.
        UITopInfo.Self.SetTurn((byte)curTurn);
        UITopInfo.Self.SetJuhao(juhao);
        GameRun.Self.G_GameStart(hashValue);

        UIGameResult.Self.SetJuhao(juhao);
        UIGameResult.Self.Hide();
    }

    private void DealMsg_4_14(MessageDate msg)
    {
        byte opt = msg.ReadByte();
        byte timeCount = msg.ReadByte();

        byte rateNum = msg.ReadByte();
        byte[] rates = new byte[rateNum];
        for (int i = 0; i < rateNum; i++)
        {
            rates[i] = msg.ReadByte();
        }
        Debug.Log(string.Format("<color=#00FFFF>开始抢庄 DealMsg_4_14 opt:{0} timeCount:{1} rateNum:{2} </color>" , opt , timeCount, rateNum));
        for (int i = 0; i < rateNum; i++)
        {
            Debug.Log(string.Format("     <color=#00FFFF>开始抢庄 DealMsg_4_14 rate{0}:{1} </color>", i, rates[i]));
        }

        if (rateNum == 0) rates = null;

        Desk.DeskState = DeskState.D_STATE_WAIT_QIANGZHUANG;
        // Players at or below IN_GAME keep their state, and only those past it move to
        // QIANGZHUANG. DealMsg_4_16, 4_17, 4_22, 4_24 and 4_28 advance player states with the same
        // test.
        List<Player> players = Desk.GetAllInGamePlayer();
        for (int i = 0; i < players.Count; i++) {
            if (players[i].playState.playState > UserState.U_STATE_IN_GAME) {
                players[i].playState.playState = UserState.U_STATE_QIANGZHUANG;
            }
        }

        GameRun.Self.G_GetBanker(timeCount, opt);
    }

    private void DealMsg_4_15(MessageDate msg)
    {
        byte serverSiteId = msg.ReadByte();
        byte rateIndex = msg.ReadByte(); //index
        Debug.Log(string.Format("<color=#00FFFF>抢庄广播 DealMsg_4_15 serverSiteId:{0} opt:{1}</color>", serverSiteId, rateIndex));
        byte playerIndex = Desk.GetPlayerIndexBySiteId(serverSiteId);
        // For our own broadcast the center tip S_BUQIANG is shown whatever the rate index; every
        // player's tip and seat info receive the index.
        if (playerIndex == Desk.Me.PlayerIndex) {
            UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_BUQIANG);
        }
        UIGameTips.Self.ShowPlayerTips(playerIndex, rateIndex);
        UIUserInfo.Self.SetGetBankerRate(playerIndex, rateIndex);
    }

    private void DealMsg_4_16(MessageDate msg)
    {
        byte bankerServerSiteId = msg.ReadByte();
        // Seat 255 is rejected before any other field is read, so desk and player state stay
        // unchanged.
        if (bankerServerSiteId == 255)
        {
            Debug.LogError("确定庄家 bankerServerSiteId有误:" + bankerServerSiteId);
            return;
        }
        byte timeCount = msg.ReadByte();
        byte getBrankerNum = msg.ReadByte();  //上庄玩家个数
        List<byte> getBankerSites = new List<byte>();
        for (int i = 0; i < getBrankerNum; i++)
        {
            // Bidder seats are converted to local indices as they are read.
            getBankerSites.Add(Desk.GetPlayerIndexBySiteId(msg.ReadByte()));
        }

        Debug.Log(string.Format("<color=#00FFFF>确定庄家 DealMsg_4_16 serverSiteId:{0}" + "getBrankerNum:{1}</color>", bankerServerSiteId , getBrankerNum));

        byte bankerIndex = Desk.GetPlayerIndexBySiteId(bankerServerSiteId);

        Desk.DeskState = DeskState.D_STATE_WAIT_ZHUANGJIA_OK;

        List<Player> players = Desk.GetAllInGamePlayer();
        for (int i = 0; i < players.Count; i++) {
            if (players[i].playState.playState > UserState.U_STATE_IN_GAME) {
                players[i].playState.playState = UserState.U_STATE_WAIT_ZHUANGJIA_OK;
            }
        }

        GameRun.Self.G_ConfirmBanker(bankerIndex, timeCount, getBankerSites);
    }

    //服务器告知可下注信息
    private void DealMsg_4_17(MessageDate msg)
    {
        byte timeCount = msg.ReadByte();
        byte betNum = msg.ReadByte();
        // Bet choices arrive as a count followed by that many longs, and are copied into a list
        // for G_Bet.
        long[] betCoins = new long[betNum];
        
        for (int i = 0; i < betNum; i++)
        {

            betCoins[i] = msg.ReadInt64();

        }

        Debug.Log(string.Format("<color=#00FFFF>开始下注 DealMsg_4_17 timeCount:{0} betNum:{1} </color>", timeCount, betNum));
        for(int i = 0; i < betNum;i++)
        {
            Debug.Log(string.Format("<color=#00FFFF>      开始下注 DealMsg_4_17 bet{0}:{1} </color>", i , betCoins[i]));
        }

        List<long> betCoinsList = new List<long>();
        for (int i = 0; i < betCoins.Length; i++) {
            betCoinsList.Add(betCoins[i]);
        }
        // The desk state is set before players are advanced and G_Bet is called.
        Desk.DeskState = DeskState.D_STATE_WAIT_XIAZHU;
        List<Player> players = Desk.GetAllInGamePlayer();
        for (int i = 0; i < players.Count; i++) {
            if (players[i].playState.playState > UserState.U_STATE_IN_GAME) {
                players[i].playState.playState = UserState.U_STATE_XIAZHU;
            }
        }
        GameRun.Self.G_Bet(timeCount, betCoinsList);
    }

    private void DealMsg_4_18(MessageDate msg)
    {
        byte serverSiteId = msg.ReadByte();
        long betCoin = msg.ReadInt64();
        long curScore = msg.ReadInt64();
        Debug.Log(string.Format("<color=#00FFFF>下注广播 DealMsg_4_18 serverSiteId:{0} betCoin:{1} curScore:{2}</color>", serverSiteId, betCoin, curScore));
        byte index = Desk.GetPlayerIndexBySiteId(serverSiteId);
        // Only our own bet moves the desk to WAIT_XIAZHU_OK; other players' bets are only spread
        // on the table.
        if (index == Desk.GetMyIndex()) {
            Desk.DeskState = DeskState.D_STATE_WAIT_XIAZHU_OK;
        }
        GameRun.Self.G_SpreadBet(index, betCoin);
    }

    private void DealMsg_4_22(MessageDate msg)
    {
        UIGameTips.Self.HideCenterTip();

        List<int> myPokers = new List<int>();
        List<byte> faPaiList = new List<byte>();
        byte myPokerNum = msg.ReadByte();
        string str = "<color=#00FFFF>发牌 DealMsg_4_22 myPokerNum:" + myPokerNum + " myPokerValues:";
        for (int i = 0; i < myPokerNum; i++)
        {
            int value = msg.ReadInt32();
            // Values of 0 or below are left out of myPokers but still counted in myPokerNum, which
            // is what G_SendPoker receives; for example the three values 12, 0, 0 give myPokers
            // {12} with a count of 3.
            if (value > 0)
            {
                myPokers.Add(value);
            }
            str += " " + value;

            
        }
		Debug.Log(str + "</color>");

        byte playerNum = msg.ReadByte();
        str = "<color=#00FFFF>发牌 DealMsg_4_22 playerNum:" + playerNum;
        for (int i = 0; i < playerNum; i++)
        {
            byte serverSiteId = msg.ReadByte();
            byte playerIndex = Desk.GetPlayerIndexBySiteId(serverSiteId);
            // Local indices of the players being dealt, in server order.
            faPaiList.Add(playerIndex);
            Debug.Log(string.Format("<color=#00FFFF>    player{0} serverSiteId:{1}</color>", i, serverSiteId));

        }
		Debug.Log(str + "</color>");

        byte paitype = msg.ReadByte();
        byte paitype_jinhua = msg.ReadByte();
        Desk.DeskState = DeskState.D_STATE_WAIT_FAPAI_OK;
        List<Player> players = Desk.GetAllInGamePlayer();
        for (int i = 0; i < players.Count; i++) {
            if (players[i].playState.playState > UserState.U_STATE_IN_GAME) {
                players[i].playState.playState = UserState.U_STATE_WAIT_FAPAI_OK;
            }
        }

        // A spectator's own cards are dropped, so no faces are passed to the deal.
        if(GameRun.Self.isLook)
        {
            myPokers.Clear();
        }

        // Card types are set on UIPoker before G_SendPoker runs.
        UIPoker.Self.paitype = (Paitype) paitype;
        UIPoker.Self.paitype_jinhua = (Paitype_JinHua) paitype_jinhua;
        print ("paiType: " + paitype + " Paitype_JinHua: " + paitype_jinhua);
        GameRun.Self.G_SendPoker(myPokers, faPaiList, myPokerNum);
    }
		
    private void DealMsg_4_24(MessageDate msg)
    {
        byte timeCount = msg.ReadByte();
        Debug.Log(string.Format("<color=#00FFFF>亮牌倒计时 DealMsg_4_24 timeCount:{0}</color>", timeCount));
        UIGameTips.Self.HideAllPlayerTip(true);
        Desk.DeskState = DeskState.D_STATE_WAIT_LIANGPAI;
        List<Player> players = Desk.GetAllInGamePlayer();
        for (int i = 0; i < players.Count; i++) {
            if (players[i].playState.playState > UserState.U_STATE_IN_GAME) {
                players[i].playState.playState = UserState.U_STATE_LIANGPAI;
                // Other players at the show stage get tip 7, and the local player gets none.
                if(players[i].PlayerIndex != Desk.Me.PlayerIndex)
                {
                    UIGameTips.Self.ShowPlayerTips(players[i].PlayerIndex, 7);
                }
            }
        }
        GameRun.Self.G_ShowPoker(timeCount);
    }

    private void DealMsg_4_25(MessageDate msg)
    {
        // RealDealMsg_4_25 later reads the seat again with ReadByte, so the queued message must
        // reach it unread; here the seat is taken by indexing MessageValue instead.
        byte serverSiteId = msg.MessageValue[0];
        if (serverSiteId == Desk.Me.Siteid)
        {
            // Our own broadcast closes the rub button and commit panel at once, before the queued
            // display runs.
            BtnRubPoker.Self.Hide();
            UICommitPoker.Self.Hide();
        }

        if (msgList_4_25 == null) {
            msgList_4_25 = new List<MessageDate>();
        }

        // Appends to the queue. The drain loop is started by name only when this is the sole
        // entry, so broadcasts that arrive while one is showing wait their turn instead of
        // starting a second loop.
        msgList_4_25.Add(msg);
        if (msgList_4_25.Count == 1) {
            StartCoroutine ("DealMsg_4_25_Queue");
        }
    }

    /// <summary>
    /// Drains the queue in arrival order: it shows the head, waits 0.5 s, removes it, then
    /// acknowledges it with SendMsg_4_25. For example, three broadcasts that arrive together are
    /// shown at 0, 0.5 and 1.0 s and acknowledged at 0.5, 1.0 and 1.5 s.
    /// </summary>
    IEnumerator DealMsg_4_25_Queue ()
    {
        while (msgList_4_25 != null && msgList_4_25.Count > 0) {
            MessageDate msg = msgList_4_25 [0];
            byte serverSiteId = RealDealMsg_4_25 (msg);
            yield return new WaitForSeconds (0.5f);
            // The list can be emptied during the wait (clear, DealMsg_4_2), so the head is removed
            // only if one is still there; the acknowledgement is sent either way.
            if (msgList_4_25 != null && msgList_4_25.Count > 0) {
                msgList_4_25.RemoveAt (0);
            }
            SendMsg_4_25 (serverSiteId);
        }
    }

    /// <summary>
    /// Displays one show-card broadcast and returns its seat for the acknowledgement. The counter
    /// goes up before parsing, and isAllPlayerShowPoker becomes true once it reaches playerNum; for
    /// example, with playerNum 4 the fourth call sets it.
    /// </summary>
    private byte RealDealMsg_4_25(MessageDate msg)
    {
        GameModel.Self.hadShowPokerPlayerNum += 1;
        if (GameModel.Self.hadShowPokerPlayerNum >= GameModel.Self.playerNum)
        {
            GameModel.Self.isAllPlayerShowPoker = true;
        }
        else
        {
            GameModel.Self.isAllPlayerShowPoker = false;
        }

        byte serverSiteId = msg.ReadByte();
        byte pokerPattern = msg.ReadByte();
        byte playerState = msg.ReadByte();
        List<int> pokerValue = new List<int>();
        string str = "<color=#00FFFF>广播亮牌 DealMsg_4_25 serverSiteId:" + serverSiteId + " pokerPattern:" + pokerPattern + " pokerValue:";
        // Exactly three card values are read for every broadcast.
        for (int i = 0; i < 3; i++)
        {
            int value = msg.ReadInt32();
            pokerValue.Add(value);
            str += " " + value;
        }
		Debug.Log(str+"</color>");
        byte playerIndex = Desk.GetPlayerIndexBySiteId(serverSiteId);
        UIGameTips.Self.HidePlayerTip(playerIndex);
        
        // For our own hand, rubbing stops, and the rub view that fits the banker type (UIRubPoker
        // for KanPai, UIRubPoker2 otherwise) is timed out if it is still open.
        if (Desk.Me.PlayerIndex == playerIndex) {
            UIPoker.Self.StopRubIe();
            if (Desk.brankerType == BrankerType.KanPai) {
                if (UIRubPoker.Self.gameObject.activeSelf) {
                    UIRubPoker.Self.OnTimeout ();
                }
            } else {
                if (UIRubPoker2.Self.gameObject.activeSelf) {
                    UIRubPoker2.Self.OnTimeout ();
                }
            }
        }

        // Our own show moves the desk to WAIT_LIANGPAI_OK; other players' shows leave the desk
        // state as it is.
        if (playerIndex == Desk.GetMyIndex()) {

            Desk.DeskState = DeskState.D_STATE_WAIT_LIANGPAI_OK;

        }

        GameRun.Self.G_SpreadShowPoker(playerIndex, pokerPattern, playerState, pokerValue);
        return serverSiteId;
    }

    private void DealMsg_4_27(MessageDate msg)
    {
        byte playerNum = msg.ReadByte();
        List<byte> showPokerIndexs = new List<byte>();

        string str = "<color=#00FFFF>亮牌顺序 DealMsg_4_27 playerNum:" + playerNum;
        // The show order is converted to local indices and the server seats are logged.
        for (int i = 0; i < playerNum; i++)
        {
            byte serverSiteId = msg.ReadByte();
            byte playerIndex = Desk.GetPlayerIndexBySiteId(serverSiteId);
            showPokerIndexs.Add(playerIndex);
            str += " serverSiteId" + i + ":" + serverSiteId;
        }
        Debug.Log(str);
    }

    private void DealMsg_4_28(MessageDate msg)
    {

        // DealMsg_4_25 starts the queue by name, so this stops it.
        StopCoroutine ("DealMsg_4_25_Queue");

        // The head was already shown by the stopped loop, so only the entries behind it are shown
        // now, all at once and with no 4_25 acknowledgement; with a single entry nothing more is
        // shown. The queue is then emptied either way.
        if (msgList_4_25 != null) {
            if (msgList_4_25.Count > 1) {
                msgList_4_25.RemoveAt(0);
                msgList_4_25.ForEach(data =>
                    {
                        RealDealMsg_4_25(data);
                    });
            }
            msgList_4_25.Clear();
        }

        byte bankerServerSiteId = msg.ReadByte();
        byte timeCount = msg.ReadByte();
        byte playerNum = msg.ReadByte();
        List<CountData> countDatas = new List<CountData>();
       
        Debug.Log(string.Format("<color=#00FFFF>开始比牌 DealMsg_4_28 bankServerSiteId:{0} timeCount:{1} playerNum:{2}</color>", bankerServerSiteId, timeCount, playerNum));
        for (byte i = 0; i < playerNum; i++)
        {
			byte serverSiteId = msg.ReadByte();
            long realWin = msg.ReadInt64();
            int winSanGong = msg.ReadInt32();
            int winJinHua = msg.ReadInt32();
            long leftChip = msg.ReadInt64();

            CountData data = new CountData();
            // iszj is 1 only for the banker's seat.
            data.iszj = serverSiteId == bankerServerSiteId ? (byte)1 : (byte)0;
            data.iswin = realWin > 0 ? (byte)3 : realWin < 0 ? (byte)2 : (byte)1;  //赢，输 ,平局
            data.playerindex = Desk.GetPlayerIndexBySiteId(serverSiteId);
            data.wincoin = realWin;
            data.winSanGong = winSanGong;
            data.winJinHua = winJinHua;
            data.currcoin = leftChip;

            countDatas.Add(data);

            Debug.Log(string.Format("<color=#00FFFF>     开始比牌 DealMsg_4_28 serverSiteId:{0} realWin:{1} leftChip:{2}</color>", serverSiteId, realWin, leftChip));
        }

        // Same advance rule as the other stage handlers, here moving players to BIPAI.
        Desk.DeskState = DeskState.D_STATE_WAIT_BIPAI;
        List<Player> players = Desk.GetAllInGamePlayer();
        for (int i = 0; i < players.Count; i++) {
            if (players[i].playState.playState > UserState.U_STATE_IN_GAME) {
                players[i].playState.playState = UserState.U_STATE_BIPAI;
            }
        }

        // The round-end count runs as a coroutine on this component, so clear() also stops it.
        StartCoroutine (GameRun.Self.G_GameEndCount(Desk.GetPlayerIndexBySiteId(bankerServerSiteId), timeCount, countDatas));
    }


    /// <summary>
    /// 更新玩家积分
    /// </summary>
    private void DealMsg_4_30(MessageDate msg)
    {

        int playerNum = msg.ReadByte();
        Debug.Log(string.Format("<color=#00FFFF>更新玩家积分 DealMsg_4_30 playerNum:{0}</color>", playerNum));

        for (byte i = 0; i < playerNum; i++)
        {
            byte serverSiteId = msg.ReadByte();
            long score = msg.ReadInt64();

            Debug.Log(string.Format("<color=#00FFFF>     DealMsg_4_30 serverSiteId:{0} score:{1}</color>", serverSiteId, score));
        }
    }

    private void DealMsg_4_40(MessageDate msg)
    {
        byte serverSiteId = msg.ReadByte();
        byte countDown = msg.ReadByte();
    }

    private void DealMsg_4_41(MessageDate msg)
    {
        byte opt = msg.ReadByte(); //1同意  2不同意
    }

    /// <summary>
    /// 游戏结果
    /// </summary>
    private void DealMsg_4_50(MessageDate msg)
    {
        Debug.Log (Utility.Array2String (msg.MessageValue));
        byte isGameOver = msg.ReadByte();
        int realTurnNum = msg.ReadInt32();
        int totalTurnNum = msg.ReadInt32();
        Debug.Log(string.Format("<color=#00FFFF>结算 DealMsg_4_50 isGameOver:{0} realTurnNum:{1} totalTurnNum:{2} </color>", isGameOver, realTurnNum, totalTurnNum));
        // One slot per round, but when the game is not over only the first slot is filled, from a
        // single round block.
        var endDatas = new List<UIEndCount.EndCountData>[realTurnNum];
        List<byte> showShareAward = new List<byte>();
        int loopEnd = isGameOver == 1 ? realTurnNum : 1;
        for (int i = 0; i < loopEnd; ++i)
        {
            int curTurnNum = msg.ReadInt32();
            endDatas[i] = new List<UIEndCount.EndCountData>();
            byte playerNum = msg.ReadByte();
            Debug.Log(string.Format("<color=#00FFFF>      结算 DealMsg_4_50 curTurn:{0} playerNum:{1}</color>", curTurnNum, playerNum));

            //本场的统计
            for (int j = 0; j < playerNum; j++)
            {
                byte siteId = msg.ReadByte();
                long score = msg.ReadInt64();

                UIEndCount.EndCountData countData = new UIEndCount.EndCountData();
                countData.siteId = siteId;
                countData.score = score;
                // The owner is marked by uid, and needShowReport is set when our own seat appears
                // in any round.
                countData.isOwner = Desk.GetPlayerBySiteId(siteId).Uid == GameModel.Self.ownerUid;

                endDatas[i].Add(countData);
                if (siteId == Desk.Me.Siteid) {
                    GameModel.Self.needShowReport = true;
                }

                if (!showShareAward.Exists(a => a == siteId)) {
                    showShareAward.Add(siteId);
                }

                Debug.Log(string.Format("<color=#00FFFF>              结算 DealMsg_4_50 siteId:{0} score:{1} </color>", siteId, score));
            }
                
            //统计 大赢家和输家  1大赢家  2输家
            if(i == (realTurnNum - 1))
            {
                // Winner and loser flags are set only for the block at index realTurnNum - 1. Both
                // extremes start at 0, so tempH never drops below 0 and tempL never rises above
                // it; for example scores 30, -10, -20 flag 30 as 1 and -20 as 2, and scores 0, -5
                // flag the 0 as 1 and the -5 as 2.
                long tempH = 0;
                long tempL = 0;

                for (int j = 0; j < playerNum; j++)
                {
                    if (endDatas[i][j].score > tempH)
                    {
                        tempH = endDatas[i][j].score;
                    }
                    if (endDatas[i][j].score < tempL)
                    {
                        tempL = endDatas[i][j].score;
                    }
                }
                Debug.Log ("结算 DealMsg_4_50 tempH:" + tempH + " tempL:" + tempL);
                
                // The extremes are equal only when every score is 0, and then no player is
                // flagged.
                if (tempH != tempL)
                {
                    for (int j = 0; j < playerNum; j++)
                    {
                        if (endDatas[i][j].score == tempH)
                        {
                            endDatas[i][j].isBiggestWinnerOrLoser = 1;  
                        }
                        if (endDatas[i][j].score == tempL)
                        {
                            endDatas[i][j].isBiggestWinnerOrLoser = 2;
                        }
                    }
                }
            }
        }
        //time
        int timestamp = msg.ReadInt32();
        timestamp += 17;
        Debug.Log ("Time:" + timestamp);
        // Formatted as year/month/day with 24-hour time for the end-count screen.
        string convert_time = GameSDK.ConvertIntDateTime(timestamp).ToString("yyyy/MM/dd HH:mm:ss");
        //显示积分排名状态
        if(isGameOver == 1)
        {
            // On the final result, the game is flagged over, a spectator's seat view is hidden,
            // tips and the dismissal panel close, the report button shows, and leaving is enabled
            // while dismissing is not.
            GameModel.Self.isGameOver = true;
            if (GameRun.Self.isLook)
            {
                UIUserInfo.Self.HideSeat(100);
            }

            UIDismiss.Self.Hide();
            UIGameTips.Self.HideAllPlayerTip(true);
            UIGameTips.Self.HideCenterTip();
            UIStart.Self.ShowBtnShowReport();
            UIMenu.Self.SetLeaveClickable(true);
            UIMenu.Self.SetDismissClickable(false);
        
        }

        Debug.Log("realTurnNum:"+realTurnNum);
        // The desk is set to GAMEOVER after every result message, final or not.
        Desk.DeskState = DeskState.D_STATE_GAMEOVER;
        if (isGameOver == 1 && !GameRun.Self.isLook) 
        {
            // Only players, not spectators, see the end-count screen at game over: the last
            // round's rows when rounds were played, otherwise zero-score rows for every active
            // player with no winner or loser flag.
            if(realTurnNum > 0)
            {
                UIEndCount.Self.SetEndCount(endDatas[realTurnNum-1], realTurnNum,convert_time);
            }
            else
            {
                List<Player> players = Desk.GetAllActivePlayer();
                List<UIEndCount.EndCountData> endDatas_m = new List<UIEndCount.EndCountData>();
                UIEndCount.EndCountData countData = null;
                players.ForEach(player => {
                    countData = new UIEndCount.EndCountData();
                    countData.score = 0;
                    countData.siteId = player.Siteid;
                    countData.isBiggestWinnerOrLoser = 0;
                    countData.isOwner = GameModel.Self.ownerUid == player.Uid;
                    endDatas_m.Add(countData);
                });
                UIEndCount.Self.SetEndCount(endDatas_m, realTurnNum, convert_time);
            }
        }
        // Skipped when PokerTool has no Self.
        if (PokerTool.Self) {
            PokerTool.Self.OnReadyState ();
        }
    }
    #endregion

    /// <summary>
    /// Builds a 12-character string, each character picked by UnityEngine.Random from the chars
    /// string.
    /// </summary>
    string GetSeed() { 
		string seed = string.Empty;
		string chars = "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		for (int i = 0; i < 12; i++) {
			seed+=chars[UnityEngine.Random.Range(0, chars.Length-1)];
		}
		return seed;
	}

	/// <summary>
	/// Backing field for Self, assigned in Start.
	/// </summary>
	private static GameMsg self = null;
	public static GameMsg Self { get { return self; } }
}
