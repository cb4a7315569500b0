/*
 * Walks one account through the room lifecycle by clicking UI paths through Run and waiting on the
 * text they show. The tests share static state: T11 stores roomKey, which T12 and T13 read, and
 * T16 leaves a seated Peer in rival. Peers join over the server's TCP port to check what other
 * players see, and Seated decodes the 3_3 seat lists they receive. MenuClick, OpenCreateDesk and
 * ShownKey wrap the clicks and the key lookup that the room tests repeat.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Create a room, invite, join by number, watch, sit down, leave, the room list.
/// </summary>
public partial class GameTests
{
    const string Table = "UIRoot/Game/";
    /// <summary>
    /// Set only by T11, so T12 and T13 rely on that test having run before them.
    /// </summary>
    static string roomKey;

    static void MenuClick(string item)
    {
        // BtnMenu is clicked first, so the item under Menu is clicked only after the menu button.
        Run("click " + Table + "UIMenu/BtnMenu");
        Run("click " + Table + "UIMenu/Menu/" + item);
    }

    /// <summary>
    /// Opens the create-room panel with the server's options and clicks the given toggles.
    /// </summary>
    static void OpenCreateDesk(params string[] toggles)
    {
        Run("click UIRoot/UIHall/Center/CreatDesk");
        // The options are there once the server's configuration has filled the prices.
        WaitShow("UIRoot/UICreateDesk", "PayType/Item0/Label/value");
        foreach (string toggle in toggles)
        {
            Run("click UIRoot/UICreateDesk/Center/" + toggle);
        }
        Run("click UIRoot/UICreateDesk/BtnCreat");
    }

    static string ShownKey()
    {
        string top = WaitShow(Table + "UITopInfo/Left/DeskIdLabel", "label");
        // Takes the first quoted run of exactly six digits from the label dump. A label line
        // "123456" gives 123456, and if nothing matches, Groups[1].Value is an empty string.
        return Regex.Match(top, "\"(\\d{6})\"").Groups[1].Value;
    }

    [Fact]
    public void T10_RoomTheDiamondsDoNotCoverOpensTheShop()
    {
        // 10 rounds cost 6 diamonds; the account has 5.
        OpenCreateDesk("Jushu/Item1");
        Assert.Contains("钻石不足", WaitShow("UIRoot/UIMsgBox", "钻石不足"));
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");
        Assert.Contains("UIRoot/UIShop/BtnClose", WaitShow("UIRoot/UIShop", "BtnClose"));
        Run("click UIRoot/UIShop/BtnClose");
        // A show of an inactive object answers with an error, so this proves the create panel
        // closed when the shop took over.
        Assert.StartsWith("error", Run("show UIRoot/UICreateDesk"));
    }

    [Fact]
    public void T11_CreatedRoomOpensTheTableWithItsKeyAndRules()
    {
        OpenCreateDesk("Jushu/Item0");
        roomKey = ShownKey();
        Assert.Matches("^\\d{6}$", roomKey);
        // The server's default pay type (owner pays) was selected: its diamonds and pay type are sent.
        Assert.Equal(1, ServerLogged("room " + roomKey + " created by " + Desk.Me.Uid + ": 0#1#2#2#1#0"));
        string top = Run("show " + Table + "UITopInfo");
        Assert.Contains("BrankerTypeLabel/Label  label \"固定庄家\"", top);
        Assert.Contains("PlayTypeLabel/Label  label \"三公\"", top);
        Assert.Contains("TurnIdLabel/Label  label \"0/2\"", top);
        Assert.Contains("UIPatternTip2/Difen  label \"底分：1/2\"", Run("show " + Table + "UIPatternTip2"));
        // The owner of a fixed-banker room sits down by himself.
        Assert.Contains("Player0/PlayerInfo/Name", WaitShow(Table + "UI_UserInfo", "Player0/PlayerInfo/Name"));
        Assert.StartsWith("error", Run("show UIRoot/UIHall"));
    }

    [Fact]
    public void T12_InviteFromTheRoomSharesThroughThePhone()
    {
        Run("click " + Table + "UIStart/BtnShare");
        // Both the share event and the key must show up in the reports within the wait.
        Assert.True(EngineHost.RunUntil(() => Reported("phone: share 0") && Reported(roomKey), 5));
    }

    [Fact]
    public void T13_PlayerJoiningByNumberIsShownAndHisSeatEmptiesWhenHeLeaves()
    {
        using (Peer peer = new Peer(game.Server.TcpPort, "peer13"))
        {
            peer.Join(roomKey);
            string nick = peer.ShownNick;
            Assert.Contains(nick, WaitShow(Table + "UI_UserInfo", nick));
            // The peer waits for a 3_3 seat list and checks that the owner's uid is among the
            // seated, which it is since the owner sat down on creating the room.
            peer.Expect(3, 3, m => Seated(m).Contains(Desk.Me.Uid));

            peer.Leave();
            Assert.True(WaitGone(Table + "UI_UserInfo", nick));
        }
    }

    [Fact]
    public void T14_OwnerDismissesHisRoomBeforeTheFirstRound()
    {
        MenuClick("BtnDismiss");
        Assert.Contains("解散", WaitShow("UIRoot/UIMsgBox", "解散"));
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");
        Assert.Contains("JoinDesk  [click]", WaitShow("UIRoot/UIHall", "JoinDesk"));
        Assert.StartsWith("error", Run("show UIRoot/Game"));
    }

    [Fact]
    public void T15_JoinByNumberRefusesAWrongNumberThenEntersAsSpectator()
    {
        using (Peer peer = new Peer(game.Server.TcpPort, "peer15"))
        {
            string key = peer.CreateRoom(HttpBase, "0#1#2#2#1#2");
            peer.Join(key);

            Run("click UIRoot/UIHall/Center/JoinDesk");
            // Six zeros fill the number, and the join is attempted without any confirm click, as
            // the error then shows.
            for (int i = 0; i < 6; i++)
            {
                Run("click UIRoot/UIJoinDesk/Num0");
            }
            Assert.Contains("房间号不存在", WaitShow("UIRoot/UIJoinDesk/errorLabel", "房间号不存在"));

            // Reset clears the wrong number, and Num9 followed by Delete tests that Delete removes
            // a digit. If it did not, the 9 would take the first place and the key typed next
            // would not match ShownKey.
            Run("click UIRoot/UIJoinDesk/Reset");
            Run("click UIRoot/UIJoinDesk/Num9");
            Run("click UIRoot/UIJoinDesk/Delete");
            foreach (char digit in key)
            {
                Run("click UIRoot/UIJoinDesk/Num" + digit);
            }
            Assert.Equal(key, ShownKey());
            Assert.Contains(peer.ShownNick, WaitShow(Table + "UI_UserInfo", peer.ShownNick));
            // A clickable empty Seat0 shows the player came in watching rather than seated.
            Assert.Contains("UI_UserInfo/Seat0  [click]", Run("show " + Table + "UI_UserInfo/Seat0"));

            // Sit down, then leave by the menu.
            Run("click " + Table + "UI_UserInfo/Seat0");
            peer.Expect(3, 3, m => Seated(m).Contains(Desk.Me.Uid));
            Assert.Contains("Player0/PlayerInfo/Name", WaitShow(Table + "UI_UserInfo/Player0", "Name"));
            MenuClick("BtnLeave");
            Assert.Contains("JoinDesk  [click]", WaitShow("UIRoot/UIHall", "JoinDesk"));
            // The peer's next 3_3 list must no longer hold the owner's uid after he leaves.
            peer.Expect(3, 3, m => !Seated(m).Contains(Desk.Me.Uid));
        }
    }

    [Fact]
    public void T16_RoomListKeepsRefreshingAndEntersTheRoom()
    {
        // A room of free banker choice: the owner watches until he sits.
        OpenCreateDesk("Jushu/Item0", "BankerType/Item1");
        string key = ShownKey();
        MenuClick("BtnLeave");
        string row = "UIRoot/UIHall/Center/RoomList/ScrollView/Grid/roomItem(Clone)";
        Assert.Contains(key, WaitShow(row, key));

        // With a room in it, the list is asked for again every 15 seconds.
        EngineHost.RunFor(2);
        // The count is taken after 2, and after 11 more, 13 in all and under the 15-second
        // interval, no new request may appear. Within a further 10 the next refresh must arrive.
        int lists = ServerLogged("/api/games/tableList");
        EngineHost.RunFor(11);
        Assert.Equal(lists, ServerLogged("/api/games/tableList"));
        Assert.True(EngineHost.RunUntil(() => ServerLogged("/api/games/tableList") > lists, 10));

        Run("click " + row);
        Assert.Equal(key, ShownKey());
        // The rival sits first, the owner after him.
        rival = new Peer(game.Server.TcpPort, "rival");
        // rival stays open after this test, since later tests bind its uid as an agent.
        rival.Join(key);
        Run("click " + Table + "UI_UserInfo/Seat0");
        Assert.Contains("Player0/PlayerInfo/Name", WaitShow(Table + "UI_UserInfo/Player0", "Name"));
    }

    /// <summary>
    /// The uids of a 3_3 seat list.
    /// </summary>
    static System.Collections.Generic.List<int> Seated(MessageDate m)
    {
        System.Collections.Generic.List<int> uids = new System.Collections.Generic.List<int>();
        // Skips three leading bytes, then reads the entry count from the fourth.
        m.ReadByte();
        m.ReadByte();
        m.ReadByte();
        int n = m.ReadByte();
        for (int i = 0; i < n; i++)
        {
            m.ReadByte();
            uids.Add(m.ReadInt32());
            // Each entry is a byte, an int32 uid and then 98 bytes skipped in one read
            // (32+4+8+1+4+4+4+4+36+1). A change in the entry layout would shift every uid after
            // the first.
            m.ReadUTf8String(32 + 4 + 8 + 1 + 4 + 4 + 4 + 4 + 36 + 1);
        }
        return uids;
    }
}
