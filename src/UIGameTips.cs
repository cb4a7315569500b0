/*
 * Controls the center banner tip and the per-seat status icons on UIUserInfo. ShowCenterTip picks
 * the banner text from a tip code and widens the background to fit. ShowPlayerTips switches on one
 * seat's bid, ready, finish or rubbing icon, and HidePlayerTip and HideAllPlayerTip switch them
 * off. A separate sprite marks a local player who is not in the current hand, and Clear resets
 * everything.
 */
using UnityEngine;
//UIGameTips

public class UIGameTips : MonoBehaviour
{
    public static  UIGameTips  Self = null;

    GameObject objTip;                      //提示
    UILabel lbTip;
    UILabel lbNameTip;
    UISprite spTipBg;

    GameObject NotInGameTips;               // 旁观中或者当局下一把中
    UISprite NotInGameTipsSprite;

    void Start()
    {
        // Only the first instance to run Start registers as Self and caches its widgets. The
        // banner and the not-in-game sprite start hidden, and the banner color is applied at once.
        if (Self == null)
        {
            Self = this;

            objTip = transform.Find("Bg").gameObject;
            lbTip = objTip.transform.Find("Label").GetComponent<UILabel>();
            // The child name label overlays the banner and is shown only for the owner-start tip.
            lbNameTip = Utility.FindChild(lbTip, "Label").GetComponent<UILabel>();
            lbNameTip.gameObject.SetActive(false);
            spTipBg = transform.Find("Bg").GetComponent<UISprite>();

            NotInGameTips = transform.Find("NotInGameTips").gameObject;
            NotInGameTipsSprite = NotInGameTips.GetComponent<UISprite>();
            NotInGameTips.SetActive(false);

            HideCenterTip();
            UpdateZM();
        }
    }

    public void UpdateZM()
    {
        // Returns early before Start has cached objTip, so it is harmless to call early.
        if (objTip == null)
        {
            return;
        }

        // zmIndex 1 selects color1, and any other value selects color2.
        if (GameConfig.zmIndex == 1)
        {
            objTip.GetComponent<UISprite>().color = GameConfig.color1;
        }
        else
        {
            objTip.GetComponent<UISprite>().color = GameConfig.color2;
        }
    }

    public void Clear()
    {
        HideNotInGameTips();
        HideAllPlayerTip(true);
        lbTip.text = string.Empty;
        HideCenterTip();
    }

    public void ShowNotInGameTips()
    {
        NotInGameTips.SetActive(true);
        // The sprite depends on whether the local player is in the U_STATE_SIDE state or in any
        // other state.
        if (Desk.Me.playState.playState == UserState.U_STATE_SIDE)
        {
            NotInGameTipsSprite.spriteName = "icon_g_nzzpg";
        }
        else
        {
            NotInGameTipsSprite.spriteName = "icon_g_ddxyj";
        }
    }

    public void HideNotInGameTips()
    {
        NotInGameTips.SetActive(false);
    }
    /// <summary>
    /// 隐藏屏幕提示
    /// </summary>
    public void HideCenterTip()
    {
        objTip.SetActive(false);
    }

