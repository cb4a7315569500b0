/*
 * Shows the top countdown clock: a label with the seconds left and a foreground sprite whose fill
 * drains from 1 to 0. RunClock starts one countdown coroutine. The isflg flag blocks a second run
 * until HideClock stops it and clears the flag. In the last few seconds a tick sound plays, but
 * only while one of three game tips is shown.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 顶部倒计时信息
/// </summary>
public class UITimeCount : MonoBehaviour
{
    public static UITimeCount Self = null;
    [HideInInspector]
    public bool isflg;
    Transform tfParent;
    UISprite spForeground;
    UISprite spBackground;
    UILabel lbTime;
    //剩余多少秒认为是"危险"的，则闹钟会闪动
    int warningTimeLine = 3;


    /// <summary>
    /// Only the first instance becomes Self and caches its child parts; later instances are left
    /// unset.
    /// </summary>
    void Start()
    {
        if (!Self)
        {
            Self = this;
            tfParent = transform.Find("Parent");
            spBackground = tfParent.FindChild("Background").GetComponent<UISprite>();
            spForeground = tfParent.FindChild("Foreground").GetComponent<UISprite>();
            lbTime = tfParent.FindChild("Label").GetComponent<UILabel>();
            HideClock();
        }

    }

    /// <summary>
    /// 隐藏闹钟
    /// </summary>
    public void HideClock()
    {
        // Stopping coroutines and clearing isflg lets the next RunClock start a new countdown.
        StopAllCoroutines();
        gameObject.SetActive(false);
        isflg = false;
    }

    /// <summary>
    /// 显示闹钟
    /// </summary>
    /// <param name="djs"></param>
    /// <param name="opt"></param>
    public void RunClock(byte djs, byte opt = 0)
    {
        // Players whose state is below playing get no clock.
        if (Desk.Me.playState.playState < PlayState.playing)
        {
            return;
        }
        // The object is activated before any coroutine starts, because Unity cannot start
        // coroutines on an inactive object.
        gameObject.SetActive(true);
        if (djs <= 0)
        {
            HideClock();
            return;
        }
        // While a countdown is running, further calls are ignored and do not restart or reset it.
        if (isflg) return;
        lbTime.text = ": " + djs + "";
        spForeground.fillAmount = 1f;
        StartCoroutine(ShowRunClock(djs));
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    IEnumerator ShowRunClock(byte djstime)
    {
        int secondsLeft = djstime;
        isflg = true;
        //增加平滑控制
        float startTime = Time.realtimeSinceStartup;
        float tickStartTime = startTime;
        float elapsedRatio = 0;
        float elapsed = 0;
        float tickElapsed = 0;

        while (elapsed < djstime)
        {
            elapsed = Time.realtimeSinceStartup - startTime;
            tickElapsed = Time.realtimeSinceStartup - tickStartTime;
            // The tick timer restarts from the current time, so each decrement comes at least one
            // second after the last.
            if (tickElapsed >= 1)
            {
                tickStartTime = Time.realtimeSinceStartup;
                secondsLeft--;
                lbTime.text = ": " + secondsLeft + "";
                //声音检测
                if (secondsLeft <= warningTimeLine)
                {
                    if (UIGameTips.Self.GetCurTip().Equals(GameString.cnString.getBanker)
                        || UIGameTips.Self.GetCurTip().Equals(GameString.cnString.bet)
                        || UIGameTips.Self.GetCurTip().Equals(GameString.cnString.showPattern))
                    {
                        SoundHelper.Self.PlayOneShot("timecount", SoundType.uiSound);
                    }
                }
            }
            // Example: djs 10 with 4 seconds elapsed gives a ratio of 0.4, so the fill is 0.6.
            elapsedRatio = elapsed / djstime;
            spForeground.fillAmount = 1 - elapsedRatio;
            // Yielding a plain number just waits one frame.
            yield return 2;
        }
        HideClock();
    }

    public void SetBankerView(bool isBankerView)
    {
    }
}
