/*
 * Fills and shows a player profile popup in one of two layouts: the hall layout for the local
 * player (Desk.Me), and the in-game layout for a seated player chosen by seat index. Start looks
 * up every widget once. It wires the close mask, the voice preview button and seven gift buttons,
 * then hides the panel. Show and ShowGameInfo each begin with Hide, which clears the labels and
 * turns off both layouts, before they switch one layout on, so Start must have run first.
 * ShowGameInfo stores the shown player's uid in curPlayerUid, which the avatar callback, the voice
 * preview and the gift handlers read later.
 */
using System;
using UnityEngine;

public class UIPlayerInfo : MonoBehaviour {
    /// <summary>
    /// Set by the constructor to the most recently created instance, so other code can reach the
    /// popup as UIPlayerInfo.Self.
    /// </summary>
    public static UIPlayerInfo Self;

    private UITexture texHead;
    private UISprite spSex;
    private GameObject objJudgeGood;
    private GameObject objJudgeBad;
    private UILabel lbName;
    private UILabel lbId;
    private UILabel lbIp;
    private UILabel lbJushu;
    private UILabel lbAdd;
    private UILabel lbRegTime;

    private UITexture texHeadGame;
    private UISprite spSexGame;
    private GameObject objJudgeGoodGame;
    private GameObject objJudgeBadGame;
    private UILabel lbNameGame;
    private UILabel lbIdGame;
    private UILabel lbIpGame;
    private UILabel lbJushuGame;
    private UILabel lbAddGame;
    private UILabel lbRegTimeGame;

    private GameObject objHallInfo;
    private GameObject objGameInfo;

    /// <summary>
    /// Gift buttons found as Item0 to Item6 under the scroll grid. A button's array index is the
    /// item id sent when it is clicked.
    /// </summary>
    private GameObject[] btnItems = new GameObject[7];
    private GameObject btnPreVoice;

    private UIScrollView sv;
    /// <summary>
    /// Name colours: red for a player whose chatLevel is below zero, brown otherwise. The same test
    /// picks the Bad or Good marker.
    /// </summary>
    private Color32 cRedName = new Color32(255, 0, 0, 255);
    private Color32 cNormalName = new Color32(125, 47, 0, 255);

    //当前玩家uid
    private int curPlayerUid;

    /// <summary>
    /// Guards Start so the lookups and click wiring happen only once, even if Start is called
    /// again.
    /// </summary>
    private bool isInit;

    UIPlayerInfo() {
        Self = this;
    }

    public void Start() {
        if(!isInit) {
            isInit = true;
            GameObject btnClose = transform.Find("Mask").gameObject;
            objHallInfo = transform.Find("Hall").gameObject;
            objGameInfo = transform.Find("Game").gameObject;

            texHead = transform.Find("Hall/AvatarBox/Head").GetComponent<UITexture>();
            spSex = transform.Find("Hall/Sex").GetComponent<UISprite>();
            objJudgeGood = transform.Find("Hall/Judge/Good").gameObject;
            objJudgeBad = transform.Find("Hall/Judge/Bad").gameObject;
            lbName = transform.Find("Hall/Sex/Name").GetComponent<UILabel>();
            lbId = transform.Find("Hall/Id/Label").GetComponent<UILabel>();
            lbIp = transform.Find("Hall/Ip/Label").GetComponent<UILabel>();
            lbJushu = transform.Find("Hall/Jushu/Label").GetComponent<UILabel>();
            lbAdd = transform.Find("Hall/Add/Label").GetComponent<UILabel>();
            lbRegTime = transform.Find("Hall/RegTime/Label").GetComponent<UILabel>();

            texHeadGame = transform.Find("Game/AvatarBox/Head").GetComponent<UITexture>();
            spSexGame = transform.Find("Game/Sex").GetComponent<UISprite>();
            objJudgeGoodGame = transform.Find("Game/Judge/Good").gameObject;
            objJudgeBadGame = transform.Find("Game/Judge/Bad").gameObject;
            lbNameGame = transform.Find("Game/Sex/Name").GetComponent<UILabel>();
            lbIdGame = transform.Find("Game/Id/Label").GetComponent<UILabel>();
            lbIpGame = transform.Find("Game/Ip/Label").GetComponent<UILabel>();
            lbJushuGame = transform.Find("Game/Jushu/Label").GetComponent<UILabel>();
            lbAddGame = transform.Find("Game/Add/Label").GetComponent<UILabel>();
            lbRegTimeGame = transform.Find("Game/RegTime/Label").GetComponent<UILabel>();

            sv = transform.Find("Game/ScrollView").GetComponent<UIScrollView>();
            btnPreVoice = transform.Find("Game/BgPreVoice/BtnPreVoice").gameObject;

            for(byte i = 0; i < btnItems.Length; i++) {
                btnItems[i] = transform.Find("Game/ScrollView/Grid/Item" + i).gameObject;
                UIEventListener.Get(btnItems[i]).onClick = OnClickItem;
            }

            UIEventListener.Get(btnClose).onClick = CloseOnClick;
            UIEventListener.Get(btnPreVoice).onClick = OnClickPreVoice;
            // Leaves the panel inactive with cleared labels until Show or ShowGameInfo is called.
            Hide();
        }
    }

