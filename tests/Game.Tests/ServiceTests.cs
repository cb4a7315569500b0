/*
 * Checks the hall services against the state the room tests leave: the records of the room in
 * freeRoomKey, the rival Peer used as an agent, and the server and phone logs counted through
 * ServerLogged and Reported. RecordRow turns a shown records list into the path of one room's row,
 * which the record tests then click for share, details and replay. T41 reads the record keys from
 * the HTTP API, so the lookup tool gets the same values the records list shows. Log counts are
 * taken before an action and compared after it, so earlier lines cannot satisfy a wait.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Records (their share and replay), the record lookup tool, mail, shop, agent, share
/// and the log window, in the hall after the rooms played above.
/// </summary>
public partial class GameTests
{
    /// <summary>
    /// The path of the record row of that room in a show of the records list.
    /// </summary>
    static string RecordRow(string shown, string key)
    {
        // Captures the path before /header/RoomNo/Label for the line whose label equals key, or
        // returns an empty string when no row holds it. The key is placed into the pattern
        // unescaped, which works for digit keys.
        return Regex.Match(shown, "(\\S*)/header/RoomNo/Label  label \"" + key + "\"").Groups[1].Value;
    }

    [Fact]
    public void T40_RecordsListTheRoomsPlayedWithTheirRoundsAndCards()
    {
        // The owner leaves the chat room of T30 by dismissing it before any round.
        MenuClick("BtnDismiss");
        WaitShow("UIRoot/UIMsgBox", "解散");
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");
        // The hall's JoinDesk must be back before the top menus are clicked.
        WaitShow("UIRoot/UIHall", "JoinDesk");

        Run("click " + Top + "menus/BtnRecord");
        string row = RecordRow(WaitShow("UIRoot/UIReport", freeRoomKey), freeRoomKey);
        string record = Run("show " + row);
        Assert.Contains("TurnNum/Label  label \"2\"", record);
        Assert.Contains("BrankerType  label \"自由抢庄\"", record);
        // The uid of the account itself is expected in the first player slot of the record.
        Assert.Contains("Item0/ID/Label  label \"" + Desk.Me.Uid + "\"", record);
        // The winner's total (a loss is drawn in another font) is the one in his column of the details.
        Match winner = Regex.Match(record, "/Name/Label  label \"([^\"]*)\"\n\\S*/Score/Label  label \"(\\+\\d+)\"");

        // Sharing a record shares its report and leaves the records list.
        Run("click " + row + "/header/Share");
        // The share must report its image, while the end-count view stays closed and the records
        // list stays open.
        Assert.True(EngineHost.RunUntil(() => Reported("share_record.png"), 5));
        Assert.StartsWith("error", Run("show UIRoot/UIEndCount"));
        Assert.Contains(freeRoomKey, Run("show UIRoot/UIReport/ScrollView"));

        Run("click " + row + "/header/Detail");
        string details = WaitShow("UIRoot/UIReport/Details", "第2局");
        Assert.Contains("第1局", details);
        // winner pairs a Name label with the Score label on the next line when the score is
        // +digits. This looks up that name's playerN column in the details header, and the Total
        // of the same column must show the same score; a winner in player1 with "+12" expects
        // Total/player1 "+12".
        string column = Regex.Match(details, "Top/player(\\d)  label \"" + Regex.Escape(winner.Groups[1].Value)).Groups[1].Value;
        Assert.Contains("Total/player" + column + "  label \"" + winner.Groups[2].Value + "\"", details);

        Run("click UIRoot/UIReport/Details/ScrollView/Grid/Item(Clone)#1/BtnDetail");
        string round = WaitShow("UIRoot/UIReport/Details/ScrollView/Grid/Item(Clone)#1/Detail", "pattern_sanGong");
        Assert.Contains("Player0/Bet/Label", round);
        Assert.Contains("Player1/PatternType/pattern/pattern_sanGong  sprite word_tx_point", round);
        // The details closed while the row closes, then opened again: the row still opens.
        Run("click UIRoot/UIReport/Details/ScrollView/Grid/Item(Clone)#1/BtnDetail");
        Run("click UIRoot/UIReport/BtnClose");
        Run("click " + row + "/header/Detail");
        WaitShow("UIRoot/UIReport/Details", "第2局");
        Run("click UIRoot/UIReport/Details/ScrollView/Grid/Item(Clone)#1/BtnDetail");
        // The reopened row must show the very same dump as the first opening.
        Assert.Equal(round, WaitShow("UIRoot/UIReport/Details/ScrollView/Grid/Item(Clone)#1/Detail", "pattern_sanGong"));

        // Its replay shows the round at the table: my cards and pattern, the scores.
        Run("click UIRoot/UIReport/Details/ScrollView/Grid/Item(Clone)#1/Replay");
        string table = WaitShow(Table, "pattern_sanGong");
        string pattern = Regex.Match(round, "Player0/PatternType/pattern/pattern_sanGong  sprite (\\S+)").Groups[1].Value;
        Assert.Contains("UIPoker/Player0/PatternType/pattern/pattern_sanGong  sprite " + pattern, table);
        // Assert.Equal compares the two card sequences element by element, so the replay must show
        // the same cards in the same order as the round details.
        Assert.Equal(Regex.Matches(round, "Detail/Player0/Pokers/Poker\\d/paival  sprite (\\S+)").Select(m => m.Groups[1].Value),
            Regex.Matches(table, "UIPoker/Player0/Poker/Poker\\d/paival  sprite (\\S+)").Select(m => m.Groups[1].Value));
        Assert.Contains("UIChip/WinLose/Player0  label", table);
        Run("click UIRoot/GameRecordDetail/BtnClose");
        Assert.Contains("JoinDesk  [click]", WaitShow("UIRoot/UIHall", "JoinDesk"));
        // Closing the replay goes back to the hall with the records list closed.
        Assert.StartsWith("error", Run("show UIRoot/UIReport"));
    }

    [Fact]
    public void T41_RecordLookupToolShowsWhatItsFieldsName()
    {
        string offlineKey, firstRound;
        using (HttpClient http = new HttpClient())
        {
            string json = http.GetStringAsync(HttpBase + "/Poker/Sangong/getCombatRecord?uid=" + Desk.Me.Uid + "&page=1&size=5").Result;
            LitJson.JsonData records = LitJson.JsonMapper.ToObject(json)["data"];
            // First throws if no record on the first page of five has this room's tabkey, so the
            // room must be among the five listed.
            offlineKey = Enumerable.Range(0, records.Count).Select(i => records[i])
                .First(r => r["tabkey"].ToString() == freeRoomKey)["offlinekey"].ToString();
            json = http.GetStringAsync(HttpBase + "/Poker/Niuniu/getCombatDetail?offlinekey=" + offlineKey).Result;
            // senum of the first detail entry serves as the round id for the lookup before any
            // room's rounds were loaded.
            firstRound = LitJson.JsonMapper.ToObject(json)["data"][0]["senum"].ToString();
        }

        Run("set DebugCheckRecord uid " + Desk.Me.Uid);
        Run("gui Check Uid");
        Assert.NotEqual("", RecordRow(WaitShow("UIRoot/UIReportDebug", freeRoomKey), freeRoomKey));

        // A round looked up before any room's rounds were loaded.
        Run("set DebugCheckRecord roundId " + firstRound);
        Run("gui Check roundId");
        Assert.Contains("pattern_sanGong  sprite word_tx_point", WaitShow("UIRoot/UIReportDebug/Details", "pattern_sanGong"));
        Run("gui Clear offline key");

        Run("set DebugCheckRecord offlineKey " + offlineKey);
        Run("gui Check offline key");
        string details = WaitShow("UIRoot/UIReportDebug/Details", "第2局");
        // The number in brackets after the first round's label is kept for the last roundId
        // lookup.
        string juhao = Regex.Match(details, "第1局\\((\\d+)\\)").Groups[1].Value;
        // The tool closed while a row opens, then opened again: the row still opens.
        Run("click UIRoot/UIReportDebug/Details/ScrollView/Grid/Item(Clone)#1/BtnDetail");
        Run("gui Clear offline key");
        Run("gui Check offline key");
        WaitShow("UIRoot/UIReportDebug/Details", "第2局");
        Run("click UIRoot/UIReportDebug/Details/ScrollView/Grid/Item(Clone)#1/BtnDetail");
        Assert.Contains("pattern_sanGong", WaitShow("UIRoot/UIReportDebug/Details/ScrollView/Grid/Item(Clone)#1/Detail", "pattern_sanGong"));

        // The bracketed number from the first row's Jushu label must come back as the Juhao shown
        // at the table during replay.
        string first = Regex.Match(details, "Item\\(Clone\\)#1/Jushu  label \"[^(]*\\((\\d+)\\)").Groups[1].Value;
        Run("click UIRoot/UIReportDebug/Details/ScrollView/Grid/Item(Clone)#1/Replay");
        Assert.Contains("Juhao  label \"" + first + "\"", WaitShow(Table + "UITopInfo/Right", first));
        Run("click UIRoot/GameRecordDetail/BtnClose");
        // A round the server does not know.
        GameRecordDetail.Self.ShowRecordDetail("1");
        // Id "1" makes the detail request fail, which raises the failure tip.
        Assert.Contains("获取详情失败", WaitShow("UIRoot/UITip", "获取详情失败"));
        Run("click UIRoot/GameRecordDetail/BtnClose");

        Run("set DebugCheckRecord roundId " + juhao);
        Run("gui Check roundId");
        Assert.Contains("pattern_sanGong  sprite word_tx_point", WaitShow("UIRoot/UIReportDebug/Details", "pattern_sanGong"));
        Run("gui Clear offline key");
        Run("click UIRoot/UIReportDebug/BtnClose");
        Assert.StartsWith("error", Run("show UIRoot/UIReportDebug"));
    }

    [Fact]
    public void T42_MailShowsTheSystemMessage()
    {
        Run("click " + Top + "menus/BtnMessage");
        string mail = WaitShow("UIRoot/UIMail", "MsgItem/content");
        Assert.Contains("MsgItem/title  label", mail);
        // The date is expected to begin with the current year and a dash.
        Assert.Contains("MsgItem/time  label \"" + System.DateTime.Now.Year + "-", mail);
        Run("click UIRoot/UIMail/BtnClose");
    }

    [Fact]
    public void T43_BuyingBindsAnAgentAndThePhoneAnswersNotPaid()
    {
        Run("click " + Top + "userInfo/kuang");
        string item = "UIRoot/UIShop/Content1/ScrollView/Grid/Item1(Clone)#1";
        Assert.Contains("Price  label", WaitShow(item, "Price"));
        Run("click " + item + "/Button");

        // No agent yet: the purchase asks to bind one first.
        Assert.Contains("BindButton  [click]", WaitShow("UIRoot/UIBindAgent", "BindButton"));
        Run("click UIRoot/UIBindAgent/Content1/BindButton");
        Run("type UIRoot/UIBindAgent2/Center/Input 99999");
        Run("click UIRoot/UIBindAgent2/BtnBind");
        Assert.Contains("未查询到", WaitShow("UIRoot/UIBindAgent2/Center/errorLabel", "未查询到"));
        Run("type UIRoot/UIBindAgent2/Center/Input " + rival.Uid);
        // The 2_109 count is taken just before binding, so only a message received after the bind
        // can raise it.
        int balances = ServerLogged("<- " + Desk.Me.Uid + " 2_109");
        Run("click UIRoot/UIBindAgent2/BtnBind");

        Assert.True(EngineHost.RunUntil(() => Reported("not paid"), 10));
        Assert.True(EngineHost.RunUntil(() => ServerLogged("<- " + Desk.Me.Uid + " 2_109") > balances, 10));
        Assert.StartsWith("error", Run("show UILoading"));
        // The bound agent id must equal the rival's uid once the bind has finished.
        Assert.Equal(rival.Uid, MessageLogic.MyGameInfo.agentId);
    }

    [Fact]
    public void T44_AgentPanelShowsTheBoundAgent()
    {
        Run("click " + Top + "menus/BtnDaili");
        Assert.Contains("LabelBinded/Label  label \"" + rival.Uid + "\"", WaitShow("UIRoot/UIAgent", "LabelBinded"));
        Run("click UIRoot/UIAgent/backBtn");
    }

    [Fact]
    public void T45_HallShareGoesToFriendsAndMoments()
    {
        Run("click " + Top + "menus/BtnShare");
        Run("click UIRoot/UIShare/WeChatFriends");
        // Friends share with 0 and moments share with 1, and both carry a text that starts with
        // the game's title.
        Assert.True(EngineHost.RunUntil(() => Reported("phone: share 0 {\"text\":\"激情三公"), 5));
        Run("click " + Top + "menus/BtnShare");
        Run("click UIRoot/UIShare/WeChatMoments");
        Assert.True(EngineHost.RunUntil(() => Reported("phone: share 1 {\"text\":\"激情三公"), 5));
    }

    [Fact]
    public void T46_LogWindowSavesTheLogAndErrorsAreUploaded()
    {
        Run("key Ctrl+Alt+L");
        // The path after the label in the message box is read and opened, and the log file there
        // must hold at least one line.
        string saved = Regex.Match(WaitShow("UIRoot/UIMsgBox", "日记已经保存"), "目录: (\\S+)").Groups[1].Value;
        Assert.NotEmpty(File.ReadAllLines(saved));
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");

        int uploads = ServerLogged("/Poker/Game/errorMsg");
        // UnityEngine's Debug.LogError must cause one more upload to the error endpoint within the
        // wait.
        Debug.LogError("test error");
        Assert.True(EngineHost.RunUntil(() => ServerLogged("/Poker/Game/errorMsg") > uploads, 5));
    }
}
