using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Rounds at the table, the rival being a protocol client. The free-banker room of T16
/// plays two rounds to the final report; a look-at-cards room plays two and has its banker quit; a
/// fixed-banker room goes through a dropped connection and a dismiss vote.
/// </summary>
public partial class GameTests
{
    static Peer rival;
    static string freeRoomKey;

    /// <summary>
    /// Site to (win, score) of a 4_28 settlement.
    /// </summary>
    static Dictionary<byte, long[]> Settlement(MessageDate m)
    {
        Dictionary<byte, long[]> result = new Dictionary<byte, long[]>();
        m.ReadByte();
        m.ReadByte();
        int n = m.ReadByte();
        for (int i = 0; i < n; i++)
        {
            byte site = m.ReadByte();
            long win = m.ReadInt64();
            m.ReadInt32();
            m.ReadInt32();
            result[site] = new[] { win, m.ReadInt64() };
        }
        return result;
    }

    static string Signed(long value)
    {
        return (value >= 0 ? "+" : "") + value;
    }

    /// <summary>
    /// Seat index 1 is the first other player the table shows.
    /// </summary>
    void AssertScores(Dictionary<byte, long[]> scores)
    {
        long[] mine = scores[Desk.Me.Siteid];
        long[] his = scores[rival.Site];
        string seats = "Player0/PlayerInfo/CoinIcon/Label  label \"" + mine[1] + "\"";
        string hisSeat = "Player1/PlayerInfo/CoinIcon/Label  label \"" + his[1] + "\"";
        Assert.True(EngineHost.RunUntil(() =>
        {
            string shown = Run("show " + Table + "UI_UserInfo");
            return shown.Contains(seats) && shown.Contains(hisSeat);
        }, 10));
        string chips = WaitShow(Table + "UIChip/WinLose", "WinLose/Player1  label");
        Assert.Contains("WinLose/Player0  label \"" + Signed(mine[0]) + "\"", chips);
        Assert.Contains("WinLose/Player1  label \"" + Signed(his[0]) + "\"", chips);
        // Once the chips have flown, winner and loser alike keep their new totals.
        Assert.True(EngineHost.RunUntil(() => Desk.Me.m_Coin0 == mine[1] && Desk.GetPlayerByPlayerIndex(1).m_Coin0 == his[1], 10));
    }

    /// <summary>
    /// Waits for the reveal phase, then drags the three big cards apart on UIRubPoker2.
    /// </summary>
    static void RubCards()
    {
        WaitShow(Table + "BtnRubPoker", "BtnRubPoker  [click]");
        Run("click " + Table + "BtnRubPoker/BtnRubPoker");
        WaitShow(Table + "UIRubPoker2", "BtnClose");
        EngineHost.RunFor(1);
        Run("drag " + Table + "UIRubPoker2/Pokers/PokerBig1/PokerBig 600 0");
        Run("drag " + Table + "UIRubPoker2/Pokers/PokerBig2/PokerBig -600 0");
    }

    /// <summary>
    /// The game's own link drops when it comes back to the front (the game reconnects); waits
    /// until the server has seen it enter this table the given number of times.
    /// </summary>
    void Reconnect(int times)
    {
        string back = "enter game " + Desk.Me.Uid + " uid " + Desk.Me.Uid + " at table " + Desk.TableKey;
        Run("focus false");
        Run("focus true");
        Assert.True(EngineHost.RunUntil(() => ServerLogged(back) == times && MessageManage.IsConnected, 20));
        EngineHost.RunFor(1);
    }

    [Fact]
    public void T20_ReadyAndTheOwnersStartBeginTheRound()
    {
        // At the free-banker room of T16 the owner sat down after the rival; both are ready.
        freeRoomKey = Desk.TableKey;
        rival.Ready();
        Assert.Contains("BtnStart  sprite btn_game_blue  [click]", WaitShow(Table + "UIStart", "BtnStart  sprite btn_game_blue  [click]"));
        Run("click " + Table + "UIStart/BtnStart");
        Assert.Equal(1, rival.Expect(4, 10).ReadByte());
        Assert.Contains("TurnIdLabel/Label  label \"1/2\"", WaitShow(Table + "UITopInfo", "\"1/2\""));
    }