    public void Show() {
        Hide();
        gameObject.SetActive(true);
        objHallInfo.SetActive(true);
        string ip = Desk.Me.IpStr;
        int uid = Desk.Me.Uid;
        string nick = Desk.Me.shortNick;
        byte sex = Desk.Me.Sex;
        string regTime = GameSDK.GetNoralTime(Desk.Me.RegisterTime.ToString()).ToString("yyyy/MM/dd");
        // A RegisterTime of 0 is treated as unknown, and the formatted date is replaced with the
        // placeholder text.
        if(Desk.Me.RegisterTime == 0) {
            regTime = "无法获取";
        }
        // Games played is losses plus wins, e.g. 30 lost and 45 won shows 75. Unlike the in-game
        // layout, the hall layout does not cap this number.
        long jushu = Desk.Me.GameLoseNum + Desk.Me.GameWinNum;
        string add = "无法获取";
        try {
            // mylocation is split on '|' and its third field is used as the address, e.g.
            // "x|y|Town" gives "Town". Fewer than three fields, an empty field, the text "null",
            // or a null mylocation (Split then throws and the catch handles it) all give the
            // placeholder.
            string[] locationParts = Desk.Me.mylocation.Split('|');          
            Debug.Log("Desk.Me.mylocation:" + Desk.Me.mylocation);
            if(locationParts.Length > 2) {
                add = locationParts[2];
            }
            if(string.IsNullOrEmpty(add) || add.Equals("null")) {
                add = "无法获取";
            }
        } catch(Exception) {
            add = "无法获取";
        }
        lbId.text = uid.ToString();
        lbIp.text = ip;
        lbName.text = nick;
        lbName.color = Desk.Me.chatLevel < 0 ? cRedName : cNormalName;
        lbAdd.text = add;
        lbJushu.text = jushu.ToString();
        lbRegTime.text = regTime;
        // Sex values 0 and 1 show the male icon, 2 and above the female icon. MakePixelPerfect
        // resizes the sprite to the new image.
        spSex.spriteName = sex < 2 ? "icon_man" : "icon_woman";
        spSex.MakePixelPerfect();
        objJudgeBad.SetActive(Desk.Me.chatLevel < 0);
        objJudgeGood.SetActive(Desk.Me.chatLevel >= 0);
        // Shows whatever is cached for the uid at once, then requests a download whose callback
        // reloads the texture from the cache.
        texHead.mainTexture = ImageFactory.Self.GetCacheImage(uid);
        ImageFactory.Self.DownloadImage(uid, SetImageCallBack);
    }
    /// <summary>
    /// index is a seat index into Desk.Players.
    /// </summary>
    public void ShowGameInfo(byte index) {
        Hide();
        gameObject.SetActive(true);
        objGameInfo.SetActive(true);

        // Saved first, so the image callback and the button handlers act on this player.
        curPlayerUid = Desk.Players[index].Uid;

        string ip = Desk.Players[index].IpStr;
        int uid = Desk.Players[index].Uid;
        string nick = Desk.Players[index].shortNick;
        byte sex = Desk.Players[index].Sex;
        string regTime = GameSDK.GetNoralTime(Desk.Players[index].RegisterTime.ToString()).ToString("yyyy/MM/dd");
        if(Desk.Players[index].RegisterTime == 0) {
            regTime = "无法获取";
        }
        long jushu = Desk.Players[index].GameLoseNum + Desk.Players[index].GameWinNum;
        string add = Desk.Players[index].LoginCity;
        // True when chatLevel is negative. It drives the red name colour and the "Bad" marker.
        bool isBadJuchat = Desk.Players[index].chatLevel < 0;
        // A missing city, or any text that contains "null", shows the placeholder.
        if(Utility.IsNullOrEmpty(add) || add.Equals(string.Empty) || add.Contains("null")) {
            add = "无法获取";
        }
        lbIdGame.text = uid.ToString();
        lbIpGame.text = ip;
        lbNameGame.text = nick;
        lbNameGame.color = isBadJuchat ? cRedName : cNormalName;
        lbAddGame.text = add;
        lbJushuGame.text = jushu.ToString();
        // Only counts above 2000 are capped: 2000 shows "2000" and 2001 shows "2000+".
        if(jushu > 2000) {
            lbJushuGame.text = "2000+";
        }
        lbRegTimeGame.text = regTime;
        spSexGame.spriteName = sex < 2 ? "icon_man" : "icon_woman";
        spSexGame.MakePixelPerfect();
        objJudgeBadGame.SetActive(isBadJuchat);
        objJudgeGoodGame.SetActive(!isBadJuchat);
        texHeadGame.mainTexture = ImageFactory.Self.GetCacheImage(uid);
        ImageFactory.Self.DownloadImage(uid, SetOtherImageCallBack);

        // Scrolls the gift list back to its start each time the popup opens.
        sv.ResetPosition();

        //不能送道具
        if(GameRun.Self.isLook) {
            // While GameRun.Self.isLook is set, the gift buttons' colliders are off, so clicks
            // never reach OnClickItem. Otherwise they are switched back on, because an earlier
            // show may have turned them off.
            for(byte i = 0; i < btnItems.Length; i++) {
                btnItems[i].GetComponent<BoxCollider>().enabled = false;
            }
        } else {
            for(byte i = 0; i < btnItems.Length; i++) {
                btnItems[i].GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Clears the text first, so a reopened popup shows the loading name until it is filled instead
    /// of the previous player's data.
    /// </summary>
    public void Hide() {
        Clear();
        gameObject.SetActive(false);
        objHallInfo.SetActive(false);
        objGameInfo.SetActive(false);
    }
    private void Clear() {
        lbAdd.text = string.Empty;
        lbAddGame.text = string.Empty;
        lbId.text = string.Empty;
        lbIdGame.text = string.Empty;
        lbIp.text = string.Empty;
        lbIpGame.text = string.Empty;
        lbJushu.text = string.Empty;
        lbJushuGame.text = string.Empty;
        // The name labels get a loading text rather than being left blank.
        lbName.text = "加载中...";
        lbNameGame.text = "加载中...";
        lbRegTime.text = string.Empty;
        lbRegTimeGame.text = string.Empty;
    }
    private void SetImageCallBack() {
        texHead.mainTexture = ImageFactory.Self.GetCacheImage(Desk.Me.Uid);
    }
    /// <summary>
    /// Reads curPlayerUid when the callback runs. If another player was shown before the download
    /// finished, the texture shown is the newer player's.
    /// </summary>
    private void SetOtherImageCallBack() {
        texHeadGame.mainTexture = ImageFactory.Self.GetCacheImage(curPlayerUid);
    }
    /// <summary>
    /// Stops coroutines started on this component before hiding the panel.
    /// </summary>
    private void CloseOnClick(GameObject obj) {
        StopAllCoroutines();
        Hide();
    }

    /// <summary>
    /// Plays the shown player's recorded voice clip through the Yunva SDK while pausing the room's
    /// voice output.
    /// </summary>
    private void OnClickPreVoice(GameObject go) {
        Debug.Log("OnClickPreVoice");
        int currentUid = curPlayerUid;
        string path = UIVoice.Instance.GetPlayerVoicePath(currentUid);
        string url = UIVoice.Instance.GetPlayVoicesUrl(currentUid);
        Debug.Log("currentUid:" + currentUid + " path:" + path + " url:" + url);
        // An empty URL means there is nothing to play, so room voice is left untouched.
        if(string.IsNullOrEmpty(url)) {
            return;
        }
        // Room voice is paused for the clip. ResumeVoice is scheduled 11 seconds later as a
        // fallback, and any earlier pending call is cancelled first so only one remains. The
        // playback response cancels the fallback and resumes at once.
        UIVoice.Instance.Pause();
        CancelInvoke("ResumeVoice");
        Invoke("ResumeVoice", 11);
        // The popup is deactivated directly rather than through Hide, so its labels are not
        // cleared.
        gameObject.SetActive(false);
        YunvaIM.YunVaImSDK.instance.RecordStartPlayRequest(path, url, path, (resp) => {
            CancelInvoke("ResumeVoice");
            UIVoice.Instance.Resume();
        });
    }
    private void ResumeVoice() {
        UIVoice.Instance.Resume();
    }
    /// <summary>
    /// Matches the clicked object against the gift buttons. The matching index is sent to the room
    /// and used for the local animation, which targets the receiver's seat index looked up from
    /// curPlayerUid. The popup then closes.
    /// </summary>
    private void OnClickItem(GameObject go) {
        Debug.Log("OnClickItem");
        for(byte i = 0; i < btnItems.Length; i++) {
            Debug.Log("OnClickItem:" + i);
            if(go == btnItems[i]) {
                Debug.Log(Desk.Me.Nick + "对玩家" + curPlayerUid + "使用了道具" + i);
                //发送至房间 
                MessageLogic.SendMsg_3_10(3, 1, 0, Desk.Me.Uid, string.Empty, curPlayerUid, i);
                //显示动画   
                UIUserInfo.Self.UseRoomItem(0, Desk.GetPlayerByUid(curPlayerUid).PlayerIndex, i);
                Hide();
            }
        }
    }
}
