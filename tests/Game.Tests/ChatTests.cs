/*
 * Tests chat at a two-player table in both directions: each test clicks the table UI and reads the
 * frame the rival received, then has the rival send the same kind back and checks that it is drawn
 * at the rival's seat. ChatFromMe finds the rival's next 3/10 message from this client of a given
 * kind and reads its fields in order, leaving the message positioned just after the item so voice
 * can read on. Only T30 opens a table; the later tests use the one it leaves, with the rival
 * seated. T34 checks that the in-game settings write PlayerPrefs and repaint the table.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Phrases, emoji, the scrolling chat line, props and voice at a table of two.
/// </summary>
public partial class GameTests
{
    /// <summary>
    /// The next 3_10 of this type2 from me that reached the rival, read up to its item.
    /// </summary>
    static MessageDate ChatFromMe(int type2, out int item, out int toUid)
    {
        // i starts at -1, so an item never read shows as -1. to and i are captured and overwritten
        // for every message the predicate reads, so they end with the fields of the last message
        // examined.
        int i = -1, to = 0;
        MessageDate found = rival.Expect(3, 10, m =>
        {
            // Every examined message is read in body order whether or not it matches: a skipped
            // byte, the kind byte, another skipped byte, then the sender uid, the target uid and
            // the item.
            m.ReadByte();
            int t2 = m.ReadByte();
            m.ReadByte();
            int from = m.ReadInt32();
            to = m.ReadInt32();
            i = m.ReadInt32();
            return t2 == type2 && from == Desk.Me.Uid;
        });
        item = i;
        toUid = to;
        return found;
    }

    [Fact]
    public void T30_PhrasesAndEmojiShowAtTheSendersSeat()
    {
        OpenCreateDesk("Jushu/Item0", "BankerType/Item0");
        rival.Join(ShownKey());
        WaitShow(Table + "UI_UserInfo/Player1", rival.ShownNick);

        Run("click " + Table + "UIChat2/ChatRoot/ChatButton");
        // The regex captures the quoted label of phrase row 2 from the show output, so the bubble
        // check below works whatever text that phrase has.
        string phrase = Regex.Match(WaitShow(Table + "UIChat2/Window", "DragContent/2/Text"), "DragContent/2/Text  label \"([^\"]*)\"").Groups[1].Value;
        Run("click " + Table + "UIChat2/Window/QuickText/DragContent/2/Text");
        int item, to;
        // Kind 3 is matched, and the item read must be 2, the index of the row that was clicked.
        ChatFromMe(3, out item, out to);
        Assert.Equal(2, item);
        Assert.Contains("QuickText0/bg/Text  label \"" + phrase + "\"", WaitShow(Table + "UIChat2/QuickText0", phrase));

        rival.Chat(3, 5);
        // Only that the rival's bubble has a label is checked; the text of its phrase 5 is not
        // compared.
        Assert.Contains("QuickText1/bg/Text  label", WaitShow(Table + "UIChat2/QuickText1", "Text  label"));

        // The older phrase panel lists all thirteen phrases; one sent shows in the sender's bubble.
        Run("click " + Table + "UIChat/BtnChat");
        // Waiting for clone #13 makes sure the whole list is built before the last row is read and
        // clicked.
        string items = WaitShow(Table + "UIChat/PanelTip", "ChatItem(Clone)#13");
        string last = Regex.Match(items, "ChatItem\\(Clone\\)#13/Label  label \"([^\"]*)\"").Groups[1].Value;
        Run("click " + Table + "UIChat/PanelTip/ScrollView/Grid/ChatItem(Clone)#13");
        Assert.Contains("Player0/Bubble/Label  label \"" + last + "\"", WaitShow(Table + "UI_UserInfo/Player0/Bubble", last));
        // The other player's phrase within the three seconds: each bubble still goes after its own three.
        rival.Chat(3, 0, "好");
        Assert.Contains("Player1/Bubble/Label  label \"好\"", WaitShow(Table + "UI_UserInfo/Player1/Bubble", "好"));
        // Each bubble gets five seconds to clear, more than its three, so a bubble held by the
        // other's timer fails here.
        Assert.True(WaitGone(Table + "UI_UserInfo/Player0/Bubble", "Bubble/Label", 5));
        Assert.True(WaitGone(Table + "UI_UserInfo/Player1/Bubble", "Bubble/Label", 5));

        Run("click " + Table + "UIChat2/ChatRoot/ChatButton");
        Run("click " + Table + "UIChat2/Window/BtnExpress");
        Run("click " + Table + "UIChat2/Window/Expressions/3");
        // Expression 3 goes out as kind 2 with item 3 and is drawn at this seat as
        // Expression3(Clone); the rival's item 4 gives Expression4(Clone) at its seat.
        ChatFromMe(2, out item, out to);
        Assert.Equal(3, item);
        Assert.Contains("Expression3(Clone)", WaitShow(Table + "UI_UserInfo/Player0", "Expression3(Clone)"));
        rival.Chat(2, 4);
        Assert.Contains("Expression4(Clone)", WaitShow(Table + "UI_UserInfo/Player1", "Expression4(Clone)"));
    }

    [Fact]
    public void T31_TextChatRunsOnTheScrollingLine()
    {
        // Kind 1 carries the text itself, which comes out on the scrolling line and not in a seat
        // bubble.
        rival.Chat(1, 0, "大家好");
        Assert.Contains("rollText/Label  label \"大家好\"", WaitShow(Table + "UIChat2/rollText", "大家好"));
    }

    [Fact]
    public void T32_PropsFlyFromThePlayerInfoPopup()
    {
        Run("click " + Table + "UI_UserInfo/Player1/PlayerInfo");
        WaitShow("UIRoot/UIPlayerInfo/Game", "Item3");
        Run("click UIRoot/UIPlayerInfo/Game/ScrollView/Grid/Item3");
        int item, to;
        ChatFromMe(1, out item, out to);
        Assert.Equal(3, item);
        // Props start from the rival's info popup, so the target uid is checked as well as the
        // item.
        Assert.Equal(rival.Uid, to);
        // The shown clone is one above the item: Item3 sends item 3 and shows RoomItem4, and the
        // rival's 6 shows RoomItem7.
        Assert.Contains("RoomItem4(Clone)", WaitShow(Table + "UI_UserInfo", "RoomItem4(Clone)"));

        rival.Prop(Desk.Me.Uid, 6);
        Assert.Contains("RoomItem7(Clone)", WaitShow(Table + "UI_UserInfo", "RoomItem7(Clone)"));
    }

    [Fact]
    public void T33_VoiceHeldLongEnoughIsSentAndPlayedByTheOthers()
    {
        string button = Table + "UIVoice/VoiceRoot/VoiceButton";
        // A press of a second or less is not sent.
        Run("press " + button);
        Run("release " + button);
        // The condition never holds, so the whole three seconds pass with messages pumped before
        // Take looks for a voice message that must not be there.
        EngineHost.RunUntil(() => { Peer.PumpAll(); return false; }, 3);
        // The predicate compares the first byte with 3 and the second byte, the kind that
        // ChatFromMe tests, with 5.
        Assert.Null(rival.Take(3, 10, m => m.ReadByte() == 3 && m.ReadByte() == 5));

        Run("press " + button);
        EngineHost.RunFor(2);
        Run("release " + button);
        int item, to;
        // The returned message is already read up to the item, so the reads below go on from
        // there: a skipped int, the URL's byte length, a skipped byte, then that many bytes of
        // text.
        MessageDate voice = ChatFromMe(5, out item, out to);
        voice.ReadInt32();
        int length = voice.ReadInt32();
        voice.ReadByte();
        string url = voice.ReadUTf8String(length);
        Assert.StartsWith("file:", url);

        // The rival sends the same URL back as kind 5; playback is seen only through the report
        // log.
        rival.Chat(5, 0, url);
        Assert.True(EngineHost.RunUntil(() => Reported("voice: playing"), 10));

        // Recording while a clip plays stops it; it is played again once the recording ends.
        EngineHost.RunFor(5);
        // Counting the reports tells a new playback from the earlier one; the baseline is taken
        // after the five-second wait.
        int played = ReportCount("voice: playing");
        rival.Chat(5, 0, url);
        Assert.True(EngineHost.RunUntil(() => ReportCount("voice: playing") > played, 10));
        Run("press " + button);
        Run("release " + button);
        // The count must pass played + 1, one more than after the resent clip started; that extra
        // playback is the replay after the recording ends.
        Assert.True(EngineHost.RunUntil(() => ReportCount("voice: playing") > played + 1, 10));
    }
}

public partial class GameTests
{
    [Fact]
    public void T34_InGameSettingsKeepTheDialectAndTheTableColour()
    {
        MenuClick("BtnSet");
        // The in-game settings window offers no log-off button, unlike the hall's settings in T06.
        Assert.DoesNotContain("BtnLoginOff", WaitShow("UIRoot/UIGameSet", "Hua/hainan"));
        Run("click UIRoot/UIGameSet/Hua/hainan");
        // Choosing the other dialect stores 0 in isPuTongHua and turns the putong toggle off.
        Assert.Equal(0, PlayerPrefs.GetInt("isPuTongHua"));
        Assert.Contains("Hua/putong  toggle off", Run("show UIRoot/UIGameSet/Hua"));

        Run("click UIRoot/UIGameSet/Desk/zm2");
        // Table colour 2 is stored as zhuoMian 2 and swaps the background to BG2, with no BG1
        // left.
        Assert.Equal(2, PlayerPrefs.GetInt("zhuoMian"));
        string table = Run("show " + Table + "UIBg");
        Assert.Contains("BG2  sprite BG2", table);
        Assert.DoesNotContain("BG1", table);

        // Both choices go back to putong and table 1, and the dialect store is checked again as 1.
        Run("click UIRoot/UIGameSet/Hua/putong");
        Run("click UIRoot/UIGameSet/Desk/zm1");
        Assert.Equal(1, PlayerPrefs.GetInt("isPuTongHua"));
        Run("click UIRoot/UIGameSet/BtnClose");
    }
}
