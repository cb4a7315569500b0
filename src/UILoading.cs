using UnityEngine;

/// <summary>
/// 全局加载提示: a LoadWaitMsg overlay made on first use.
/// </summary>
public static class UILoading
{
    static LoadWaitMsg loadWait;

    static LoadWaitMsg LoadWait
    {
        get
        {
            if (loadWait == null)
            {
                loadWait = new GameObject("UILoading").AddComponent<LoadWaitMsg>();
                loadWait.Init();
            }
            return loadWait;
        }
    }

    public static void ShowMsg(string msg)
    {
        LoadWait.ShowWaitingMsg(msg, float.MaxValue, null);
    }

    /// <summary>
    /// 显示加载提示, onTimeout runs after seconds unless Hide came first.
    /// </summary>
    public static void ShowMsgTimer(string msg, int seconds, ExeFunction onTimeout)
    {
        LoadWait.HideUI();
        LoadWait.ShowWaitingMsg(msg, seconds, onTimeout);
    }

    public static void Hide()
    {
        LoadWait.HideUI();
    }
}
