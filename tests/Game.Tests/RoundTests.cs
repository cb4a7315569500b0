using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 6: rounds at the table, the rival being a protocol client. The free-banker room of T16
/// plays two rounds to the final report; a look-at-cards room has its banker quit; a fixed-banker
/// room goes through a dropped connection and a dismiss vote.
/// </summary>
public partial class GameTests
{
    static Peer rival;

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
        string seats = WaitShow(Table + "UI_UserInfo", "CoinIcon/Label  label \"" + mine[1] + "\"");
        Assert.Contains("Player0/PlayerInfo/CoinIcon/Label  label \"" + mine[1] + "\"", seats);
        Assert.Contains("Player1/PlayerInfo/CoinIcon/Label  label \"" + his[1] + "\"", seats);
        string chips = WaitShow(Table + "UIChip/WinLose", "WinLose/Player1  label");
        Assert.Contains("WinLose/Player0  label \"" + Signed(mine[0]) + "\"", chips);
        Assert.Contains("WinLose/Player1  label \"" + Signed(his[0]) + "\"", chips);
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

    [Fact]
    public void T20_ReadyAndTheOwnersStartBeginTheRound()
    {
        // The owner of the free-banker room of T16 sits at it; the rival joins and gets ready.
        rival = new Peer(game.Server.TcpPort, "rival");
        rival.Join(Desk.TableKey);
        rival.Ready();
        WaitShow(Table + "UIStart", "BtnStart  sprite btn_game_blue  [click]");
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
        Run("click " + Table + "UIBet/BtnBet1");
        Assert.Equal(2L, rival.Expect(4, 18, m => m.ReadByte() == Desk.Me.Siteid).ReadInt64());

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
