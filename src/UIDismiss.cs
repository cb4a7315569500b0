/*
 * Runs the dissolve-room vote panel. Show resets it, then InitLight fills one slot per active
 * player, keyed by seat index, and starts a countdown. SetLight records each incoming vote. Update
 * counts down in real time and, if the local player has not voted when time runs out, sends an
 * agree vote for them. Names of players who disagree are gathered with SetDisagreeName and taken
 * out once by GetDisagreeName.
 */
using UnityEngine;
using System.Collections.Generic;
//UIDismiss

public class UIDismiss : MonoBehaviour
{
    public static UIDismiss Self { get; private set; }

    GameObject btnAgree;                    // 同意解散
    GameObject btnDisagree;                 // 不同意
    GameObject objTimecount;                // 倒计时
    GameObject waitTips;                    // 等待其他玩家的回应
    DismissPlayer[] players = new DismissPlayer[6];
     GameObject[] objPlayers = new GameObject[6];
    UILabel lbSponsor;                    // 投票发起人
    UIGrid gd;                              // 玩家投票选项
    UILabel lbLeftTime;                     // 倒计时
    UISprite spLeftTime;
    List<string> lsDisagreeName = new List<string>();

    /// <summary>
    /// Absolute deadline on the Time.realtimeSinceStartup clock, so the countdown is not affected
    /// by Time.timeScale.
    /// </summary>
    float endTime;
    /// <summary>
    /// While true, Update does nothing; it is cleared by InitLight for a voting player and set
    /// again once that player votes or times out.
    /// </summary>
    bool isOpted = true;
    float _leftTime;
    float leftTime
    {
        get { return _leftTime; }
        // Every write refreshes the label and the fill bar. For example, 30.7 s left of 60 shows
        // "30s" and a fill of about 0.51. The fill is left unchanged when totalTime is 0, which
        // avoids dividing by zero.
        set
        {
            _leftTime = value;
            lbLeftTime.text = ((int)_leftTime).ToString() + "s";

            if (totalTime != 0)
                spLeftTime.fillAmount = _leftTime / totalTime;
        }
    }

    float foregroundWidth = 662;
    float totalTime = 60;

    /// <summary>
    /// Self is assigned in the constructor, so it is already set before Start runs.
    /// </summary>
    UIDismiss()
    {
        Self = this;
    }

    void Start()
    {
        waitTips = transform.Find("waitTips").gameObject;
        btnAgree = transform.Find("BtnAgree").gameObject;
        btnDisagree = transform.Find("BtnDisagree").gameObject;
        lbSponsor = transform.Find("Center/Who/Label").GetComponent<UILabel>();
        objTimecount = transform.Find("Center/Timecount").gameObject;
        gd = transform.Find("Center/Player").GetComponent<UIGrid>();
        Transform tfgd = gd.transform;
        // Each of the six slots is built from the child named Player0 to Player5 under the grid,
        // and the slot number matches the seat index used by InitLight and SetLight.
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = new DismissPlayer();
            Transform tfPlayer = tfgd.Find("Player" + i);

            players[i].obj = tfPlayer.gameObject;
            players[i].texHead = tfPlayer.Find("Head").GetComponent<UITexture>();
            players[i].lbName = tfPlayer.Find("Name").GetComponent<UILabel>();
            players[i].objAgree = tfPlayer.Find("OptAgree").gameObject;
            players[i].objDisagree = tfPlayer.Find("OptDisagree").gameObject;
            players[i].objWaiting = tfPlayer.Find("OptWaiting").gameObject;
        }
        for (int i = 0; i < objPlayers.Length; i++)
        {
            objPlayers[i] = gd.transform.Find("Player" + i).gameObject;
        }
        lbLeftTime = transform.Find("Clock/TimeLabel").GetComponent<UILabel>();
        spLeftTime = transform.Find("Center/Timecount/Background/Foreground").GetComponent<UISprite>();

        UIEventListener.Get(btnAgree).onClick = OnClick;
        UIEventListener.Get(btnDisagree).onClick = OnClick;

        SetTimecount(false);

