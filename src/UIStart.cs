/*
 * Drives the in-game button bar for starting, readying, viewing the report, sharing, going back to
 * the hall and ending the banker role. Awake finds the six child buttons by name, sends all their
 * clicks to one OnClick dispatcher, and hides them. Other screens call the public Show/Hide
 * methods through the static Self. Clicking start disables the button, sends the start message and
 * starts a 10-second timeout. The timeout brings the button back unless StopStartTimeout cancels
 * it first.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 对战相关业务逻辑
/// </summary>
public class UIStart : MonoBehaviour
{
    public static UIStart Self;

    /// <summary>
    /// 开始游戏
    /// </summary>
    GameObject btnStart;

    /// <summary>
    /// 准备游戏
    /// </summary>
    GameObject btnReady;

    /// <summary>
    /// 显示战绩表
    /// </summary>
    GameObject btnShowReport;

    /// <summary>
    /// 微信分享
    /// </summary>
    GameObject btnShare;

    /// <summary>
    /// 返回大厅按钮
    /// </summary>
    GameObject btnBackToHall;

    /// <summary>
    /// 下庄按钮
    /// </summary>
    GameObject btnEndBanker;

    /// <summary>
    /// Sets Self as soon as Unity constructs the component, before Awake, so other scripts can
    /// reach it early.
    /// </summary>
    UIStart()
    {
        Self = this;
    }

    void Awake()
    {
        // The child names must match the scene hierarchy exactly, or .gameObject throws on a null
        // result.
        btnStart = transform.Find("BtnStart").gameObject;
        btnReady = transform.FindChild("BtnReady").gameObject;
        btnShowReport = transform.FindChild("BtnShowReport").gameObject;
        btnShare = transform.FindChild("BtnShare").gameObject;
        btnBackToHall = transform.FindChild("BtnBackToHall").gameObject;
        btnEndBanker = transform.Find("BtnEndBanker").gameObject;
        UIEventListener.Get(btnStart).onClick = OnClick;
        UIEventListener.Get(btnReady).onClick = OnClick;
        UIEventListener.Get(btnShowReport).onClick = OnClick;
        UIEventListener.Get(btnShare).onClick = OnClick;
        UIEventListener.Get(btnBackToHall).onClick = OnClick;
        UIEventListener.Get(btnEndBanker).onClick = OnClick;
        // Every button starts hidden. HideBtnStart also moves the seat button through UIUserInfo
        // when that object exists.
        Hide();
        HideBtnStart();
    }

    void OnClick(GameObject go)
    {
        // The click sound plays before dispatch, so every button click plays it.
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        if (go == btnReady)
            OnClickReady();
        else if (go == btnShowReport)
        {
            OnClickShowReport();
        }
        else if (go == btnStart)
        {
            // The button is disabled before the message goes out, so a second click cannot send it
            // twice while waiting for the reply.
            SetBtnStartClickable(false);
            GameMsg.Self.SendMsg_4_9();
            // Started by name so that StopStartTimeout can stop it; StopCoroutine with a string
            // only stops coroutines started with that string.
            StartCoroutine("IeStartTimeout");
        }
        else if (go == btnBackToHall)
        {
            MessageLogic.SendMsg_2_108();
        }
        else if (go == btnShare)
        {
            const string inviteFormat = "{0}，底分：{1}，{2}局，{3}，{4}。快来和我一起加入游戏吧！";
            // PayType 1 picks the first pay-mode label; any other value picks the second.
            string payMode = Desk.PayType == 1 ? "房主开" : "AA开";
            string playType = PlayTypeName.GetPlayTypeName(Desk.playType);
            string bankerType = BrankerTypeName.GetTypeName(Desk.brankerType);
            string baseRate = Desk.BaseRate.ToString();
            // The format slots are filled in this order: play type, base score, total rounds, pay
            // mode, banker type.
            string inviteText = string.Format(inviteFormat, playType, baseRate, GameRun.Self.totalJushu, payMode,bankerType);
            GameBridge.Instance.InviteWeChatFriends(inviteText, Desk.TableKey);
        }
        else if (go == btnEndBanker)
        {
            // The hide and the message run only in the confirm callback, so cancelling the box
            // leaves the button and the banker role as they are.
            UIMsgBox.ShowMsgBox("[7e5023FF]  下庄之后，将以当前战绩进行结算并解散房 间。是否确定下庄?[-]", null, () =>
            {
                HideBtnEndBanker();
                MessageLogic.SendMsg_3_72(2);
            });
        }
    }
    /// <summary>
    /// 准备游戏
    /// </summary>
    public void OnClickReady()
    {
        // Clears all buttons and resets the round state before telling the server the player is
        // ready. AutoReady goes through this same path.
        Hide();
        GameRun.Self.G_Reset();
        GameMsg.Self.SendMsg_4_1();
    }

    /// <summary>
    /// 点击"显示战绩",显示最终战绩
    /// </summary>
    public void OnClickShowReport()
    {
        UITimeCount.Self.HideClock();
        UIEndCount.Self.Show();
    }

    /// <summary>
    /// Clickability is set by the BoxCollider, which NGUI uses for hit detection. The two sprite
    /// swaps only change how the button looks.
    /// </summary>
    public void SetBtnStartClickable(bool isClickable)
    {
        Debug.Log("SetBtnStartClickable isClickable:" + isClickable);
        if (isClickable)
        {
            btnStart.GetComponent<BoxCollider>().enabled = true;
            btnStart.GetComponent<UISprite>().spriteName = "btn_game_blue";
            btnStart.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "word_g_start";
        }
        else
        {
            btnStart.GetComponent<BoxCollider>().enabled = false;
            btnStart.GetComponent<UISprite>().spriteName = "btn_game_disable";
            btnStart.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "word_g_start_disable";
        }
    }

    /// <summary>
    /// 显示准备按钮
    /// </summary>
    public void ShowBtnReady()
    {
        // Spectators never get a ready button.
        if (GameRun.Self.isLook)
            return;
        btnReady.SetActive(true);
        UIGameTips.Self.HideNotInGameTips();
    }

    /// <summary>
    ///  隐藏准备按钮
    /// </summary>
    public void HideBtnReady()
    {
        btnReady.SetActive(false);
    }

    /// <summary>
    ///  显示下庄按钮
    /// </summary>
    public void ShowBtnEndBanker()
    {
        btnEndBanker.SetActive(true);
    }

    /// <summary>
    /// 隐藏下庄按钮
    /// </summary>
    public void HideBtnEndBanker()
    {
        btnEndBanker.SetActive(false);
    }

    /// <summary>
    /// 显示战报按钮
    /// </summary>
    public void ShowBtnShowReport()
    {
        UIGameTips.Self.HideCenterTip();
        UITimeCount.Self.HideClock();
        btnReady.SetActive(false);
        btnBackToHall.SetActive(true);
        btnShare.SetActive(false);
        // With no report button, back-to-hall is centred at x 0; otherwise it moves to x 105
        // beside the report button.
        if (!GameModel.Self.needShowReport)
        {
            btnShowReport.SetActive(false);
            btnBackToHall.transform.localPosition = new Vector3(0, -86.2f);
        }
        else
        {
            btnShowReport.SetActive(true);
            btnBackToHall.transform.localPosition = new Vector3(105, -86.2f);
        }
    }

    /// <summary>
    ///  显示开始按钮
    /// </summary>
    public void ShowBtnStart()
    {
        // A spectator gets the start button only if they own the table. The button always appears
        // disabled, and SetBtnStartClickable(true) enables it later.
        if (GameRun.Self.isLook && !Desk.Me.isOwner)
            return;
        btnStart.SetActive(true);
        SetBtnStartClickable(false);
        UIUserInfo.Self.SetBtnSeatPosition(false);
    }

    /// <summary>
    /// 显示分享按钮
    /// </summary>
    public void ShowBtnShare()
    {
        btnShare.SetActive(true);
    }

    /// <summary>
    /// 隐藏分享按钮
    /// </summary>
    public void HideBtnShare()
    {
        btnShare.SetActive(false);
    }

    /// <summary>
    /// 设置开始按钮位置
    /// </summary>
    public void SetBtnStartPosition(bool isToCenter)
    {
        if (isToCenter)
        {
            // Both branches keep y at -160 and differ only in x (0 for centre, -124 otherwise).
            iTween.moveTo(btnStart, 1, 0, new Vector3(0, -160f, 0));
        }
        else
        {
            iTween.moveTo(btnStart, 1, 0, new Vector3(-124, -160f, 0));
        }
    }

    public void Hide()
    {
        btnReady.SetActive(false);
        btnShowReport.SetActive(false);
        HideBtnStart();
        btnShare.SetActive(false);
        btnBackToHall.SetActive(false);
        btnEndBanker.SetActive(false);
    }

    public void HideBtnStart()
    {
        btnStart.SetActive(false);
        // The bool cast on a Unity object is false when it is null or destroyed, which guards the
        // Awake call made before UIUserInfo exists.
        if ((bool) UIUserInfo.Self)
        {
            UIUserInfo.Self.SetBtnSeatPosition(true);
        }
    }

    public void AutoReady()
    {
        OnClickReady();
    }

    //显示返回大厅按钮
    public void ShowBtnBackToHall()
    {
        btnBackToHall.SetActive(true);
    }

    //隐藏返回大厅按钮
    public void HideBtnBackToHall()
    {
        btnBackToHall.SetActive(false);
    }

    /// <summary>
    /// 通知服务器，开始游戏
    /// </summary>
    public void StartGameAnimation(byte ret)
    {
        // The desk state changes before the coroutine runs, so it is already waiting when message
        // 4_10 goes out.
        Desk.DeskState = DeskState.D_STATE_WAIT_GAME_OK;
        StartCoroutine(Msg_4_10_Animation(ret));
    }

    /// <summary>
    /// This has no yield before its end, so StartCoroutine runs the send and Hide at once, within
    /// the call.
    /// </summary>
    public IEnumerator Msg_4_10_Animation(byte ret)
    {
        GameMsg.Self.SendMsg_4_10();
        Hide();
        yield break;
    }

    public IEnumerator IeStartTimeout()
    {
        // If StopStartTimeout is not called within 10 seconds, the start button is shown again and
        // made clickable so the player can retry.
        yield return new WaitForSeconds(10);
        ShowBtnStart();
        SetBtnStartClickable(true);
    }

    public void StopStartTimeout()
    {
        StopCoroutine("IeStartTimeout");
    }
}
