/*
 * Turns game events into table UI for a card game with a banker, keeping one live instance in
 * Self. Start registers the first instance and subscribes to desk and player-change events:
 * players entering, leaving or changing get their seat display updated. The public G_ methods take
 * server data and drive clocks, tips, buttons, cards and chips through other UI singletons. They
 * also read and write the shared Desk state: DeskState, each player's playState and coins.
 * bankerIndex is set by G_ConfirmBanker and read when betting, reconnecting and settling, and
 * lsShowPokerSort is played back by G_ShowPokerSort and cleared when settlement ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameRun : MonoBehaviour
{
    /// <summary>
    /// Set by the first Start and cleared in OnDestroy; G_Ready reads curJushu through it rather
    /// than through this.
    /// </summary>
    public static GameRun Self = null;
    [HideInInspector]
    public bool isLook;
    /// <summary>
    /// Compared with totalJushu at settlement to decide whether a next-round countdown runs.
    /// G_Ready picks its ready tip by whether it is 0, and reconnect offers the end-banker button
    /// only once it reaches 3.
    /// </summary>
    public int curJushu;//当前局数
    public int totalJushu;//总局数
    public bool isPlayback;//是回放
    public int bankerBaseScore;//庄的基本分
    [HideInInspector]
    public int currGameState = 1;//当前游戏状态 1:没开始游戏   2:游戏中
    /// <summary>
    /// 255 means no banker yet; checks below compare against 255 or against Desk.DeskPlayerNum.
    /// </summary>
    private byte _bankerIndex = 255;//庄家索引
    [HideInInspector]
    public int curSelectedLookDeskId = Int32.MaxValue;//旁观时当前选中桌子
    /// <summary>
    /// IE_ShowPokerSort reveals these from the last entry to the first, so the final entry is shown
    /// first; the settlement callback empties the list.
    /// </summary>
    public List<ShowPokerData> lsShowPokerSort = new List<ShowPokerData>();
    public byte bankerIndex
    {
        get { return _bankerIndex; }
        // Every assignment is logged, including resets to 255.
        set
        {
            Debug.Log("设置庄家索引号bankerIndex:" + value);
            _bankerIndex = value;
        }
    }
    void Start()
    {
        // Only the first instance becomes Self and subscribes, so a second GameRun while Self is
        // set adds no duplicate handlers and does not run GameString.Init again.
        if (Self == null)
        {
            Self = this;
            GameString.Init();	
            MessageLogic.event_Desk += new Event_Desk(MessageLogic_event_Desk);
            MessageLogic.event_DeskPlayerChangeInfo += new Event_Player_Change(MessageLogic_event_DeskPlayerChangeInfo);
        }
    }
    void OnDestroy()
    {
        // Releases the handlers and Self, so the instance of a scene loaded again registers.
        if (Self == this)
        {
            Self = null;
            // Removing with a new delegate works because delegates compare equal by target and
            // method, so this detaches the handler added in Start.
            MessageLogic.event_Desk -= new Event_Desk(MessageLogic_event_Desk);
            MessageLogic.event_DeskPlayerChangeInfo -= new Event_Player_Change(MessageLogic_event_DeskPlayerChangeInfo);
        }
    }
    void MessageLogic_event_DeskPlayerChangeInfo(Player p, int type)
    {
        // Entering and leaving have their own paths; any other state change only refreshes that
        // seat's user info through a coroutine.
        switch (type)
        {
            case (int)UserState.U_STATE_ENTERED:
                enterDesk(p);
                break;
            case (int)UserState.U_STATE_EXITDESK:
                exitDesk(p);
                break;
            default:
                StartCoroutine(UIUserInfo.Self.ShowUserInfo(p.PlayerIndex));
                break;
        }
    }
    /// <summary>
    /// Every desk event type only reaches the log; no case changes state.
    /// </summary>
    void MessageLogic_event_Desk(int type, string desc)
    {
        Debug.Log("DeskEvent:" + type);
        switch (type)
        {
            case DeskEvent.DESK_EVENT_OK:
                break;
            case DeskEvent.DESK_EVENT_START:
                break;
            case DeskEvent.DESK_EVENT_NO_LEFT_ROUNT:
                break;
            case DeskEvent.DESK_EVENT_ROUND_OVER:
                break;
            case DeskEvent.DESK_EVENT_ROUND:
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 进入
    /// </summary>
    /// <param name="p"></param>
    void enterDesk(Player p)
    {
        StartCoroutine(UIUserInfo.Self.ShowUserInfo(p.PlayerIndex));
    }
    /// <summary>
    /// 离开
    /// </summary>
    /// <param name="p"></param>
    void exitDesk(Player p)
    {
        Debug.Log("exitDesk::p.PlayerIndex:" + p.PlayerIndex);
        // Indices at or beyond Desk.DeskPlayerNum have no seat UI, so hiding is skipped for them.
        if (p.PlayerIndex < Desk.DeskPlayerNum)
        {
            UIUserInfo.Self.HidePlayer(p.PlayerIndex);
            UIGameTips.Self.HidePlayerTip(p.PlayerIndex);
        }
    }
    /// <summary>
    /// 自己离开
    /// </summary>
    void myExitDesk()
    {
        UITimeCount.Self.HideClock();
        UIUserInfo.Self.HideBanker();
        UIGameTips.Self.HideCenterTip();
        UIGameTips.Self.HideAllPlayerTip(true);
        UIPoker.Self.Init();
        UIChip.Self.Init();
    }


    /// <summary>
    /// 断线重连状态设置
    /// </summary>
    /// <param name="timeCount"></param>
    /// <param name="betChose"></param>
    /// <param name="data"></param>
    /// <param name="isAllPlayerOpen"></param>
    /// <param name="rateLimit"></param>
    public void G_Reconnect(byte timeCount, List<long> betChose, List<ReconnectData> data, bool isAllPlayerOpen, byte rateLimit)
    {
        if (Desk.Me.playState.playState > UserState.U_STATE_ENTERED)
        {
            // A player already past the entered state is placed at index 0. The rest of the file
            // treats index 0 as the local seat, for example in G_Ready's centre tip and G_Bet's
            // banker test.
            Desk.Me.PlayerIndex = 0;
        }
        // These three flags are gathered in the loop below and decide which prompts the state
        // switch afterwards restores.
        bool hadMyGetBanker = false;
        bool hadMyBet = false;
        bool isShowPoker = false;
        Debug.Log("G_Reconnect 当前桌子状态:" + Desk.DeskState);
        UIGameTips.Self.HideAllPlayerTip(true);
        UIGameTips.Self.HideCenterTip();
        // The clock resumes only for 1 to 199 seconds; 0 or 255 leaves it hidden.
        if (timeCount > 0 && timeCount < 200)
        {
            UITimeCount.Self.RunClock(timeCount);
        }
        // Since bankerIndex is a byte, the upper bound is the real test; 255 (no banker) fails it.
        if (bankerIndex >= 0 && bankerIndex < Desk.DeskPlayerNum)
        {
            UIUserInfo.Self.ReconnectShowBanker(bankerIndex);
        }
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].siteId == Desk.Me.Siteid)
            {
                // Only the local player's entry, matched by site id, sets whether own cards were
                // already shown.
                isShowPoker = data[i].hadShowPoker;
            }
            Player player = Desk.GetPlayerBySiteId(data[i].siteId);
            // A missing player skips state and coin updates, but the coin and chip displays below
            // still update by playerIndex.
            if (player != null) player.playState.playState = data[i].playState;
            if (player != null && player.playState.playState == UserState.U_STATE_READY)
            {
                G_Ready(player.PlayerIndex, DeskEvent.DESK_EVENT_READ_ENTER_DESK);
            }
            if (player != null)
            {
                player.m_Coin0 = data[i].curScore;
            }
            UIUserInfo.Self.updatePlayerCurrentCoin(data[i].playerIndex, data[i].curScore);
            UIChip.Self.SetFinalChip(data[i].playerIndex, data[i].curScore);

            // In either card-showing state, each player whose card values are known triggers a
            // message carrying that site id.
            if (Desk.DeskState == DeskState.D_STATE_WAIT_LIANGPAI
                || Desk.DeskState == DeskState.D_STATE_WAIT_LIANGPAI_OK)
            {
                if (data[i].pokerValue.Count > 0 && data[i].pokerValue[0] > 0)
                {
                    GameMsg.Self.SendMsg_4_25(data[i].siteId);
                }
            }

            if (data[i].bet > 0)
            {
                if (data[i].playerIndex == Desk.Me.PlayerIndex)
                {
                    hadMyBet = true;
                }
                UIChip.Self.ReconnectShowBet(data[i].playerIndex, data[i].bet);
                // The coin balance is rebuilt per phase. While betting, the bet is taken off the
                // stored coin. While dealing, it is curScore minus realWin minus bet, e.g. 1000 -
                // 0 - 50 = 950. From the comparison state on, curScore already holds the result.
                if (Desk.DeskState == DeskState.D_STATE_WAIT_XIAZHU
                    || Desk.DeskState == DeskState.D_STATE_WAIT_XIAZHU_OK)
                {
                    Desk.GetPlayerByPlayerIndex(data[i].playerIndex).m_Coin[(int)Room.currRoomInfo.coinType] -= data[i].bet;
                    GameMsg.Self.SendMsg_4_18(data[i].siteId);
                }
                else if (Desk.DeskState >= DeskState.D_STATE_WAIT_FAPAI
                    && Desk.DeskState <= DeskState.D_STATE_WAIT_FAPAI_OK)
                {
                    Desk.GetPlayerByPlayerIndex(data[i].playerIndex).m_Coin[(int)Room.currRoomInfo.coinType] = data[i].curScore - data[i].realWin - data[i].bet;
                }
                else if (Desk.DeskState >= DeskState.D_STATE_WAIT_BIPAI)
                {
                    Desk.GetPlayerByPlayerIndex(data[i].playerIndex).m_Coin[(int)Room.currRoomInfo.coinType] = data[i].curScore;
                }
            }
            // Other players still in the showing state who have not revealed get a waiting tip
            // over their seat.
            if (!data[i].hadShowPoker && data[i].playState == UserState.U_STATE_LIANGPAI && data[i].playerIndex != Desk.Me.PlayerIndex)
            {
                UIGameTips.Self.ShowPlayerTips(data[i].playerIndex, GameEvent.GAME_EVENT_SHOW_POKER);
            }
            if (Desk.DeskState < DeskState.D_STATE_GAMEOVER)
            {
                // Before game over, non-KanPai tables show cards from the dealing state on, but
                // KanPai tables already have cards right after the game-ready state.
                if ((Desk.brankerType != BrankerType.KanPai && Desk.DeskState >= DeskState.D_STATE_WAIT_FAPAI)
                    || (Desk.brankerType == BrankerType.KanPai && Desk.DeskState > DeskState.D_STATE_WAIT_GAME_OK))
                {
                    // A first value above 0 means the card faces are known; otherwise only backs
                    // are drawn in the branch below.
                    if (data[i].pokerValue.Count > 0 && data[i].pokerValue[0] > 0)
                    {
                        byte pokerPattern = data[i].pokerType;
                        // A pattern is only meaningful for a full hand of three cards; e.g. a
                        // two-card KanPai hand is passed as 255.
                        if (data[i].pokerValue.Count != 3)
                        {
                            pokerPattern = 255;
                        }
                        // The local player's values also feed the hand list and the rub view, so
                        // rubbing works after reconnecting.
                        if (data[i].playerIndex == Desk.Me.PlayerIndex)
                        {
                            UIPoker.Self.StopRubIe();
                            UIPoker.Self.myPokerValue.AddRange(data[i].pokerValue);
                            UIRubPoker2.Self.SetValue(data[i].pokerValue);
                        }
                        UIPoker.Self.ShowPokerValue(data[i].playerIndex, pokerPattern, data[i].pokerType_jinHua, data[i].pokerValue, true, isAllPlayerOpen, true, data[i].hadShowPoker);
                    }
                    else if (data[i].playState >= UserState.U_GETBANKER_MIN)
                    {
                        // With KanPai banking the player holds two cards until betting ends and
                        // three afterward. Before a banker is chosen (255) two are always shown.
                        if (Desk.brankerType == BrankerType.KanPai)
                        {
                            if (bankerIndex != 255)
                            {
                                if (Desk.DeskState <= DeskState.D_STATE_WAIT_XIAZHU_OK)
                                {
                                    UIPoker.Self.ShowPoker(data[i].playerIndex, 2);
                                }
                                else
                                {
                                    UIPoker.Self.ShowPoker(data[i].playerIndex, 3);
                                }
                            }
                            else
                            {
                                UIPoker.Self.ShowPoker(data[i].playerIndex, 2);
                            }
                        }
                        else
                        {
                            UIPoker.Self.ShowPoker(data[i].playerIndex, 3);
                        }
                    }
                }
            }
            // From game over on, each player's real win or loss is redisplayed.
            if (Desk.DeskState >= DeskState.D_STATE_GAMEOVER)
            {
                UIChip.Self.ReconnectShowRealWin(data[i].playerIndex, data[i].realWin);
            }
            // During robbing, a getBanker other than 255 means the player has already chosen a
            // rate, which is shown as a tip.
            if (Desk.DeskState == DeskState.D_STATE_WAIT_QIANGZHUANG && data[i].getBanker != 255)
            {
                Debug.Log(data[i].playerIndex + " " + Desk.Me.PlayerIndex + " " + data[i].siteId);
                if (data[i].playerIndex == Desk.Me.PlayerIndex)
                {
                    hadMyGetBanker = true;
                }
                Debug.Log(player.Nick + "玩家抢了 " + data[i].getBanker + "倍");
                UIGameTips.Self.ShowPlayerTips(data[i].playerIndex, data[i].getBanker);
            }
            // For KanPai, the banker's rob rate is restored but only made visible once robbing has
            // finished.
            if (bankerIndex == data[i].playerIndex
                && Desk.brankerType == BrankerType.KanPai
                && Desk.DeskState >= DeskState.D_STATE_WAIT_QIANGZHUANG)
            {
                UIUserInfo.Self.SetGetBankerRate(bankerIndex, data[i].getBanker);
                UIUserInfo.Self.SetBankerRateVisiable((Desk.DeskState > DeskState.D_STATE_WAIT_QIANGZHUANG), bankerIndex);
            }
        }
        // After the per-player pass, the state switch restores the local player's prompts and
        // sends the messages the current state expects.
        switch (Desk.DeskState)
        {
            case DeskState.D_STATE_WAIT_START:
                UIGameTips.Self.ShowCenterTip((int)NoticeType.ReadyGame);
                break;
            case DeskState.D_STATE_GAMEIN:
                break;
            case DeskState.D_STATE_WAIT_GAME_OK:
                GameMsg.Self.SendMsg_4_10();
                break;
            case DeskState.D_STATE_WAIT_QIANGZHUANG:
                // If the local rob choice was not found, the robbing UI reopens with the remaining
                // time and the rate limit; otherwise only the tip and clock return.
                if (!hadMyGetBanker)
                {
                    G_GetBanker(timeCount, rateLimit);
                }
                else
                {
                    if (Desk.Me.playState.playState > UserState.U_GETBANKER_MIN)
                    {
                        UIGameTips.Self.ShowCenterTip((int)NoticeType.RobBanker);
                    }
                    else
                    {
                        UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitRobBanker2);
                    }
                    UITimeCount.Self.RunClock(timeCount);
                }
                break;
            case DeskState.D_STATE_WAIT_ZHUANGJIA_OK:
                GameMsg.Self.SendMsg_4_16();
                break;
            case DeskState.D_STATE_WAIT_XIAZHU:
                if (Desk.Me.playState.playState > UserState.U_GETBANKER_MIN && !hadMyBet)
                {
                    UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitXiaZhu);
                }
                else
                {
                    UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitXiaZhu2);
                }
                // Bet buttons come back only when the server sent choices and the local player has
                // not bet yet.
                if (betChose.Count > 0 && betChose[0] > 0 && !hadMyBet)
                {
                    UIBet.Self.SetBtn(betChose);
                }
                // Set last, so the banker sees this tip instead of either tip chosen above.
                if (bankerIndex == Desk.Me.PlayerIndex)
                {
                    UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitXiaZhu3);
                }
                break;
            case DeskState.D_STATE_WAIT_XIAZHU_OK:
                break;
            case DeskState.D_STATE_WAIT_FAPAI_OK:
                GameMsg.Self.SendMsg_4_22();
                break;
            case DeskState.D_STATE_WAIT_LIANGPAI:
                if (isShowPoker)
                {
                    UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitOtherShowPoker);
                }
                else if (Desk.Me.playState.playState > UserState.U_GETBANKER_MIN)
                {
                    BtnRubPoker.Self.Show();
                    UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitShowPoker);
                }
                break;
            case DeskState.D_STATE_WAIT_LIANGPAI_OK:
                break;
            case DeskState.D_STATE_WAIT_BIPAI:
                GameMsg.Self.SendMsg_4_28();
                break;
            case DeskState.D_STATE_GAMEOVER:
                if (Desk.Me.playState.playState != UserState.U_STATE_READY)
                {
                    UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitReady);
                    UIStart.Self.ShowBtnReady();
                    // The end-banker button appears only after at least 3 rounds, and only to the
                    // local player when that player is banker.
                    if (curJushu >= 3 && bankerIndex == Desk.Me.PlayerIndex && bankerIndex != 255)
                    {
                        UIStart.Self.ShowBtnEndBanker();
                    }
                }
                else
                {
                    UIGameTips.Self.HideNotInGameTips();
                }
                break;
            default:
                break;
        }
        // Done last so a player in the side state has every button hidden, including any restored
        // above.
        if (Desk.Me.playState.playState == UserState.U_STATE_SIDE)
        {
            HideAllButton();
        }
    }
    /// <summary>
    /// 等待开始
    /// </summary>
    public void G_WaitStart(byte timeCount, List<ReconnectData> data)
    {
        Debug.Log("G_WaitStart");
        UIGameTips.Self.ShowCenterTip((int)NoticeType.ReadyGame);
        // A count of 0 leaves the clock hidden.
        if (timeCount > 0)
        {
            UITimeCount.Self.RunClock(timeCount);
        }
        List<Player> players = Desk.GetAllActivePlayer();
        for (int i = 0; i < players.Count; i++)
        {
            Debug.Log("players[" + i + "].PlayerIndex:" + players[i].PlayerIndex + " playState:" + players[i].playState.playState);
            // Only active players already in the ready state get the ready tip.
            if (players[i].playState.playState == UserState.U_STATE_READY)
            {
                G_Ready(players[i].PlayerIndex, DeskEvent.DESK_EVENT_READ_ENTER_DESK);
            }
        }
    }
    /// <summary>
    /// 设置定时器显示
    /// </summary>
    /// <param name="timeCount"></param>
    public void G_TimeCountStart(byte timeCount)
    {
        UITimeCount.Self.RunClock(timeCount);
        Debug.Log("playState:" + Desk.Me.playState.playState);
        if (Desk.Me.playState.playState == UserState.U_STATE_BIPAI)
        {
            G_ShowBeginBtn();
        }
    }
    /// <summary>
    /// 玩家准备
    /// </summary>
    public void G_Ready(byte playerIndex, byte opt)
    {
        // Only the enter-desk ready event is handled; any other opt value changes nothing.
        if (opt == DeskEvent.DESK_EVENT_READ_ENTER_DESK)
        {
            if (playerIndex == Desk.Me.PlayerIndex)
            {
                UIStart.Self.HideBtnReady();
            }
            UIGameTips.Self.ShowPlayerTips(playerIndex, GameEvent.GAME_EVENT_READ);
            // The centre tip concerns the local seat, which is index 0.
            if (playerIndex == 0)
            {
                ///玩家抢庄后可以选择准备
                if (Desk.DeskState >= DeskState.D_STATE_WAIT_QIANGZHUANG_OK
                    && Desk.DeskState < DeskState.D_STATE_GAMEOVER)
                {
                    UIGameTips.Self.ShowCenterTip((int)NoticeType.ReadyGame3);
                    UIGameTips.Self.ShowNotInGameTips();
                }
                else
                {
                    // In round 0 the owner gets no new centre tip; other players see ReadyGame,
                    // and later rounds show ReadyGame2.
                    if (Self.curJushu == 0)
                    {
                        if (!Desk.Me.isOwner)
                        {
                            UIGameTips.Self.ShowCenterTip((int)NoticeType.ReadyGame);
                        }
                    }
                    else
                    {
                        UIGameTips.Self.ShowCenterTip((int)NoticeType.ReadyGame2);
                    }
                    UIGameTips.Self.HideNotInGameTips();
                }
            }
        }
    }
    /// <summary>
    /// 设置玩家的断线状态
    /// </summary>
    /// <param name="playerIndex"></param>
    /// <param name="state"></param>
    public void G_Disconnect(byte playerIndex, byte state)
    {
        // A state of 1 marks the seat as disconnected; any other value clears it.
        UIDisconnection.Self.SetDisconnect(playerIndex, state == 1);
    }
    /// <summary>
    /// 游戏开始进行发牌动画
    /// </summary>
    public void G_GameStart(string hashvalue)
    {
        UITimeCount.Self.HideClock();
        UIGameTips.Self.HideAllPlayerTip(true);
        UIGameTips.Self.HideCenterTip();
        UIStart.Self.HideBtnShare();
        UIStart.Self.HideBtnStart();
        //玩家还在游戏中
        if (Desk.Me.playState.playState > UserState.U_STATE_ENTERED)
        {
            Desk.Me.State = MeState.P_STATE_GAME;
            UIMenu.Self.SetLeaveClickable(false);
            UIMenu.Self.SetDismissClickable(true);
        }
        else
        {
            Desk.Me.State = MeState.P_STATE_LOOK_ON;
            UIGameTips.Self.ShowCenterTip((int)NoticeType.ReadyGame4);
            UIGameTips.Self.ShowNotInGameTips();
            UIMenu.Self.SetLeaveClickable(true);
            UIMenu.Self.SetDismissClickable(false);
        }
        SoundHelper.Self.PlayOneShot("gamestart", SoundType.deskSound, 0);
        UIStart.Self.StartGameAnimation(GameEvent.GAME_EVENT_SHOW_CARE_CARD);
    }
    /// <summary>
    /// 抢庄
    /// </summary>
    public void G_GetBanker(byte timeCount, byte limit = 4)
    {
        UITimeCount.Self.RunClock(timeCount, 1);
        if (Desk.Me.playState.playState >= UserState.U_GETBANKER_MIN)
        {
            UIGameTips.Self.ShowCenterTip((int)NoticeType.RobBanker);
            if (Desk.brankerType == BrankerType.KanPai)
            {
                UIGetBanker2.Self.Show();
                // Rates run from 0 to limit; with the default 4 the buttons get {0, 1, 2, 3, 4}.
                byte[] ratio = new byte[limit+1];
                for (byte i = 0; i < ratio.Length; i++)
                {
                    ratio[i] = i;
                }
                UIGetBanker2.Self.SetRate(ratio);
            }
            else
            {
                UIGetBanker.Self.Show();
            }
        }
        else
        {
            UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitRobBanker2);
        }
    }
    /// <summary>
    /// 确定抢庄
    /// </summary>
    public void G_ConfirmBanker(byte playerIndex, byte type, List<byte> getBrankerList)
    {
        UIGameTips.Self.HideAllPlayerTip(true);
        // Set through the property so the change is logged; betting, settlement and reconnect read
        // it later.
        bankerIndex = playerIndex;
        UITimeCount.Self.HideClock();
        UIUserInfo.Self.ShowBanker(playerIndex, type, getBrankerList);
        UIGetBanker.Self.Hide();
        UIGetBanker2.Self.Hide();
        // Only KanPai tables explain how the banker was chosen: nobody robbed, or a random pick
        // among rates.
        if (Desk.brankerType == BrankerType.KanPai)
        {
            if (type == RobBankerType.CANCEL_ROB_BANKER)
            {
                UIGameTips.Self.ShowCenterTip((int)NoticeType.NotRobAnyBanker);
            }
            else if (type == RobBankerType.BEI_SHU)
            {
                UIGameTips.Self.ShowCenterTip((int)NoticeType.RandomRobBanker);
            }
        }
    }
    /// <summary>
    /// 开始下注
    /// </summary>
    /// <param name="timeCount"></param>
    /// <param name="coins"></param>
    public void G_Bet(byte timeCount, List<long> coins)
    {
        UIGameTips.Self.HideAllPlayerTip(true);
        UITimeCount.Self.RunClock(timeCount, 2);
        UIUserInfo.Self.HideWhoBecomeBankerTip();
        Debug.Log("G_Bet playState:" + Desk.Me.playState);
        if (Desk.Me.playState.playState > UserState.U_STATE_ENTERED)
        {
            // Index 0 is the local seat, so a local banker places no bet and gets only the waiting
            // tip.
            if (bankerIndex == 0)
            {
                UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitXiaZhu3);
            }
            else
            {
                UIBet.Self.SetBtn(coins);
                UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitXiaZhu);
            }
        }
        else
        {
            UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitXiaZhu2);
        }
    }
    /// <summary>
    /// 散下注
    /// </summary>
    /// <param name="playerIndex"></param>
    /// <param name="betChip"></param>
    public void G_SpreadBet(byte playerIndex, long betChip)
    {
        Debug.Log("G_SpreadBet playerIndex:" + playerIndex + " bankerIndex:" + bankerIndex + " betChip:" + betChip);
        // The banker places no bet, so a bet event for the banker seat is ignored.
        if (playerIndex != bankerIndex)
        {
            // When the local player's own bet arrives, the buttons go away and the tip switches to
            // waiting for others.
            if (Desk.GetMyIndex() == playerIndex)
            {
                UIBet.Self.HideBtn();
                UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitXiaZhu2);
            }
            UIChip.Self.FromFaceToBet(playerIndex, betChip);
        }
    }
    /// <summary>
    /// 发牌
    /// </summary>
    public void G_SendPoker(List<int> myPokers, List<byte> currPlayer, byte pokerNum)
    {
        UITimeCount.Self.HideClock();
        UIBet.Self.HideBtn();
        UIGameTips.Self.HideAllPlayerTip(true);
        // The same card list drives both the deal animation and the rub view.
        UIPoker.Self.StartSendPoker(myPokers, currPlayer, pokerNum);
        UIRubPoker2.Self.SetValue(myPokers);
    }
    /// <summary>
    /// 亮牌
    /// </summary>
    public void G_ShowPoker(byte djstime)
    {
        UITimeCount.Self.RunClock(djstime, 3);
        // Only players past the betting state hold cards to rub; others just wait.
        if (Desk.Me.playState.playState > UserState.U_STATE_BET)
        {
            BtnRubPoker.Self.Show();
            UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitShowPoker);
        }
        else
        {
            UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitOtherShowPoker);
        }
    }
    /// <summary>
    /// 散亮牌
    /// </summary>
    public void G_SpreadShowPoker(byte playerIndex, byte pokerPattern, byte pokerPattern_jinHua, List<int> pokerValues)
    {
        // For the local player, the hand is put back in place and the commit and rub controls
        // close before the faces are shown.
        if (playerIndex == Desk.Me.PlayerIndex)
        {
            UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitOtherShowPoker);
            UIPoker.Self.ResetHandPokerPosition(playerIndex);
            UICommitPoker.Self.Hide();
            BtnRubPoker.Self.Hide();
        }
        UIPoker.Self.ShowPokerValue(playerIndex, pokerPattern, pokerPattern_jinHua, pokerValues, true, true, false, true);
    }
    /// <summary>
    /// 比拼亮牌
    /// </summary>
    public void G_ShowPokerSort(byte playerIndex = 255)
    {
        Debug.Log("G_ShowPokerSort");
        // 255 plays the whole stored list in sequence; any other index reveals just that player at
        // once.
        if (playerIndex == 255)
        {
            StartCoroutine(IE_ShowPokerSort(lsShowPokerSort));
        }
        else
        {
            byte pattern = UIPoker.Self.GetPattern(playerIndex);
            UIPoker.Self.TurnPoker(playerIndex);
            UIPoker.Self.ShowPokerPattern(playerIndex);
            playPatternSound(UIPoker.Self.GetPattern(playerIndex),
                             UIPoker.Self.GetPattern_JinHua(playerIndex), Desk.Players[playerIndex].Sex);
        }
    }
    /// <summary>
    /// 比拼动画
    /// </summary>
    /// <param name="lsSort"></param>
    /// <returns></returns>
    IEnumerator IE_ShowPokerSort(List<ShowPokerData> lsSort)
    {
        // Runs from the last entry down, one second apart; three entries reveal indices 2, 1 and 0
        // over about three seconds.
        for (int i = lsSort.Count - 1; i >= 0; i--)
        {
            Debug.Log("IE_ShowPokerSort:" + lsSort[i].playerIndex);
            UIPoker.Self.TurnPoker(lsSort[i].playerIndex);
            UIPoker.Self.ShowPokerPattern(lsSort[i].playerIndex);
            playPatternSound(UIPoker.Self.GetPattern(lsSort[i].playerIndex),
                             UIPoker.Self.GetPattern_JinHua(lsSort[i].playerIndex), Desk.Players[lsSort[i].playerIndex].Sex);
            yield return new WaitForSeconds(1);
        }
    }
    /// <summary>
    /// 游戏结算
    /// </summary>
    public IEnumerator G_GameEndCount(byte bankSiteId, byte timeCount, List<CountData> datas)
    {
        UITimeCount.Self.HideClock();
        if (curJushu < totalJushu)
        {
            UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitNext);
        }
        UICommitPoker.Self.Hide();
        UIGameTips.Self.HideAllPlayerTip(true);
        List<byte> winnerIndex = new List<byte>();
        List<byte> loserIndex = new List<byte>();

        // A non-banker sees the banker's cards turned here unless they were already shown.
        if (Desk.Me.PlayerIndex != bankerIndex && !GameModel.Self.hadShowBankerPoker)
        {
            G_ShowPokerSort(bankerIndex);
        }
        // The pause lets the banker reveal play before chips move.
        yield return new WaitForSeconds(1);
        for (int i = 0; i < datas.Count; i++)
        {
            UIChip.Self.SetFinalChip(datas[i].playerindex, datas[i].currcoin);
            // A wincoin of 0 lands in neither list.
            if (datas[i].wincoin > 0)
            {
                winnerIndex.Add(datas[i].playerindex);
            }
            else if (datas[i].wincoin < 0)
            {
                loserIndex.Add(datas[i].playerindex);
            }
        }
        SoundHelper.Self.PlaySound("flyGold", SoundType.deskSound);
        // Runs once, either after the chip animation or straight away when nobody won.
        Action callback = () =>
        {
            Debug.Log("结算动画的回调");
            GameMsg.Self.SendMsg_4_28();
            ///大结算不需要倒计时
            if (curJushu < totalJushu && !GameModel.Self.isGameOver)
            {
                UITimeCount.Self.RunClock(15);
                UIGameTips.Self.ShowCenterTip((int)NoticeType.WaitReady);
            }
            else
            {
                UIGameTips.Self.HideCenterTip();
            }
            // Set only here, after the chip animation, so state checks elsewhere see game over
            // only once the chips have landed.
            Desk.DeskState = DeskState.D_STATE_GAMEOVER;
            foreach (Player player in Desk.GetAllInGamePlayer())
            {
                player.playState.playState = UserState.U_STATE_OVER;
            }
            if (Desk.Me.playState.playState > UserState.U_STATE_READINESS)
            {
                G_ShowBeginBtn();
            }
            SoundHelper.Self.StopSound(SoundType.deskSound);
            CountData myCountData = null;
            for (int i = 0; i < datas.Count; i++)
            {
                ///更新输赢方式显示
                UIPoker.Self.SetPatternCoin(datas[i].playerindex, datas[i].winSanGong, datas[i].winJinHua);
                if (datas[i].playerindex == Desk.Me.PlayerIndex)
                {
                    myCountData = datas[i];
                }
            }
            if (myCountData != null)
            {
                Debug.Log("自己输赢的结果:" + myCountData.wincoin);
            }
            // With no own entry, as for a spectator, or a result of 0, the win sound plays.
            if (myCountData == null || myCountData.wincoin >= 0)
            {
                SoundHelper.Self.PlaySound("gameWin", SoundType.effectSound);
            }
            else
            {
                SoundHelper.Self.PlaySound("gameLose", SoundType.effectSound);
            }
            lsShowPokerSort.Clear();
        };
        // With no winners there is nothing to fly, so the callback runs directly.
        if (winnerIndex.Count > 0)
        {
            if (Desk.brankerType == BrankerType.DaHunZhan)
            {
                UIChip.Self.DaHunZhanFlyChip(winnerIndex, loserIndex, datas, callback);
            }
            else
            {
                // The rob-banker animation also needs the banker's site id to route chips.
                UIChip.Self.QiangZhuangFlyChip(winnerIndex, loserIndex, bankSiteId, datas, callback);
            }
        }
        else
        {
            callback();
        }
    }
    /// <summary>
    /// 重置状态
    /// </summary>
    public void G_Reset()
    {
        Debug.Log("重置");
        UITimeCount.Self.HideClock();
        // Clears cards, chips, the banker marker and its rate (255 meaning no seat), the rub view,
        // tips and every action button.
        UIPoker.Self.Init();
        UIChip.Self.Init();
        UIUserInfo.Self.HideBanker();
        UIUserInfo.Self.SetBankerRateVisiable(false, 255);
        UIRubPoker2.Self.Clear();
        UIGameTips.Self.HideAllPlayerTip(true);
        HideAllButton();
    }

    /// <summary>
    /// 显示开始按钮
    /// </summary>
    public void G_ShowBeginBtn()
    {
    }
    /// <summary>
    /// 隐藏所有操作按钮
    /// </summary>
    public void HideAllButton()
    {
        // Closes every action panel in one call, used by G_Reset and at the end of a reconnect.
        UIStart.Self.Hide();
        UIGetBanker.Self.Hide();
        UIGetBanker2.Self.Hide();
        UIBet.Self.HideBtn();
        UICommitPoker.Self.Hide();
        BtnRubPoker.Self.Hide();
    }

    /// <summary>
    /// Builds a clip path from the dialect flag, the sex (1 is male, anything else female) and a
    /// two-digit pattern number. For example, sg 12 becomes 13 and yields "…sgpx_13", and sg 0
    /// gives "…sgpx_01".
    /// </summary>
    public void playPatternSound(byte sg, byte jh, byte sex)
    {
        // Both pattern values are shifted up by one before forming clip names, so clip numbering
        // starts at 01. As bytes, an incoming 255 (no gold-flower pattern) wraps to 0 here.
        sg++;
        jh++;
        string sgName = string.Empty;
        string jhName = string.Empty;
        if (GameConfig.isPuTongHua)
        {
            if (sex == 1)
            {
                sgName = "pt_man/sg_man_pt_sgpx_";
                jhName = "pt_man/sg_man_pt_jhpx_";
            }
            else
            {
                sgName = "pt_woman/sg_woman_pt_sgpx_";
                jhName = "pt_woman/sg_woman_pt_jhpx_";
            }
        }
        else
        {
            if (sex == 1)
            {
                sgName = "hn_man/sg_man_hn_sgpx_";
                jhName = "hn_man/sg_man_hn_jhpx_";
            }
            else
            {
                sgName = "hn_woman/sg_woman_hn_sgpx_";
                jhName = "hn_woman/sg_woman_hn_jhpx_";
            }
        }
        // Numbers below 10 get a leading zero so each name ends in two digits.
        sgName += (sg < 10 ? "0" + sg : sg + "");
        jhName += (jh < 10 ? "0" + jh : jh + "");

        SoundHelper.Self.PlayOneShot(sgName, SoundType.playerSound, 0);
        // The second clip plays only for a gold-flower pattern on a JinHua table, half a second
        // later so it follows the first.
        if (jh != 0
            && Desk.playType == PlayType.JinHua)
        {
            MessageLogic.ActionLater(0.5f, () =>
            {
                SoundHelper.Self.PlayOneShot(jhName, SoundType.playerSound, 0);
            });
        }

    }
}
