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


    void Start()
    {
        // Only the first instance registers itself and caches its children. A later instance
        // leaves Self unchanged and its fields stay null.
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
        // This also stops a running ShowRunClock coroutine. isflg is then cleared so that RunClock
        // can start a new countdown.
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
        // The clock is only shown for a player whose state is playing or later. For anyone else
        // the call does nothing.
        if (Desk.Me.playState.playState < PlayState.playing)
        {
            return;
        }
        gameObject.SetActive(true);
        // A zero countdown hides the clock straight away.
        if (djs <= 0)
        {
            HideClock();
            return;
        }
        // If a countdown is already running, a later call does not restart it or change its time.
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
        // The label counts down one step per real second. The fill bar is updated every frame from
        // elapsed time, so it drains smoothly. For example, with djs 10, after 2.5 seconds the
        // label shows 8 and the fill is 0.75.
        int timenum = djstime;
        isflg = true;
        //增加平滑控制
        float bTime = Time.realtimeSinceStartup;
        float numbTime = bTime;
        float smoothval = 0;
        float val = 0;
        float numval = 0;

        while (val < djstime)
        {
            val = Time.realtimeSinceStartup - bTime;
            numval = Time.realtimeSinceStartup - numbTime;
            if (numval >= 1)
            {
                numbTime = Time.realtimeSinceStartup;
                timenum--;
                lbTime.text = ": " + timenum + "";
                //声音检测
                if (timenum <= warningTimeLine)
                {
                    if (UIGameTips.Self.GetCurTip().Equals(GameString.cnString.getBanker)
                        || UIGameTips.Self.GetCurTip().Equals(GameString.cnString.bet)
                        || UIGameTips.Self.GetCurTip().Equals(GameString.cnString.showPattern))
                    {
                        SoundHelper.Self.PlayOneShot("timecount", SoundType.uiSound);
                    }
                }
            }
            smoothval = val / djstime;
            spForeground.fillAmount = 1 - smoothval;
            yield return 2;
        }
        HideClock();
    }

    public void SetBankerView(bool isBankerView)
    {
    }
}
