/*
 * Tests the path from start-up to the hall against the local server: logging in, reading the
 * account back from the hall labels, opening the menu items, and keeping settings in PlayerPrefs.
 * Checks read the UI through the text that Run("show ...") returns, where a reply that starts with
 * "error" means the node is not shown, and they count server calls with ServerLogged. These counts
 * run on across tests: T06 clicks login once yet expects a second wechatlogin call. T05 to T07
 * rebuild a restart, a log-off and an unreachable server by hand, and they restore the environment
 * before logging in again.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The version check, WeChat login, the hall and its menu, against the server stand-in.
/// </summary>
public partial class GameTests
{
    /// <summary>
    /// Prefix of the hall's top bar. HallMenuClick opens the menu with BtnMenu before clicking an
    /// item, because the items are not shown while the menu is closed.
    /// </summary>
    const string Top = "UIRoot/UIHall/TopAnchor/Top/";

    static void HallMenuClick(string item)
    {
        Run("click " + Top + "menus/BtnMenu");
        Run("click " + Top + "menus/Menu/" + item);
    }

    [Fact]
    public void T02_WeChatLoginShowsTheAccountInTheHall()
    {
        Run("click UIRoot/UILoginView/BottomAnchor/stateBtn");
        Run("click UIRoot/UILoginView/wechatBtn");

        string hall = WaitShow("UIRoot/UIHall", "Yuanbao");
        Assert.Contains("userInfo/ID  label \"" + Desk.Me.Uid + "\"", hall);
        // The name is checked only up to its wx_ prefix.
        Assert.Contains("userInfo/Name  label \"wx_", hall);
        Assert.Contains("kuang/Yuanbao  label \"5\"", hall);
        Assert.Contains("UIRoot/UIHall/versionLabel  label \"v1.0.0\"", hall);
        Assert.Contains("Head  texture", hall);
        Assert.Contains("rollText/Label  label", WaitShow(Top + "rollText", "label"));
        // This first login must hit each endpoint exactly once.
        Assert.Equal(1, ServerLogged("/api/account/wechatlogin"));
        Assert.Equal(1, ServerLogged("/api/games/tableList"));
    }

    [Fact]
    public void T03_HallMenuOpensRulesHelpContactAndUserInfo()
    {
        // BtnMenu toggles the menu: the first click shows it with BtnSet inside, and the second
        // click hides it again.
        Run("click " + Top + "menus/BtnMenu");
        Assert.Contains("BtnSet", Run("show " + Top + "menus/Menu"));
        Run("click " + Top + "menus/BtnMenu");
        Assert.StartsWith("error", Run("show " + Top + "menus/Menu"));

        HallMenuClick("BtnRule");
        Assert.Contains("UIRoot/UIRule/BtnClose", Run("show UIRoot/UIRule"));
        Run("click UIRoot/UIRule/BtnClose");

        HallMenuClick("BtnHelp");
        // Help opens no panel; the test sees only the page request in the report log.
        Assert.True(Reported("open url: http://help.server.example/faq/guide.html"));

        HallMenuClick("Btnkefu");
        Assert.Contains("LabelWechat/Label  label \"kefu_standin\"", WaitShow("UIRoot/UIFeedback", "LabelWechat/Label  label"));
        Run("click UIRoot/UIFeedback/BtnClose");

        Run("click " + Top + "userInfo/headkuang");
        string info = WaitShow("UIRoot/UIPlayerInfo/Hall", "Id/Label");
        Assert.Contains("Id/Label  label \"" + Desk.Me.Uid + "\"", info);
        // The popup shows the address the client connected from, which is loopback against the
        // local server.
        Assert.Contains("Ip/Label  label \"127.0.0.1\"", info);
        // A click on the mask outside the popup closes it.
        Run("click UIRoot/UIPlayerInfo/Mask");
        Assert.StartsWith("error", Run("show UIRoot/UIPlayerInfo"));
    }

    [Fact]
    public void T04_SettingsAreKeptInPlayerPrefs()
    {
        HallMenuClick("BtnSet");
        // The first icon click mutes the sound effects: the sprite turns off, IsOptSoundOpen
        // becomes 0 and SoundHelper's effect flag becomes false.
        Run("click UIRoot/UIGameSet/Sound/SoundEffect/Icon");
        Assert.Contains("Icon  sprite ico_music_off", Run("show UIRoot/UIGameSet/Sound/SoundEffect"));
        Assert.Equal(0, PlayerPrefs.GetInt("IsOptSoundOpen"));
        Assert.False(SoundHelper.Self.OtherSoundEnable);

        Run("type UIRoot/UIGameSet/Sound/BackgroundSound/Slider 0.6");
        // The slider value is kept as a float, and 0.6 is compared to three decimal places.
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("NIUNIU_BGMUSIC"), 3);
        // A background volume of 0 counts as muted: IsBackSoundOpen drops to 0 and the icon shows
        // off.
        Run("type UIRoot/UIGameSet/Sound/BackgroundSound/Slider 0");
        Assert.Equal(0, PlayerPrefs.GetInt("IsBackSoundOpen"));
        Assert.Contains("Icon  sprite ico_music_off", Run("show UIRoot/UIGameSet/Sound/BackgroundSound"));

        // Unmuting brings back the last volume above 0.
        Run("type UIRoot/UIGameSet/Sound/SoundEffect/Slider 0.3");
        // The two clicks mute and then unmute; the slider shows 0.30 again, written to two places.
        Run("click UIRoot/UIGameSet/Sound/SoundEffect/Icon");
        Run("click UIRoot/UIGameSet/Sound/SoundEffect/Icon");
        Assert.Contains("Slider  slider 0.30", Run("show UIRoot/UIGameSet/Sound/SoundEffect"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsOptSoundOpen"));
        Assert.True(SoundHelper.Self.OtherSoundEnable);
        Run("click UIRoot/UIGameSet/Mask");
        Assert.StartsWith("error", Run("show UIRoot/UIGameSet"));
    }

    [Fact]
    public void T05_SavedAccountLogsInAtTheNextStartWithoutAClick()
    {
        // What a new start does: no connection, the login screen, the version check.
        MessageLogic.instance.Clear();
        UIGlobal.ShowLogin();
        VersionCtrl.Self.BeginCheck();

        // No click comes before this wait, so reaching the hall shows that the saved account was
        // used.
        Assert.Contains("Yuanbao  label \"5\"", WaitShow("UIRoot/UIHall", "Yuanbao"));
        Assert.Equal(1, ServerLogged("/api/account/wechatlogin"));
        // The login endpoint stays at one call while entering the game reaches two: the restart
        // entered the game again without a second login request.
        Assert.Equal(2, ServerLogged("enter game"));
    }

    [Fact]
    public void T06_LogOffGoesBackToTheLoginScreen()
    {
        HallMenuClick("BtnSet");
        Run("click UIRoot/UIGameSet/BtnLoginOff");
        Assert.Contains("wechatBtn  [click]", WaitShow("UIRoot/UILoginView", "wechatBtn"));
        Assert.StartsWith("error", Run("show UIRoot/UIHall"));
        // The saved account must be cleared; a null and an empty entry both compare as empty
        // through ??.
        Assert.Equal("", GameSDK.GetVisitorAccount()[0] ?? "");

        Run("click UIRoot/UILoginView/wechatBtn");
        Assert.Contains("ID  label \"" + Desk.Me.Uid + "\"", WaitShow("UIRoot/UIHall", "ID  label"));
        // The count runs on from T02's call, so this second click makes two.
        Assert.Equal(2, ServerLogged("/api/account/wechatlogin"));
    }

    [Fact]
    public void T07_LoginWithNoServerTriesBothHostsThenOffersARetry()
    {
        HallMenuClick("BtnSet");
        Run("click UIRoot/UIGameSet/BtnLoginOff");
        // The old value is kept so it can be restored; if it was null, setting it back removes the
        // variable again.
        string http = System.Environment.GetEnvironmentVariable("GAME_HTTP");
        // Port 1 on loopback, where nothing is expected to answer.
        System.Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:1");
        VersionCtrl.Self.BeginCheck();
        // No answer: the code's fallback settings, two login hosts.
        Assert.True(EngineHost.RunUntil(() => GameConfig.sdomain != null, 10));

        Run("click UIRoot/UILoginView/wechatBtn");
        Assert.Contains("登录失败,请再次尝试.", WaitShow("UIRoot/UIMsgBox", "登录失败"));
        // After both hosts fail, URL_HOST is left on sdomain.
        Assert.Equal(GameConfig.sdomain, GameConfig.URL_HOST);

        System.Environment.SetEnvironmentVariable("GAME_HTTP", http);
        VersionCtrl.Self.BeginCheck();
        // The retry is clicked only after the new check has put URL_HOST back on the local host;
        // reaching the hall afterwards is the real check.
        EngineHost.RunUntil(() => GameConfig.URL_HOST == "127.0.0.1", 10);
        Run("click UIRoot/UIMsgBox/BtnConfirm");
        Assert.Contains("ID  label \"" + Desk.Me.Uid + "\"", WaitShow("UIRoot/UIHall", "ID  label"));
    }
}