    [Fact]
    public void T21_TheOnlyBidderBecomesTheBanker()
    {
        Assert.Contains("BtnQiang  [click]", WaitShow(Table + "UIGetBanker", "BtnQiang"));
        Run("click " + Table + "UIGetBanker/BtnQiang");
        Assert.Equal(1, rival.Expect(4, 15, m => m.ReadByte() == Desk.Me.Siteid).ReadByte());
        rival.Bid(0);
        Assert.Equal(Desk.Me.Siteid, rival.Expect(4, 16).ReadByte());
        Assert.Contains("BankerBg  sprite BankerBg", WaitShow(Table + "UI_UserInfo/Player0", "BankerBg"));
        Assert.StartsWith("error", Run("show " + Table + "UIGetBanker"));
    }

    [Fact]
    public void T22_FlippedCardsAreShownAndTheSeatsShowTheSettlement()
    {
        rival.Expect(4, 17);
        rival.Bet(2);
        Assert.Contains("BtnTurnPoker  [click]", WaitShow(Table + "BtnRubPoker", "BtnTurnPoker"));
        Assert.Equal(3, Regex.Matches(Run("show " + Table + "UIPoker/Player0/Poker"), "paival  sprite num_").Count);
        Run("click " + Table + "BtnRubPoker/BtnTurnPoker");
        Run("click " + Table + "UICommitPoker/BtnCommitPoker");
        byte pattern = rival.Expect(4, 25, m => m.ReadByte() == Desk.Me.Siteid).ReadByte();
        rival.ShowCards();

        AssertScores(Settlement(rival.Expect(4, 28)));
        Assert.Contains("pattern_sanGong  sprite word_tx_point" + pattern, Run("show " + Table + "UIPoker/Player0/PatternType"));

        // A new balance for a player, as the server's player data brings it, shows at his seat.
        Player him = Desk.GetPlayerByPlayerIndex(1);
        long total = him.m_Coin0;
        him.m_Coin0 = total + 7;
        Assert.Contains("Player1/PlayerInfo/CoinIcon/Label  label \"" + (total + 7) + "\"", WaitShow(Table + "UI_UserInfo/Player1", "\"" + (total + 7) + "\""));
        him.m_Coin0 = total;
    }

    [Fact]
    public void T23_NextRoundTheOtherBankerTakesABetAndTheCardsAreRubbed()
    {
        Assert.Contains("BtnReady  [click]", WaitShow(Table + "UIStart", "BtnReady"));
        Run("click " + Table + "UIStart/BtnReady");
        rival.Ready();
        Assert.Equal(2, rival.Expect(4, 10).ReadByte());
        WaitShow(Table + "UIGetBanker", "BtnBuQiang");
        Run("click " + Table + "UIGetBanker/BtnBuQiang");
        rival.Bid(1);
        Assert.Equal(rival.Site, rival.Expect(4, 16).ReadByte());

        Assert.Contains("BtnBet1/Label  label \"2\"", WaitShow(Table + "UIBet", "BtnBet1/Label"));
        // The slider's far end, released, bets the largest amount offered.
        Run("press " + Table + "UIBet/Slider/Thumb");
        Run("type " + Table + "UIBet/Slider 1");
        Run("release " + Table + "UIBet/Slider/Thumb");
        Assert.Equal(5L, rival.Expect(4, 18, m => m.ReadByte() == Desk.Me.Siteid).ReadInt64());

        RubCards();
        Run("click " + Table + "UICommitPoker/BtnCommitPoker");
        rival.Expect(4, 25, m => m.ReadByte() == Desk.Me.Siteid);
        rival.ShowCards();
        AssertScores(Settlement(rival.Expect(4, 28)));
    }

    [Fact]
    public void T24_TheFinalReportIsSharedAndLeadsBackToTheHall()
    {
        MessageDate report = rival.Expect(4, 50, m => m.ReadByte() == 1);
        Assert.Equal(2, report.ReadInt32());
        Assert.Contains("BtnShowReport  [click]", WaitShow(Table + "UIStart", "BtnShowReport"));
        Run("click " + Table + "UIStart/BtnShowReport");
        string end = WaitShow("UIRoot/UIEndCount", "Item1/Score/Label");
        Assert.Contains("RoomNum/Label  label \"" + Desk.TableKey + "\"", end);
        Assert.Contains("Item0/Name/Label", end);

        Run("click UIRoot/UIEndCount/BtnShare");
        Assert.True(EngineHost.RunUntil(() => Reported("share_game.png"), 5));
        Run("click UIRoot/UIEndCount/BtnReturn");
        Assert.Contains("JoinDesk  [click]", WaitShow("UIRoot/UIHall", "JoinDesk"));
    }
}

