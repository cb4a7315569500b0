/*
 * One game-record entry: a header with date, play type, banker type, room key, rounds and base
 * score, and up to six player rows. SetCombatItemData places the local player in row 0 and the
 * others after, marks the room owner, and badges the highest and lowest scores. Detail rebuilds a
 * CombateItemData from the row labels and passes it with offlineKey to onClickItem. Share builds a
 * list for UIEndCount, shows that panel and captures it. Negative scores are displayed in a
 * shifted character form by OffsetWinLoseNum and shifted back when read from labels. Init must run
 * before SetCombatItemData; it ends with Clear, which hides the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICombatItem : MonoBehaviour
{
    /// <summary>
    /// Backing field for Visible; setting Visible also toggles the GameObject.
    /// </summary>
    private bool visible;
    private string offlineKey;
    /// <summary>
    /// Every per-row array has six slots, indexed by display row, not by the data's player index.
    /// </summary>
    private GameObject[] objOwners = new GameObject[6];
    private GameObject[] objItems = new GameObject[6];
    private UILabel[] nickLabels = new UILabel[6];
    private UILabel[] scoreLabels = new UILabel[6];
    private UILabel[] uidLabels = new UILabel[6];
    private UISprite[] spAchievement = new UISprite[6];
    private UISprite[] spBg = new UISprite[6];
    private UITexture[] texHead = new UITexture[6];

    private bool isInit;

    /// <summary>
    /// Receives offlineKey and the rebuilt data when Detail is clicked; it may be left null.
    /// </summary>
    public ClickItem onClickItem;

    private UILabel lbDate;
    private UILabel lbPlayType;
    private UILabel lbBrankerType;
    private UILabel lbRoomNo;
    private UILabel lbTurnNum;
    private UILabel lbDifen;

    private UISprite spBigBg;

    private Color cWin = new Color32(166, 10, 7, 255);
    private Color cLose = new Color32(10, 114, 10, 230);

    /// <summary>
    /// Background heights: fewer than 4 players uses the half height, otherwise the full one.
    /// </summary>
    private int halfHeightBg = 253;
    private int fullHeightBg = 442;

    private CombateItemData _itemData;

    public bool Visible
    {
        get { return visible; }
        set
        {
            visible = value;
            gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Child lookup and listener wiring happen once. Clear runs on every call, so a reused entry
    /// always starts empty and hidden.
    /// </summary>
    public void Init()
    {
        if (!isInit)
        {
            isInit = true;
            var header = transform.FindChild("header");
            var btnShare = header.Find("Share").gameObject;
            var btnDetail = header.Find("Detail").gameObject;

            lbDate = header.Find("Date").GetComponent<UILabel>();
            lbPlayType = header.Find("PlayType").GetComponent<UILabel>();
            lbBrankerType = header.Find("BrankerType").GetComponent<UILabel>();
            lbRoomNo = header.Find("RoomNo/Label").GetComponent<UILabel>();
            lbTurnNum = header.Find("TurnNum/Label").GetComponent<UILabel>();
            lbDifen = header.Find("Difen/Label").GetComponent<UILabel>();

            spBigBg=transform.Find("Bg").GetComponent<UISprite>();
            // Rows are the children named Item0 to Item5, and each has the same sub-paths.
            for (var i = 0; i < nickLabels.Length; i++)
            {
                objItems[i] = transform.FindChild("Item" + i).gameObject;
                nickLabels[i] = Utility.FindChild(objItems[i], "Name/Label").GetComponent<UILabel>();
                scoreLabels[i] = Utility.FindChild(objItems[i], "Score/Label").GetComponent<UILabel>();
                uidLabels[i] = Utility.FindChild(objItems[i], "ID/Label").GetComponent<UILabel>();
                spBg[i] = Utility.FindChild(objItems[i], "Bg").GetComponent<UISprite>();
                spAchievement[i] = Utility.FindChild(objItems[i], "Nick").GetComponent<UISprite>();
                texHead[i] = Utility.FindChild(objItems[i], "Head").GetComponent<UITexture>();
                objOwners[i] = Utility.FindChild(objItems[i], "Owner").gameObject;
                objItems[i].SetActive(false);
            }

            UIEventListener.Get(btnShare).onClick = OnClickShare;
            UIEventListener.Get(btnDetail).onClick = OnClickDetail;
        }
        Clear();
    }

    /// <summary>
    /// Also hides the shared UIEndCount panel that Share opens.
    /// </summary>
    private void Clear()
    {
        _itemData = null;
        offlineKey = string.Empty;
        lbDate.text = string.Empty;
        for (var i = 0; i < nickLabels.Length; i++)
        {
            nickLabels[i].text = string.Empty;
            scoreLabels[i].text = string.Empty;
            uidLabels[i].text = string.Empty;
            objOwners[i].SetActive(false);
            objItems[i].SetActive(false);
        }
        UIEndCount.Self.Hide();
        Visible = false;
    }

    /// <summary>
    /// Makes the entry visible and fills it. playType and brankerType are parsed with byte.Parse
    /// and cast to their enums, so they must be numeric strings from 0 to 255.
    /// </summary>
    public void SetCombatItemData(CombateItemData data)
    {
        Debug.Log("SetCombatItemData owner:"+data.ownerName);
        Visible = true;
        _itemData = data;
        lbDate.text = _itemData.date.Replace('-', '/');
        lbBrankerType.text = BrankerTypeName.GetTypeName((BrankerType)(byte.Parse(_itemData.brankerType)));
        lbPlayType.text = PlayTypeName.GetPlayTypeName((PlayType)(byte.Parse(_itemData.playType)));
        lbDifen.text = _itemData.difen;
        lbRoomNo.text = _itemData.tableKey;
        lbTurnNum.text = _itemData.rounds;
        offlineKey = _itemData.offlinekey;
        var hasSelf = false;
        var maxNum = 0L;
        var minNum = 0L;
        if (data.playerNum < 4)
        {
            spBigBg.height = halfHeightBg;
        }
        else
        {
            spBigBg.height = fullHeightBg;
        }
        // Seats with a null score are skipped. If the local player is at data index 2, the rows
        // fill as follows: index 0 goes to row 1, index 1 to row 2, index 2 to row 0, and index 3
        // to row 3.
        for (int i=0;i<nickLabels.Length;i++)
        {
            if (_itemData.scores[i] == null)continue;
            if (i < nickLabels.Length)
            {
                // Only positive scores get a "+" prefix. A score of 0 passes through
                // OffsetWinLoseNum unchanged, because it has no '-'.
                var isWin = (long.Parse(_itemData.scores[i])>0);
                if (_itemData.uids[i] == Desk.Me.Uid.ToString())
                {
                    objOwners[0].SetActive(_itemData.uids[i].ToString() == _itemData.ownerUid);
                    nickLabels[0].text = _itemData.names[i].CutString(8, "...");
                    scoreLabels[0].text = isWin ? "+" + _itemData.scores[i] : "" + OffsetWinLoseNum(_itemData.scores[i]);
                    uidLabels[0].text = _itemData.uids[i];

                    spBg[0].spriteName="bg_bjjs_per_mine";
                    // The local player's head comes from the image cache; other heads are
                    // downloaded into their textures.
                    texHead[0].mainTexture = ImageFactory.Self.GetCacheImage(int.Parse(_itemData.uids[i]));
                    objItems[0].SetActive(true);
                    hasSelf = true;
                }
                else
                {
                    var index = hasSelf ? i : i + 1;
                    objOwners[index].SetActive(_itemData.uids[i].ToString() == _itemData.ownerUid);
                    nickLabels[index].text = _itemData.names[i].CutString(8, "...");
                    scoreLabels[index].text = isWin ? "+" + _itemData.scores[i] : "" + OffsetWinLoseNum(_itemData.scores[i]);
                    uidLabels[index].text = _itemData.uids[i];

                    spBg[index].spriteName="bg_bjjs_per";
                    ImageFactory.Self.DownloadImage(int.Parse(_itemData.uids[i]), texHead[index]);
                    objItems[index].SetActive(true);
                }
                spAchievement[i].gameObject.SetActive(false);

                // Because max and min start at 0, max never drops below 0 and min never rises
                // above 0. Scores of 30, 10 and -40 give max 30 and min -40; all zeros give 0 and
                // 0, so no badges are set.
                var score = long.Parse(_itemData.scores[i]);
                if (score > maxNum)
                {
                    maxNum = score;
                }

                if (score < minNum)
                {
                    minNum = score;
                }

            }
        }

        // Badges are set only when the scores differ. The row index is recomputed with the same
        // self-first rule as the loop above. Scores are matched as strings against the ToString of
        // max and min.
        if (maxNum != minNum)
        {
            hasSelf = false;
            for (var i = 0; i < nickLabels.Length; i++)
            {
                var index = hasSelf ? i : i + 1;
                if (_itemData.uids[i] == Desk.Me.Uid.ToString())
                {
                    index = 0;
                }
                if (_itemData.scores[i] == maxNum.ToString())
                {
                    spBg[index].spriteName = _itemData.uids[i] == Desk.Me.Uid.ToString() ? "bg_bjjs_per_mine" : "bg_bjjs_per";
                    spAchievement[index].spriteName = "tips_dayingjia";
                    spAchievement[index].gameObject.SetActive(true);
                }

                if (_itemData.scores[i] == minNum.ToString())
                {
                    spBg[index].spriteName = _itemData.uids[i] == Desk.Me.Uid.ToString() ? "bg_bjjs_per_mine" : "bg_bjjs_per";
                    spAchievement[index].spriteName = "tips_tuhao";
                    spAchievement[index].gameObject.SetActive(true);
                }

                if (_itemData.uids[i] == Desk.Me.Uid.ToString())
                {
                    hasSelf = true;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing until data with an offlinekey has been set. Labels are read back and shifted
    /// scores are restored with isReturn true; a "+30" label passes through unchanged. With the
    /// local player in row 0, slot 1 first receives that same row and is then overwritten by row 1,
    /// so the slots end up matching the rows.
    /// </summary>
    private void OnClickDetail(GameObject go)
    {
        if (string.IsNullOrEmpty(offlineKey)) return;
        var tempData = new CombateItemData();
        var hasSelf = false;
        tempData.ownerUid = _itemData.ownerUid;
        tempData.playType = _itemData.playType;
        tempData.brankerType = _itemData.brankerType;
        for (var i = 0; i < scoreLabels.Length; i++)
        {
            var j = hasSelf ? i : i + 1;
            if (uidLabels[i].text.Equals(Desk.Me.Uid.ToString()))
            {
                hasSelf = true;
                tempData.uids[0] = uidLabels[i].text;
                tempData.names[0] = nickLabels[i].text;
                tempData.scores[0] = OffsetWinLoseNum(scoreLabels[i].text, true);
            }
            tempData.uids[j] = uidLabels[i].text;
            tempData.names[j] = nickLabels[i].text;
            tempData.scores[j] = OffsetWinLoseNum(scoreLabels[i].text, true);
        }

        if (onClickItem != null) onClickItem(offlineKey, tempData);

    }

    /// <summary>
    /// Parses the header fields again from _itemData, fills UIEndCount in hall mode, shows it and
    /// then captures the share image.
    /// </summary>
    private void OnClickShare(GameObject go)
    {
        var list = GetHallShareDataList();
        var playType = byte.Parse(_itemData.playType);
        var difen = int.Parse(_itemData.difen);
        var rounds = int.Parse(_itemData.rounds);
        var dateTime = _itemData.date;

        UIEndCount.Self.SetEndCountInHall(_itemData.tableKey, playType, byte.Parse(_itemData.brankerType), difen,
            rounds, dateTime, list);
        UIEndCount.Self.Show(true);
        UICaptureShare.Self.CaptureShare(false);
    }

    /// <summary>
    /// 从网络获取的数据里面搜集最大赢家、
    /// 让UI能够分析显示自己是不是最大赢家
    /// </summary>
    /// <returns></returns>
    List<UIEndCount.EndCountDataInHall> GetHallShareDataList()
    {
        var maxCoins = 0L;
        var minCoins = 0L;

        var shareDataList = new List<UIEndCount.EndCountDataInHall>();
        for (var i = 0; i < 6; i++)
        {
            if (Utility.IsNullOrEmpty(_itemData.names[i]))
                continue;
            var item = new UIEndCount.EndCountDataInHall();
            item.nick = _itemData.names[i];
            item.uid = int.Parse(_itemData.uids[i]);
            item.score = long.Parse(_itemData.scores[i]);
            item.isOwner = _itemData.uids[i].ToString() == _itemData.ownerUid;
            shareDataList.Add(item);
            if (item.score > maxCoins)
            {
                maxCoins = item.score;
            }
            if (item.score < minCoins)
            {
                minCoins = item.score;
            }
        }

       

        if (maxCoins != minCoins)
        {
            for (var i = 0; i < shareDataList.Count; i++)
            {
                if (shareDataList[i].score == maxCoins) shareDataList[i].isBiggestWinnerOrLoser = 1;
                if (shareDataList[i].score == minCoins) shareDataList[i].isBiggestWinnerOrLoser = 2;
            }
        }

        return shareDataList;
    }

    /// <summary>
    /// 偏移输赢数
    /// </summary>
    /// <param name="num"></param>
    /// <param name="isReturn">true:返回正确的数 false:返回偏移后的数</param>
    /// <returns></returns>
    public string OffsetWinLoseNum(string num, bool isReturn = false)
    {
        // Assumes the '-' is the first character and shifts every character after it by 17 code
        // points. With the default false, "-12" becomes "-BC" because '1' (49) plus 17 is 'B'.
        // With isReturn true, "-BC" maps back to "-12". Strings without a '-' are returned
        // unchanged.
        if (!num.Contains("-")) return num;
        var chars = num.ToCharArray();
        var res = "-";
        for (var i = 1; i < chars.Length; i++)
        {
            if (!isReturn)
                chars[i] = Convert.ToChar(Convert.ToByte(chars[i]) + 17);
            else
                chars[i] = Convert.ToChar(Convert.ToByte(chars[i]) - 17);
            res += chars[i];
        }

        return res;
    }
}