        Hide();
    }
    void Update()
    {
        if (isOpted)
            return;

        // The check uses the value from the previous frame, so the automatic agree is sent on the
        // frame after the countdown reaches zero. isOpted is then set so that it is sent only
        // once.
        if (leftTime <= 0)
        {
            OnClick(btnAgree);
            isOpted = true;
            return;
        }

        leftTime = endTime - Time.realtimeSinceStartup;
    }


    void OnClick(GameObject go)
    {
        
        if (go == btnAgree)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
            // Agree sends 1 and disagree sends 0. The buttons stay visible until SetLight reports
            // the local player's own vote.
            MessageLogic.SendMsg_3_73(1);
        }
        else if (go == btnDisagree)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
            MessageLogic.SendMsg_3_73(0);
        }
    }

    /// <summary>
    /// 显示界面
    /// </summary>
    public void Show()
    {
        // Reset runs first so that leftovers from an earlier vote are cleared. Spectators then
        // have their vote buttons removed.
        Reset();
        gameObject.SetActive(true);

        if(GameRun.Self.isLook)
        {
            btnAgree.SetActive(false);
            btnDisagree.SetActive(false);
        }
    }
    /// <summary>
    /// 隐藏界面
    /// </summary>
    public void Hide()
    {
        // Hiding also resets, so the panel is clean for the next Show.
        Reset();
        gameObject.SetActive(false);
    }

    public void InitLight(string sponsor, int timeCount)
    {
        lbSponsor.text = sponsor;

        List<Player> activePlayers = Desk.GetAllActivePlayer();
        Debug.Log("显示现有的人数" + activePlayers.Count);
        for (int i = 0; i < activePlayers.Count; i++)
        {
            // Slots are chosen by each player's seat index, not by list position, so empty seats
            // leave gaps that gd.Reposition closes. Names are cut to 8 characters plus "...".
            players[activePlayers[i].PlayerIndex].obj.SetActive(true);
            players[activePlayers[i].PlayerIndex].lbName.text = Utility.CutString(activePlayers[i].Nick, 8, "...");
            players[activePlayers[i].PlayerIndex].SetOpt(0);

            players[activePlayers[i].PlayerIndex].texHead.mainTexture = ImageFactory.Self.GetCacheImage(activePlayers[i].Uid);
           
        }

        // The deadline is kept for Update, and leftTime is set at once so that the label and the
        // bar show the full time before the first frame.
        endTime = Time.realtimeSinceStartup + timeCount;
        leftTime = timeCount;

        // Arms the timeout in Update, unless spectating: a spectator does not vote. The local
        // player's own vote (SetLight) or the timeout disarms it.
        isOpted = GameRun.Self.isLook;

        waitTips.SetActive(false);
        SetTimecount(false);
        gd.Reposition();
    }

    public void SetLight(byte index, bool isAgree)
    {
        // 1 marks agree and 2 marks disagree in DismissPlayer.SetOpt.
        players[index].SetOpt(isAgree ? 1 : 2);

        Debug.Log("同意或者解散：" + index + " Desk.Me.PlayerIndex:" + Desk.Me.PlayerIndex);
        // When the vote is the local player's, the countdown stops, the waiting tip is shown and
        // both buttons are hidden, so no second vote can be sent.
        if (index == Desk.Me.PlayerIndex)
        {
            isOpted = true;
            waitTips.SetActive(true);
            btnAgree.SetActive(false);
            btnDisagree.SetActive(false);

           
        }
    }
    /// <summary>
    /// Puts back the default head and the loading name, sets every slot to waiting and hides it,
    /// sets the timer to 60 s total and 0 left, and empties the disagree list.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < players.Length; i++)
        {
            players[i].texHead.mainTexture = Resources.Load<Texture2D>("Head/hp_default");
            players[i].lbName.text = "加载中...";
            players[i].SetOpt(0);

            objPlayers[i].SetActive(false);
            players[i].obj.SetActive(false);
        }

        totalTime = 60;
        leftTime = 0;

        btnAgree.SetActive(true);
        btnDisagree.SetActive(true);

        SetTimecount(false);

        lsDisagreeName.Clear();
    }

    public void SetDisagreeName(string name)
    {
        lsDisagreeName.Add(name);
    }
    /// <summary>
    /// Builds an NGUI color-tagged, comma-separated list and empties the list, so each batch of
    /// names is returned once. For example, names A and B give
    /// "[3B5CAEFF]A[-][713315FF],[-][3B5CAEFF]B[-]". An empty list gives an empty string.
    /// </summary>
    public string GetDisagreeName()
    {
        string str = string.Empty;

        for (int i = 0; i < lsDisagreeName.Count; i++)
        {
            str += "[3B5CAEFF]" + lsDisagreeName[i] + "[-]";
            if (i != lsDisagreeName.Count - 1)
                str += "[713315FF],[-]";
        }

        lsDisagreeName.Clear();
        return str;
    }
    /// <summary>
    /// 设置倒计时显示
    /// </summary>
    /// <param name="isShow">是否显示</param>
    private void SetTimecount(bool isShow)
    {
        objTimecount.SetActive(isShow);
    }
    /// <summary>
    /// Widgets for one seat's slot, filled in Start.
    /// </summary>
    public class DismissPlayer
    {
        public GameObject obj;
        public UITexture texHead;
        public UILabel lbName;
        public GameObject objAgree;
        public GameObject objDisagree;
        public GameObject objWaiting;

        /// <summary>
        /// Exactly one indicator stays visible: 0 shows waiting, 1 shows agree, and any other value
        /// shows disagree.
        /// </summary>
        public void SetOpt(int status)
        {
            objWaiting.SetActive(false);
            objAgree.SetActive(false);
            objDisagree.SetActive(false);

            if (status == 0)
            {
                objWaiting.SetActive(true);
               
            }
            else if (status == 1)
            {
                objAgree.SetActive(true);
                
            }
            else
            {
                objDisagree.SetActive(true);
               
            }
        }
    }
}