public partial class GameTests
{
    /// <summary>
    /// The rival makes a room of these options and sits; the game joins it on the keypad and
    /// sits down; the rival gets ready and starts the first round. Returns the room's key.
    /// </summary>
    string PlayRivalsRoom(string arguments)
    {
        string key = rival.CreateRoom(HttpBase, arguments);
        rival.Join(key);
        Run("click UIRoot/UIHall/Center/JoinDesk");
        foreach (char digit in key)
        {
            Run("click UIRoot/UIJoinDesk/Num" + digit);
        }
        WaitShow(Table + "UI_UserInfo/Seat0", "Seat0");
        Run("click " + Table + "UI_UserInfo/Seat0");
        rival.Expect(3, 3, m => Seated(m).Contains(Desk.Me.Uid));
        rival.Ready();
        rival.Send(4, 9, m => m.WriteDate((byte)1));
        return key;
    }

    /// <summary>
    /// My third card on UIRubPoker, finished by that command (a drag that rubs it, or the flip);
    /// then my hand is shown and the round settles.
    /// </summary>
    void FinishTheThirdCard(string command)
    {
        WaitShow(Table + "BtnRubPoker", "BtnRubPoker  [click]");
        Run("click " + Table + "BtnRubPoker/BtnRubPoker");
        WaitShow(Table + "UIRubPoker/BtnClose/BtnClose", "BtnClose");
        EngineHost.RunFor(1);
        Run(command);
        Assert.Contains("BtnCommitPoker  [click]", WaitShow(Table + "UICommitPoker", "BtnCommitPoker"));
        Run("click " + Table + "UICommitPoker/BtnCommitPoker");
        rival.Expect(4, 25, m => m.ReadByte() == Desk.Me.Siteid);
        rival.ShowCards();
        AssertScores(Settlement(rival.Expect(4, 28)));
    }

    [Fact]
    public void T25_LookAtCardsBankerBidsAMultiplierAndRubsTheThirdCard()
    {
        PlayRivalsRoom("0#1#3#2#1#3");
        rival.Expect(4, 10);

        // Two cards come open first, then the bid of a multiplier up to 4.
        Assert.Contains("BtnQiang4  [click]", WaitShow(Table + "UIGetBanker2", "BtnQiang4"));
        Assert.Equal(2, Regex.Matches(Run("show " + Table + "UIPoker/Player0/Poker"), "paival  sprite num_").Count);
        Run("click " + Table + "UIGetBanker2/BtnQiang2");
        Assert.Equal(2, rival.Expect(4, 15, m => m.ReadByte() == Desk.Me.Siteid).ReadByte());
        rival.Bid(0);
        Assert.Equal(Desk.Me.Siteid, rival.Expect(4, 16).ReadByte());
        rival.Expect(4, 17);
        rival.Bet(1);

        // The third card is rubbed up on UIRubPoker.
        FinishTheThirdCard("drag " + Table + "UIRubPoker/Rub/RubPoker 0 300");
    }

    [Fact]
    public void T26_TheBankerBackInTheBetPhaseGetsNoBetsAndTheFlipTurnsTheRubbedCard()
    {
        Assert.Contains("BtnReady  [click]", WaitShow(Table + "UIStart", "BtnReady"));
        Run("click " + Table + "UIStart/BtnReady");
        rival.Ready();
        rival.Expect(4, 10);
        WaitShow(Table + "UIGetBanker2", "BtnQiang1");
        Run("click " + Table + "UIGetBanker2/BtnQiang1");
        rival.Bid(0);
        Assert.Equal(Desk.Me.Siteid, rival.Expect(4, 16).ReadByte());
        rival.Expect(4, 17);

        // The banker's link drops in the bet phase; back at the table he waits for the bets, with
        // nothing to bet himself.
        string tip = WaitShow(Table + "UIGameTips/Bg", "label");
        Reconnect(1);
        Assert.Equal(tip, Run("show " + Table + "UIGameTips/Bg"));
        Assert.StartsWith("error", Run("show " + Table + "UIBet"));
        rival.Bet(1);

        // The third card is turned over at once.
        FinishTheThirdCard("click " + Table + "UIRubPoker/BtnTurnOne");
    }

