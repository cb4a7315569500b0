using UnityEngine;

/// <summary>
/// 界面切换和全局工具. Login, hall and table live in one scene; the table panels share one parent
/// (the object that also holds UI_UserInfo), which is shown and hidden as a whole.
/// </summary>
public static class UIGlobal
{
    public enum CurScene
    {
        Login,
        Hall,
        Game
    }

    public static CurScene curScene = CurScene.Login;

    /// <summary>
    /// 发牌时先亮开的牌数 (2 for KanPai, else 0)
    /// </summary>
    public static int openNumWhileSendPoker;

    static GameObject GameRoot
    {
        get { return UIUserInfo.Self.transform.parent.gameObject; }
    }

    public static void ShowLogin()
    {
        curScene = CurScene.Login;
        UIHall.Self.HideAll();
        UIHall.Self.gameObject.SetActive(false);
        GameRoot.SetActive(false);
        UILoginView.Self.gameObject.SetActive(true);
    }

    /// <summary>
    /// 回到大厅: the table is cleared for the next room and the hall data is loaded again.
    /// </summary>
    public static void ShowHall()
    {
        curScene = CurScene.Hall;
        UILoading.Hide();
        MessageLogic.instance.ClearGloble();
        GameModel.Self.reset();
        GameMsg.Self.clear();
        UILoginView.Self.gameObject.SetActive(false);
        GameRoot.SetActive(false);
        UIHall.Self.gameObject.SetActive(true);
        UIHall.Self.LoadInitData(false);
    }

    public static void HideHall()
    {
        UIHall.Self.HideAll();
        UIHall.Self.gameObject.SetActive(false);
    }

    public static void ShowGame()
    {
        curScene = CurScene.Game;
        UILoginView.Self.gameObject.SetActive(false);
        HideHall();
        GameRoot.SetActive(true);
    }

    public static bool IsGameScene()
    {
        return curScene == CurScene.Game;
    }

    public static string GetWordByBrankerType(BrankerType type)
    {
        return BrankerTypeName.GetTypeName(type);
    }

    /// <summary>
    /// 输赢分数: a win (zero included) gets a leading "+".
    /// </summary>
    public static void SetLabel(UILabel label, int value)
    {
        label.text = value >= 0 ? "+" + value : value.ToString();
    }

    /// <summary>
    /// 0xRRGGBB 转为颜色
    /// </summary>
    public static Color TranColor(int rgb)
    {
        return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
    }
}
