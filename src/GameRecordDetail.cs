#region 模块信息
/**************************************************************************
 * 模块说明：战绩记录之回放
 * 
 * 创建时间：2015.11.2
 * 
 * 版本号：V1.0.0
 *************************************************************************/
#endregion
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using LitJson;

/// <summary>
/// 游戏对战记录详情,解析json,整理游戏开局数据,调用战报
/// </summary>
public class GameRecordDetail : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to run Start; any later instance skips the button wiring and
    /// the initial hide.
    /// </summary>
    public static GameRecordDetail Self;

    /// <summary>
    /// Read only when the replay's top info is passed to UITopInfo, so callers must set it before
    /// the download finishes.
    /// </summary>
    public CoinType            coinTypeOfThisRecord;                        //记录战报时除去扣服务费后剩余的货币类型

    private GameObject btnClose;

    void Start ()
    {
        if (Self == null)
        {
            Self = this;
            btnClose = transform.Find("BtnClose").gameObject;
            // UIEventListener.Get attaches a listener to the close button, so clicks on it reach
            // OnClick.
            UIEventListener.Get(btnClose).onClick = OnClick;
            // The panel starts hidden and becomes visible only when ShowRecordDetail calls Show.
            Hide();
        }
    }

    void OnClick(GameObject go)
    {
        if(go == btnClose)
        {
            // Leaving the replay comes first: it restores the hall and clears Desk and Room before
            // this panel hides itself.
            HidePlayback();
            Hide();
        }
    }

    //组织查询战绩详情的参数
    public void ShowRecordDetail(string juhao)
    {
        // Takes a round number, builds the request parameters "round" and "key", shows the panel
        // and starts the download coroutine.
        Debug.Log("juhao=" + juhao);
        //组织参数
        Dictionary<string, string> tdParam = new Dictionary<string, string>();
        //round
        tdParam.Add("round", juhao);
        //key
        string strContent = juhao + "enckey";
        // The key is the MD5 hash of the round number with a fixed suffix appended, so it changes
        // with every round.
        tdParam.Add("key", GameMath.getMd5Hash(strContent));
        // The panel is shown before the request starts, so it is already visible while the
        // download is pending.
        Show();
        StartCoroutine(DownLoadDetail(GameConfig.URL_GetReplay, tdParam));
    }

    /// <summary>
    /// Builds a GET URL from the parameters, waits for the response, parses it and hands the
    /// rebuilt seats, chips, cards and table info to the game UI.
    /// </summary>
    IEnumerator DownLoadDetail(string url, Dictionary<string, string> post)
    {
        //组织URL
        StartCoroutine("LoadingDetailTimeout");
        int index = 0;
        foreach(KeyValuePair<string, string> pair in post)
        {
            // The first pair is joined with '?' and each later pair with '&'; for example,
            // "url?round=R&key=H".
            if(index == 0)
            {
                url = url + "?" + pair.Key + "=" + pair.Value;
            }
            else
            {
                url = url + "&" + pair.Key + "=" + pair.Value;
            }
            index = index + 1;
        }
        Debug.Log(url);
        WWW www = new WWW(url);

        yield return www;

        UITip.Self.Hide();
        StopCoroutine("LoadingDetailTimeout");

        // An empty body counts as a failure, the same as a non-"0" status below.
        if (string.IsNullOrEmpty(www.text))
        {
            UITip.Self.ShowTip("获取详情失败", 3f, false);
        }
        else
        {
            Debug.Log(www.text);
            JsonData jd = JsonMapper.ToObject(www.text);
            // Only status "0" counts as success; any other status ends the coroutine with a tip
            // and leaves the panel shown.
            if (!jd["status"].ToString().Equals("0"))
            {
                UITip.Self.ShowTip("获取详情失败", 3f, false);
                yield break;
            }
            JsonData results = jd["Results"];
            // Only an array of results goes on to build a replay; each element describes one
            // seated player.
            if( results != null && results.IsArray)
            {
                //战报总数
                int resultCount = results.Count;

                List<PlaybackPlayerInfo> lsPlayerInfo = new List<PlaybackPlayerInfo>();
                List<PlaybackChipInfo> lsChipInfo = new List<PlaybackChipInfo>();
                List<PlaybackPokerInfo> lsPokerInfo = new List<PlaybackPokerInfo>();

                // These start at sentinel values and are overwritten by every record, so the
                // values from the last record are the ones used.
                byte   bankerIndex = byte.MaxValue;
                string jhNo        = string.Empty;
                int    deskId      = int.MaxValue;
                long   deskConsume = long.MaxValue;
                byte   zjType      = byte.MaxValue;
                // Stays 0 if no record carries the local player's uid, and then the seats below
                // keep their absolute numbering.
                byte   mySite      = 0;

                for (byte i = 0; i < resultCount; i++)
                {
                    JsonData jsonData = results[i];

                    string nick = Utility.CutString(jsonData["nick"].ToString().TrimEnd('\n'), 12, "...");
                    long   uid = long.Parse(jsonData["uid"].ToString());
                    byte   head = byte.Parse(jsonData["head"].ToString());
                    string cno = jsonData["senum"].ToString();
                    int    did = int.Parse(jsonData["deskid"].ToString());
                    int    zhuangjia = int.Parse(jsonData["zhuangjia"].ToString());
                    long   currentCoint = long.Parse(jsonData["currentcoin"].ToString());
                    byte   poker_type = byte.Parse(jsonData["cardtype"].ToString());
                    byte   playType = byte.Parse(jsonData["playtype"].ToString()); //1是厅房，2是通比斗地主，3是抢庄斗地主
                    int    siteId = int.Parse(jsonData["site"].ToString());
                    // A seat outside 0..6 becomes 6; the remapping below only converts seats under
                    // 6, so 6 stays 6.
                    if (siteId < 0 || siteId > 6)
                    {
                        siteId = 6;
                    }


                    string pokerValue = jsonData["cards"].ToString();
                    long   winlose = long.Parse(jsonData["defen"].ToString());
                    long   bet = long.Parse(jsonData["jifen"].ToString());
                    long   deal = long.Parse(jsonData["dijin"].ToString());
                    long   chip = long.Parse(jsonData["xiazcoin"].ToString());

                    Debug.Log("     详情数据 nick:" + nick + " uid:" + uid + " head:" + head
                        + " curCoin:" + currentCoint + " pokerValue:" + pokerValue + " patternType:" + poker_type
                        + " siteid:" + siteId + " winlose:" + winlose + " bet:" + chip + " playType:" + playType
                        + " juhao:" + cno + " deskid:" + did + " bankerIndex:" + zhuangjia + " dijin:" + deal);
                    PlaybackPlayerInfo playerInfo = new PlaybackPlayerInfo((byte)siteId, nick, head, currentCoint);
                    PlaybackChipInfo chipInfo = new PlaybackChipInfo((byte)siteId, winlose, chip);
                    PlaybackPokerInfo pokerInfo = new PlaybackPokerInfo((byte)siteId, pokerValue, poker_type);
                    lsPlayerInfo.Add(playerInfo);
                    lsChipInfo.Add(chipInfo);
                    lsPokerInfo.Add(pokerInfo);
                    bankerIndex = (byte)zhuangjia;
                    deskId = did;
                    jhNo = cno;
                    deskConsume = deal;
                    zjType = playType;
                    // The record whose uid matches the local player fixes the reference seat for
                    // the remapping.
                    if (uid == Desk.Me.Uid)
                    {
                        mySite = (byte)siteId;
                    }
                }
                //先将siteId转换为playerIndex
                foreach (var item in lsPlayerInfo)
                {
                    if (item.playerIndex < 6)
                    {
                        item.playerIndex += 6;
                        item.playerIndex -= mySite;
                        item.playerIndex %= 6;
                    }
                }
                foreach (var item in lsChipInfo)
                {
                    if (item.playerIndex < 6)
                    {
                        item.playerIndex += 6;
                        item.playerIndex -= mySite;
                        item.playerIndex %= 6;
                    }
                }
                foreach (var item in lsPokerInfo)
                {
                    if (item.playerIndex < 6)
                    {
                        item.playerIndex += 6;
                        item.playerIndex -= mySite;
                        item.playerIndex %= 6;
                    }
                }

                // The banker seat is rotated the same way; an out-of-range banker becomes 6, the
                // same value the seats use for out of range.
                if (bankerIndex >= 0 && bankerIndex < 6)
                {
                    bankerIndex += 6;
                    bankerIndex -= mySite;
                    bankerIndex %= 6;
                }
                else
                {
                    bankerIndex = 6;
                }
                UIUserInfo.Self.PlaybackShowPlayer(lsPlayerInfo, bankerIndex);
                UIChip.Self.PlaybackShowWinLose(lsChipInfo);
                UIPoker.Self.PlaybackShowPokerAndPattern(lsPokerInfo);
                UITopInfo.Self.PlaybackSetInfo(deskId, jhNo, (BrankerType)zjType, deskConsume, coinTypeOfThisRecord);
                // Switches to the game view only after every UI part has its replay data.
                SetPlayback();
            }
        }
    }

    /// <summary>
    /// Puts the game into replay mode: it hides the menu and chat buttons, sets the playback flag
    /// and shows the game screen.
    /// </summary>
    void SetPlayback()
    {
        UIMenu.Self.HideMenuButton();
        UIChat.Self.HideBtnChat();

        GameRun.Self.isPlayback = true;
        UIGlobal.ShowGame();
    }

    /// <summary>
    /// Reverses SetPlayback and then clears Desk and Room, so the next replay or game starts from
    /// an empty table.
    /// </summary>
    public void HidePlayback()
    {
        //从战报切换到大厅
        GameRun.Self.isPlayback = false;
        UIChat.Self.ShowBtnChat();
        UIMenu.Self.ShowMenuButton();
        UIGlobal.ShowHall();
        //清掉场景
        Desk.Clear();
        Room.Clear();
    }

    private string GetTimeStamp()
    {
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }

    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fires only if not stopped by name in DownLoadDetail within 10 seconds; it replaces any
    /// current tip with a read-failure message.
    /// </summary>
    IEnumerator LoadingDetailTimeout()
    {
        yield return new WaitForSeconds(10);
        UITip.Self.Hide();
        UITip.Self.ShowTip("读取牌局信息失败", 3f, false);
    }
}