    public void HidePlayerTip(byte playerIndex)
    {
        // playerIndex is a byte, so the >= 0 test always holds and only the upper bound matters.
        if (playerIndex < 6 && playerIndex >= 0)
        {
            UIUserInfo.Self.objGetBankerTip[playerIndex].SetActive(false);
            // Ready icons are left showing while the local player is in the U_STATE_OVER state.
            if (Desk.Me.playState.playState != UserState.U_STATE_OVER)
            {
                UIUserInfo.Self.objPrepareTip[playerIndex].SetActive(false);
            }
            UIUserInfo.Self.objRubbingTip[playerIndex].SetActive(false);
            UIUserInfo.Self.spFinish[playerIndex].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 隐藏玩家提示
    /// </summary>
    public void HideAllPlayerTip(bool includeMe)
    {
        Debug.Log("隐藏所有玩家提示");
        byte startIndex = 1;
        // With includeMe false, the loop starts at index 1 and leaves seat 0's icons as they are.
        if (includeMe)
        {
            startIndex = 0;
        }
        for (byte i = startIndex; i < 6; i++)
        {
            HidePlayerTip(i);
        }
    }

    public string GetCurTip()
    {
        return lbTip.text;
    }
    public void ShowCenterTip(byte opt)
    {
        // Codes outside 0 to 17 return with no change, so the banner keeps its current state and
        // text.
        if (opt >= 0 && opt < 18)
        {
            objTip.SetActive(true);
        }
        else
        {
            return;
        }
        Debug.Log("ShowCenterTip opt:" + opt);
        Debug.Log("ShowCenterTip curTip:" + lbTip.text);
      
        // The name overlay is hidden by default, and only the owner-start case turns it back on.
        lbNameTip.gameObject.SetActive(false);
        switch (opt)
        {
            case (byte)TipOpt.S_WAITXZ_C:
                lbTip.text = GameString.cnString.Tp_wait;
                break;
            case (byte)TipOpt.S_QIANGZHUANG2_C:       //等待抢庄
                lbTip.text = GameString.cnString.WaitBanker;
                break;
            case (byte)TipOpt.S_WAITXZ_S:
                lbTip.text = GameString.cnString.waitOtherXz;
                break;
            case (byte)TipOpt.S_PREPARE_C:      //请安全准备-仅自己可见
                lbTip.text = GameString.cnString.pleaseReady;
                break;
            case (byte)TipOpt.S_PREPARE_S:      //请安全准备-除了自己都可见
                lbTip.text = GameString.cnString.pleaseReady2;
                break;
            case (byte)TipOpt.S_OWNERSTART_S:       //等待#name开始游戏
                string str = GameString.cnString.waitStart;
                // Trailing NUL characters are stripped from the owner name, which is then fitted
                // to 8 with StringUtil.suitString and put in place of #name in the template.
                string strName = GameModel.Self.ownerName.TrimEnd((char)0x00);
                strName = StringUtil.suitString(strName, 8);
                str = str.Replace("#name", strName);
                lbTip.text = str;
                
                lbNameTip.text = strName;
                lbNameTip.gameObject.SetActive(true);
                break;
            case (byte)TipOpt.S_BUQIANG:    //	稍后庄家确定
                lbTip.text = GameString.cnString.getBanker;
                break;
            case (byte)TipOpt.S_OWNERBANKER_C:  // 房主坐庄
                lbTip.text = GameString.cnString.PublicBanker;
                break;
            case (byte)TipOpt.S_RANDOMBANKER_S
                : lbTip.text = GameString.cnString.RandomBanker;
                break;
            case (byte)TipOpt.S_WAITXZ2_C:      //等待其他玩家下注
                lbTip.text = GameString.cnString.waitXz;
                break;
            case (byte)TipOpt.S_XIAZHU_C:       //请下注
                lbTip.text = GameString.cnString.bet;
                break;
            case (byte)TipOpt.S_SHOWPOKER_C:        //请摊牌
                lbTip.text = GameString.cnString.showPattern;
                break;
            case (byte)TipOpt.S_SHUNIU_S:     //等待其他玩家搓牛
                lbTip.text = GameString.cnString.waitShuNiu;
                break;
            case (byte)TipOpt.S_BEGINBIPAI_S:        //开始比牌
                lbTip.text = GameString.cnString.begin_bipai;
                break;
            case (byte)TipOpt.S_OBERSERVE_S:        //你正在旁观
                lbTip.text = GameString.cnString.look;
                break;
            case (byte)TipOpt.S_PLAYEXIT_S:     //找桌中...
                lbTip.text = GameString.cnString.findDesk;
                break;
            case (byte)TipOpt.S_WAITNEXTTURN_C:     //下一局开始旁观
                lbTip.text = GameString.cnString.waitNextTurn;
                break;
            case (byte)TipOpt.S_READY_NEXT_GAME_C:
                lbTip.text = GameString.cnString.ready_next_game;
                break;
            // A code in range with no matching case leaves the previous text in place, although
            // the banner has already been shown.
            default:
                Debug.Log("ShowCenterTip opt有误:" + opt);
                break;
        }
        // The background is sized from the label's width plus 150; for example, a 300-wide label
        // gives a 450-wide background.
        spTipBg.width = lbTip.width + 150;
    }
    /// <summary>
    /// 显示玩家提示
    /// </summary>
    /// <param name="playerIndex">玩家位置</param>
    /// <param name="opt">操作</param>
    public void ShowPlayerTips(byte playerIndex, byte opt)
    {
        Debug.Log("showPlayerTips playerIndex:"+playerIndex+" opt:"+opt);
        if (playerIndex < 0 || playerIndex > 6)
        {
            Debug.LogError("UIGameTips::ShowPlayerTips 玩家索引号有误 playerIndex:" + playerIndex);
            return;
        }

        // Codes 0 to 4 set the banker-bid icon, 5 the ready icon, 6 the finish mark and 7 the
        // rubbing icon. Any other code hides the icons of every seat, including seat 0.
        switch (opt)
        {
            case 0:         //0-不抢0倍
                UIUserInfo.Self.objGetBankerTip[playerIndex].SetActive(true);
                UIUserInfo.Self.spGetBankerTip[playerIndex].spriteName = "buqiang";
                break;
            case 1:         //1-抢庄0倍
                UIUserInfo.Self.objGetBankerTip[playerIndex].SetActive(true);
                // A plain grab uses the x1 sprite when the banker mode is KanPai.
                if (Desk.brankerType != BrankerType.KanPai)
                {
                    UIUserInfo.Self.spGetBankerTip[playerIndex].spriteName = "qiangzhuang";
                }
                else
                {
                    UIUserInfo.Self.spGetBankerTip[playerIndex].spriteName = "qiang_x1";
                }
                
                break;
            case 2:         //2-抢庄2倍
                UIUserInfo.Self.objGetBankerTip[playerIndex].SetActive(true);
                UIUserInfo.Self.spGetBankerTip[playerIndex].spriteName = "qiang_x2";
                break;
            case 3:         //3-抢庄3倍
                UIUserInfo.Self.objGetBankerTip[playerIndex].SetActive(true);
                UIUserInfo.Self.spGetBankerTip[playerIndex].spriteName = "qiang_x3";
                break;
            case 4:         //4-抢庄4倍
                UIUserInfo.Self.objGetBankerTip[playerIndex].SetActive(true);
                UIUserInfo.Self.spGetBankerTip[playerIndex].spriteName = "qiang_x4";
                break;
            case 5:         //5-准备游戏
                UIUserInfo.Self.objPrepareTip[playerIndex].SetActive(true);
                UIUserInfo.Self.spPrepareTip[playerIndex].spriteName = "zhunbei";
                break;
            case 6:         //6-完成（牛牛比牌动画显示，除了本人）
                UIUserInfo.Self.spFinish[playerIndex].gameObject.SetActive(true);
                break;
            case 7:         //7-撮牛
                UIUserInfo.Self.objRubbingTip[playerIndex].gameObject.SetActive(true);
                break;
            default:
                HideAllPlayerTip(true);
                break;
        }
       // Both sprites are resized to their new images' native size, whichever code was handled.
       UIUserInfo.Self.spGetBankerTip[playerIndex].MakePixelPerfect();
       UIUserInfo.Self.spPrepareTip[playerIndex].MakePixelPerfect();
    }
}