    [Fact]
    public void T27_TheBankerQuitsAndTheRoomEndsWithItsReport()
    {
        Assert.Contains("BtnEndBanker  [click]", WaitShow(Table + "UIStart", "BtnEndBanker"));
        Run("click " + Table + "UIStart/BtnEndBanker");
        WaitShow("UIRoot/UIMsgBox", "下庄");
        Run("click UIRoot/UIMsgBox/BtnConfirm");
        Assert.Equal(3, rival.Expect(3, 72).ReadByte());
        Assert.Contains("已确定下庄", WaitShow("UIRoot/UIMsgBox", "已确定下庄"));
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");
        rival.Expect(4, 50, m => m.ReadByte() == 1);
        WaitShow(Table + "UIStart", "BtnBackToHall");
        Run("click " + Table + "UIStart/BtnBackToHall");
        Assert.Contains("JoinDesk  [click]", WaitShow("UIRoot/UIHall", "JoinDesk"));
    }

    [Fact]
    public void T28_DroppedConnectionsComeBackToTheTableAsItWas()
    {
        PlayRivalsRoom("0#1#2#2#1#0");
        rival.Expect(4, 17);
        Assert.Contains("BtnBet0  [click]", WaitShow(Table + "UIBet", "BtnBet0"));

        // The game's link drops in the bet phase: back at the table it still bets.
        Reconnect(1);
        Assert.Contains("BtnBet0  [click]", WaitShow(Table + "UIBet", "BtnBet0"));
        // The slider's middle, confirmed, bets the middle amount.
        Run("type " + Table + "UIBet/Slider 0.5");
        Run("click " + Table + "UIBet/BtnConfirm");
        Assert.Equal(3L, rival.Expect(4, 18, m => m.ReadByte() == Desk.Me.Siteid).ReadInt64());
        rival.Expect(4, 22);
        string table = WaitShow(Table + "UIPoker/Player0", "Poker2/paival");

        // The rival's link drops: his seat is marked, until he is back.
        byte site = rival.Site;
        rival.Dispose();
        Assert.Contains("Disconnect/Player1  sprite offline", WaitShow(Table + "UIDisconnection", "offline"));
        rival = new Peer(game.Server.TcpPort, "rival");
        rival.Site = site;
        Assert.True(WaitGone(Table + "UIDisconnection", "offline"));

        // Again after the deal; the table is rebuilt.
        Reconnect(2);
        Assert.Equal(table, WaitShow(Table + "UIPoker/Player0", table));
        Assert.Contains("BetPosition/Player0/Bg/Label  label \"3\"", WaitShow(Table + "UIChip/BetPosition", "Player0/Bg/Label"));
        Assert.Contains("TurnIdLabel/Label  label \"1/2\"", Run("show " + Table + "UITopInfo"));
    }

    [Fact]
    public void T29_DismissVoteRefusedThenAgreedEndsTheRoom()
    {
        MenuClick("BtnDismiss");
        Assert.Equal(0, rival.Expect(3, 72).ReadByte());
        Assert.Contains("Player0/OptAgree", WaitShow(Table + "UIDismiss", "OptAgree"));
        rival.Send(3, 73, m => m.WriteDate((byte)0));
        Assert.Contains("拒绝解散", WaitShow("UIRoot/UIMsgBox", "拒绝解散"));
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");
        Assert.StartsWith("error", Run("show " + Table + "UIDismiss"));

        rival.Send(3, 72, m => m.WriteDate((byte)1));
        Assert.Contains("BtnAgree  [click]", WaitShow(Table + "UIDismiss", "BtnAgree"));
        Run("click " + Table + "UIDismiss/BtnAgree");
        Assert.Contains("提议通过", WaitShow("UIRoot/UIMsgBox", "提议通过"));
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");
        // The round under way is dropped; with no round finished there is no report to show.
        Assert.Equal(0, rival.Expect(4, 50, m => m.ReadByte() == 1).ReadInt32());
        Assert.DoesNotContain("BtnShowReport", WaitShow(Table + "UIStart", "BtnBackToHall"));
        Run("click " + Table + "UIStart/BtnBackToHall");
        Assert.Contains("JoinDesk  [click]", WaitShow("UIRoot/UIHall", "JoinDesk"));
    }
}