/// <summary>
/// 回放玩家信息
/// </summary>
public class PlaybackPlayerInfo
{
    /// <summary>
    /// Starts as the absolute seat from the record and is rewritten in place to the seat relative
    /// to the local player.
    /// </summary>
    public byte     playerIndex = 0;
    public string   nick        = string.Empty;
    public long     curCoin     = 0L;
    public byte     headId;

    public PlaybackPlayerInfo(byte _playerIndex, string _nick, byte _headId, long _curCoin)
    {
        playerIndex = _playerIndex;
        nick = _nick;
        curCoin = _curCoin;
        headId = _headId;
    }
}

/// <summary>
/// 回放筹码,输赢结果
/// </summary>
public class PlaybackChipInfo
{
    public byte     playerIndex = 0;
    public long     winlose = 0L;
    public long     bet     = 0L;

    public PlaybackChipInfo(byte _playerIndex, long _winlose, long _bet)
    {
        playerIndex = _playerIndex;
        winlose = _winlose;
        bet = _bet;
    }
}

/// <summary>
/// 回放扑克信息,牌型
/// </summary>
public class PlaybackPokerInfo
{
    /// <summary>
    /// Holds the seat, which DownLoadDetail rotates so that the local player is 0.
    /// </summary>
    public byte     playerIndex = 0;
    /// <summary>
    /// 牌型:1表示类型1牛1[1牛牛1,2有牛1,3无牛1,4四花牛1,5五花牛1,6炸弹牛1,7五小牛
    /// </summary>
    public byte     patternType = 0;
    public byte     patternType_jinHua = 0;

    /// <summary>
    /// Fixed at five cards; slots not filled by the parsed string stay 0.
    /// </summary>
    public int[]    pokerValues = new int[5];

    public PlaybackPokerInfo(byte _playerIndex, string _pokerValues, byte _patternType)
    {
        playerIndex = _playerIndex;

        // Expects the cards as '|'-separated integers, at most five, because each part goes into
        // the next slot of the five-slot array.
        string[] strValues = _pokerValues.Split('|');
        for (int i = 0; i < strValues.Length; i ++)
        {
            pokerValues[i] = int.Parse(strValues[i]);
        }

        patternType = _patternType;
    }

    
}
