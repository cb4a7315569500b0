/*
 * Checks that the login screen shows its version and an unticked agreement toggle, and that
 * pressing the login button first raises an agreement prompt, which closes on confirm.
 */
using Xunit;

public partial class GameTests
{
    [Fact]
    public void T01_LoginScreenAsksToAgreeBeforeWeChat()
    {
        string login = WaitShow("UIRoot/UILoginView", "wechatBtn  [click]");
        Assert.Contains("versionLabel  label \"v1.0.0\"", login);
        Assert.Contains("stateBtn  toggle off  [click]", login);

        Run("click UIRoot/UILoginView/wechatBtn");
        Assert.Contains("请确认并同意用户协议", WaitShow("UIRoot/UIMsgBox", "同意"));
        Run("click UIRoot/UIMsgBox/BtnCenterConfirm");
        Assert.Equal("error: no active object at UIRoot/UIMsgBox", Run("show UIRoot/UIMsgBox"));
    }
}
