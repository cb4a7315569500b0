/*
 * Shows the round-by-round record of one table: it fetches the round list from the server, builds
 * one row per round from a hidden item template inside a scroll grid, and fills the header labels
 * with player names and the footer labels with totals. Clicking a row's detail button fetches that
 * round's cards, patterns, bets and banker flags, then animates the row open while the rows below
 * it slide down. UIDetailsDebug owns the row list and the single expanded index, and each
 * UIDetailsItem row calls back into it through delegates set when the row is created. Init must
 * run before LoadDetail, Hide or SetDetailTotal, because they use the labels and wait panel it
 * looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class UIDetailsDebug : MonoBehaviour
{
    /// <summary>
    /// Set by the constructor, so it points to the most recently constructed instance.
    /// </summary>
    public static UIDetailsDebug Self;

    private GameObject itemPrefab;
    private Transform gridTran;
    private UIScrollView scrollView;
    private LoadWaitMsg _UILoadWait;

    private bool isLerping = false;
    private bool isLoadingDetail = false;
    private bool isInit = false;

    /// <summary>
    /// These arrays have one slot per seat column, six in all, and every per-seat loop in this
    /// class relies on that size.
    /// </summary>
    private UILabel[] nameLabel = new UILabel[6];
    private List<UIDetailsItem> lsDetailsItems = new List<UIDetailsItem>();
    private UILabel[] lbTotalScore = new UILabel[6];
    /// <summary>
    /// Holds the uids of the first record shown, column by column. SetDetailTotal matches totals
    /// against these, so it only fills labels after ShowDetails has run.
    /// </summary>
    private string[] sUids = new string[6];

    private Color cWin = new Color32(0xda, 0x1c, 0x1c, 0xff);
    private Color cLose = new Color32(0x0f, 0x70, 0x0d, 0xff);
    private Color cNormal = new Color32(0x96, 0x60, 0x3f, 0xff);
    private Color cMyName = new Color32(195, 32, 0, 255);
    private Color cOthersName = new Color32(191, 72, 1, 255);

    /// <summary>
    /// Durations are in seconds. Heights are sprite pixel heights: a collapsed row keeps
    /// iCloseDetailHeight and an opened row reaches iOpenDetailHeight.
    /// </summary>
    private float fCloseDetailTime = 0.2f; //收起详情的时间
    private float fOpenDetailTime = 0.3f; //打开详情的时间
    private int iCloseDetailHeight = 4; //收起详情后的高度
    private int iOpenDetailHeight = 154; //打开详情的高度

    /// <summary>
    /// Index of the one expanded row, or -1 when none is open. At most one row is expanded at a
    /// time.
    /// </summary>
    private int iCurIndex = -1;

    private UIDetailsDebug()
    {
        Self = this;
    }

    /// <summary>
    /// The scene lookups run only once, guarded by isInit. Clear runs on every call, so calling
    /// Init again resets the whole panel. LoadWait is looked up on the parent, which makes it a
    /// sibling of this panel.
    /// </summary>
    public void Init()
    {
        if (!isInit)
        {
            isInit = true;
            _UILoadWait = transform.parent.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
            itemPrefab = transform.Find("Item").gameObject;
            scrollView = transform.Find("ScrollView").GetComponent<UIScrollView>();
            gridTran = transform.Find("ScrollView/Grid");

            for (int i = 0; i < nameLabel.Length; i++)
            {
                nameLabel[i] = transform.FindChild("Top/player" + i).GetComponent<UILabel>();
            }
            for (int i = 0; i < lbTotalScore.Length; i++)
            {
                lbTotalScore[i] = transform.FindChild("Total/player" + i).GetComponent<UILabel>();
            }
        }
        Clear();
    }

    /// <summary>
    /// Appends num rows after the existing ones and spaces each row 70 units down. Example: with 3
    /// rows and num 2, the new rows get indexes 3 and 4 at y -210 and -280. Init has to run before
    /// Index is set, because the Index setter uses objBg, which Init finds.
    /// </summary>
    private void InitDetailItems(int num)
    {
        int curCount = lsDetailsItems.Count;
        for (int i = 0; i < num; i++)
        {
            GameObject go = Instantiate(itemPrefab);
            go.transform.parent = gridTran;
            go.transform.localPosition = new Vector3(0, (-70) * (curCount + i), 0);
            go.transform.localScale = Vector3.one;
            UIDetailsItem uidi = go.GetComponent<UIDetailsItem>();
            uidi.Init();
            uidi.Index = (curCount + i);
            uidi.onclickReplay = RequestReplay;
            uidi.onClickRoundDetail = RequestRoundDetail;
            lsDetailsItems.Add(uidi);
        }
    }

    /// <summary>
    /// Returns whether the panel was open, so a caller can tell if this call consumed a back
    /// action. Stopping the coroutines keeps pending requests and animations from writing into rows
    /// that were just cleared. The two flags are reset here by hand because the stopped coroutines
    /// never reach their own resets.
    /// </summary>
    public bool Hide()
    {
        bool wasVisible = gameObject.activeSelf;
        if (wasVisible)
        {
            StopAllCoroutines();
            isLerping = false;
            isLoadingDetail = false;
            _UILoadWait.HideUI();
            Clear();
            gameObject.SetActive(false);
        }
        return wasVisible;
    }

    /// <summary>
    /// Clear runs before the request so rows from the previous table disappear at once. The wait
    /// message hides itself through its callback, and DetailsIE also hides it as soon as the
    /// response arrives.
    /// </summary>
    public void LoadDetail(string tablekey)
    {
        transform.gameObject.SetActive(true);
        Clear();
        _UILoadWait.ShowWaitingMsg("加载数据中...", 15, () =>
        {
            _UILoadWait.HideUI();
        });
        StartCoroutine(DetailsIE(tablekey));
    }

    /// <summary>
    /// Every failure (a network error, an empty body, a result other than 200, or an empty data
    /// array) leaves the cleared list on screen and shows no message.
    /// </summary>
    private IEnumerator DetailsIE(string tablekey)
    {

        // The sign is the MD5 of the table key, the timestamp and GameConfig.Md5Key joined in that
        // order. The same timestamp goes into the query string.
        int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        string key = tablekey + timestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
        string url = string.Format("https://game.server.example:443/Poker/Niuniu/getCombatDetail?offlinekey={0}&timestamp={1}&sign={2}", tablekey, timestamp, sign);
        // EscapeUriString percent-encodes characters that are not allowed in a URI, such as spaces
        // in the table key.
        WWW www = new WWW(Uri.EscapeUriString(url));
        yield return www;
        _UILoadWait.HideUI();
        Debug.Log("DetailsIE url=" + url);
        Debug.Log("DetailsIE result=" + www.text);
        if (string.IsNullOrEmpty(www.error))
        {
            var data = www.text;
            if (!string.IsNullOrEmpty(data))
            {
                JsonData jsdArray = JsonMapper.ToObject(data);
                var resultCode = jsdArray["result"];
                // The result field may be a JSON number or a string, because ToString followed by
                // int.Parse accepts both. A non-numeric value throws and ends the coroutine.
                if (resultCode != null && int.Parse(resultCode.ToString()) == 200)
                {
                    JsonData recordArray = jsdArray["data"];
                    if (recordArray.IsArray && recordArray.Count > 0)
                    {
                        //返回的记录数据data
                        List<DetailsItemData> DetailsData = new List<DetailsItemData>();
                        for (int i = 0; i < recordArray.Count; i++)
                        {
                            DetailsItemData idd = new DetailsItemData();
                            JsonData recordData = recordArray[i];
                            // The explicit JsonData casts expect senum, dtime, uid, nick and
                            // balance to be JSON strings and sort to be a JSON integer. Any other
                            // JSON type throws.
                            string round = (string)recordData["senum"];
                            int roundid = (int)recordData["sort"];
                            string date = (string)recordData["dtime"];
                            JsonData playerData = recordData["players"];
                            // Writes into six-slot arrays, so a record can hold at most six
                            // players. Seats with no player keep the "null" score sentinel set by
                            // the DetailsItemData constructor.
                            for (int j = 0; j < playerData.Count; j++)
                            {
                                string uid = (string)playerData[j]["uid"];
                                string name = (string)playerData[j]["nick"];
                                string score = (string)playerData[j]["balance"];
                                idd.uids[j] = uid;
                                idd.names[j] = name;
                                idd.scores[j] = score;
                            }
                            idd.juhao = round;
                            idd.jushu = roundid.ToString();
                            // Inserting at the front reverses the server order. For example, A,B,C
                            // becomes C,B,A, so the last server record is shown first and supplies
                            // the header names.
                            DetailsData.Insert(0, idd);
                        }
                        ShowDetails(DetailsData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the panel and loads one round's detail into list position 0 without loading the round
    /// list.
    /// </summary>
    public void LoadRoundId(string roundId)
    {
        gameObject.SetActive(true);
        StartCoroutine(IeRoundDetail(roundId, 0));
    }
    private IEnumerator IeRoundDetail(string roundId, int indexItem)
    {

        // While this flag is true, the open animation's callback will not reveal the detail panel.
        // This request then reveals it when it finishes.
        isLoadingDetail = true;

        // Each call appends one new row, while the result is written to the row at indexItem.
        InitDetailItems(1);
        lsDetailsItems[indexItem].objLoadFail.SetActive(false);
        lsDetailsItems[indexItem].objLoading.SetActive(true);

        int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        string key = roundId + timestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
        string url = string.Format("https://game.server.example:443/Poker/Niuniu/getRoundDetail?round={0}&timestamp={1}&sign={2}", roundId, timestamp, sign);
        Debug.Log("RoundDetails url=" + url);
        WWW www = new WWW(Uri.EscapeUriString(url));
        yield return www;
        Debug.Log("RoundDetails result=" + www.text);

        // The spinner is hidden as soon as any response arrives, whether it succeeded or failed.
        lsDetailsItems[indexItem].objLoading.SetActive(false);

        // A network error, an empty body or a result other than 200 shows the load-failed marker.
        // A 200 result with an empty data array shows neither the marker nor any detail.
        if (string.IsNullOrEmpty(www.error))
        {
            if (!string.IsNullOrEmpty(www.text))
            {
                var data = www.text;
                JsonData jsdArray = JsonMapper.ToObject(data);
                var resultCode = jsdArray["result"];
                if (resultCode != null && int.Parse(resultCode.ToString()) == 200)
                {
                    JsonData recordArray = jsdArray["data"];
                    if (recordArray.IsArray && recordArray.Count > 0)
                    {
                        //返回的记录数据data
                        RoundDetailsItemData rdd = new RoundDetailsItemData();
                        for (int i = 0; i < recordArray.Count; i++)
                        {
                            JsonData recordData = recordArray[i];
                            // The array position i becomes the seat slot in RoundDetailsItemData,
                            // so more than six entries would run past its arrays.
                            string uid = (string)recordData["uid"];
                            string nick = (string)recordData["nick"];
                            string poker = (string)recordData["cards"];
                            string pattern = (string)recordData["cardtype"];
                            string pattern_jinhua = (string)recordData["cardtypejinhua"];
                            string siteId = (string)recordData["site"];
                            string bet = (string)recordData["xiazcoin"];
                            // A bet of exactly "0" marks the banker. For example, xiazcoin "0"
                            // shows the banker icon and hides the bet badge, while "50" shows a
                            // bet badge reading 50.
                            bool isBanker = bet == "0";
                            string endScore = (string)recordData["defen"];

                            // These two fields are parsed through ToString, so they may arrive as
                            // JSON numbers or as strings.
                            int sanGongWin = int.Parse(recordData["sgwinfenone"].ToString());
                            int jinHuaWin = int.Parse(recordData["jhwinfenone"].ToString());

                            Debug.Log("IeRoundDetail" + i + " uid:" + uid + " nick:" + nick + " poker:" + poker + " pattern:" + pattern + " steiId:" + siteId + " bet:" + bet + " isBanker:" + isBanker + " endScore:" + endScore);

                            rdd.names[i] = nick;
                            rdd.pokers[i] = poker;
                            rdd.sanGongWin[i] = sanGongWin;
                            rdd.jinHuaWin[i] = jinHuaWin;
                            // Pattern codes must be numeric strings from 0 to 255, or byte.Parse
                            // throws.
                            rdd.patterns[i] = byte.Parse(pattern);
                            rdd.pattern_jinhua[i] = byte.Parse(pattern_jinhua);
                            rdd.isBanker[i] = isBanker;
                            rdd.bets[i] = bet;
                        }
                        lsDetailsItems[indexItem].SetRoundDetail(rdd);
                        lsDetailsItems[indexItem].gameObject.SetActive(true);

                        // If the open animation is still running, the panel stays hidden here, and
                        // the animation's callback shows it once isLoadingDetail is false.
                        // Whichever finishes last, the request or the animation, reveals the
                        // detail, so the content never appears inside a half-grown background.
                        if (!isLerping)
                        {
                            lsDetailsItems[indexItem].SetDetail(true);
                        }

                        //从服务器取出该局结果至此完成
                    }
                }
                else
                {
                    lsDetailsItems[indexItem].objLoadFail.SetActive(true);
                }
            }
            else
            {
                lsDetailsItems[indexItem].objLoadFail.SetActive(true);
            }
        }
        else
        {
            Debug.LogError(www.error);
            lsDetailsItems[indexItem].objLoadFail.SetActive(true);
        }

        // Clearing the flag lets an open animation that ends later show the detail.
        isLoadingDetail = false;
    }

    /// <summary>
    /// The caller must pass a non-empty list, because data[0] supplies the header names and the
    /// uids. Names are cut to 8 characters with "..." appended. Rows are only ever added, never
    /// destroyed. For example, 5 records and 3 existing rows create 2 more rows, while 2 records
    /// and 5 rows reset the extra 3 rows through Init, which hides them.
    /// </summary>
    private void ShowDetails(List<DetailsItemData> data)
    {
        int dataCount = data.Count;
        DetailsItemData first_data = data[0];
        bool isBroke = false;
        for (int i = 0; i < first_data.names.Length; i++)
        {
            nameLabel[i].text = Utility.CutString(first_data.names[i], 8, "...");
            sUids[i] = first_data.uids[i];
            // Compares as strings because the uids parsed from JSON are strings.
            if (sUids[i] == Desk.Me.Uid.ToString())
            {
                nameLabel[i].color = cMyName;
            }
            else
            {
                nameLabel[i].color = cOthersName;
            }
        }
        int remainCount = dataCount - lsDetailsItems.Count;
        if (dataCount > lsDetailsItems.Count)
        {
            InitDetailItems(remainCount);
        }

        for (int i = 0; i < lsDetailsItems.Count; i++)
        {
            if (i < dataCount)
            {
                lsDetailsItems[i].SetDetailItem(data[i], isBroke && i == 0);
            }
            else
            {
                lsDetailsItems[i].Init();
            }
        }
        // Scrolls back to the top after the row contents change.
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Matches totals to header columns by uid, so the totals may arrive in a different seat order.
    /// Column 0 turns cWin when its score is zero or more and cLose when it is negative. Every
    /// other column uses cNormal. Example: sUids[0]="101" and totalUids[2]="101" with score "-30"
    /// puts "-30" in column 0, coloured cLose. If ShowDetails has not run, sUids are empty and
    /// every label stays blank.
    /// </summary>
    public void SetDetailTotal(CombateItemData data)
    {
        string[] totalScores = data.scores;
        string[] totalNames = data.names;
        string[] totalUids = data.uids;
        for (int i = 0; i < totalScores.Length; i++)
        {
            lbTotalScore[i].text = string.Empty;
            for (int j = 0; j < totalUids.Length; j++)
            {
                if (totalUids[j] == sUids[i] && !Utility.IsNullOrEmpty(totalUids[j]) && !Utility.IsNullOrEmpty(sUids[i]) && totalScores[j] != string.Empty)
                {
                    lbTotalScore[i].text = totalScores[j];
                    if (i == 0)
                    {
                        // Column 0's score must parse as a long.
                        lbTotalScore[i].color = long.Parse(totalScores[j]) >= 0 ? cWin : cLose;
                    }
                    else
                    {
                        lbTotalScore[i].color = cNormal;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The expanded row is closed first. QuickCloseText reads its background's current height to
    /// move the rows below it back up, and the row Init calls that follow reset that height.
    /// </summary>
    private void Clear()
    {
        if (iCurIndex != -1)
        {
            lsDetailsItems[iCurIndex].SetArrow(false);
            QuickCloseText(lsDetailsItems[iCurIndex].spBg, iCloseDetailHeight);
        }
        for (int i = 0; i < nameLabel.Length; i++)
        {
            nameLabel[i].text = string.Empty;
        }
        for (int i = 0; i < lsDetailsItems.Count; i++)
        {
            lsDetailsItems[i].Init();
        }
        for (int i = 0; i < sUids.Length; i++)
        {
            sUids[i] = string.Empty;
        }
        for (int i = 0; i < lbTotalScore.Length; i++)
        {
            lbTotalScore[i].text = string.Empty;
        }
        iCurIndex = -1;
    }

    /// <summary>
    /// Forwards the round key to GameRecordDetail.
    /// </summary>
    private void RequestReplay(string juhao)
    {
        GameRecordDetail.Self.ShowRecordDetail(juhao);
    }
    /// <summary>
    /// Posts the form and hides the wait panel when the response arrives. If the body is not empty,
    /// it parses the body and logs the result field.
    /// </summary>
    IEnumerator ReplayIE(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;
        _UILoadWait.HideUI();
        Debug.Log("ReplayIE url=" + url);
        Debug.Log("DetReplayIEailsIE result=" + www.text);
        if (!string.IsNullOrEmpty(www.text))
        {
            var data = www.text;
            JsonData jsdArray = JsonMapper.ToObject(data);
            var result = jsdArray["result"].ToString();
            Debug.LogError("result=" + result);
        }
    }


    /// <summary>
    /// Clicks are ignored while any open or close animation runs. Clicking the expanded row
    /// collapses it. Clicking another row first collapses the current one and opens the new row
    /// only in the close callback. Example: with row 2 open, a click on row 5 closes row 2 over 0.2
    /// s, then fetches row 5 and opens it over 0.3 s.
    /// </summary>
    private void RequestRoundDetail(string juhao, int index)
    {
        if (isLerping)
        {
            return;
        }
        Debug.Log("RequestRoundDetail juhao:" + juhao + " index:" + index + " iCurIndex:" + iCurIndex);

        if (iCurIndex == index)
        {
            lsDetailsItems[index].SetArrow(false);
            lsDetailsItems[index].SetDetail(false);
            // iCurIndex is cleared at once, but isLerping blocks new clicks until the close
            // animation ends.
            StartCoroutine(LerpCloseText(lsDetailsItems[index].spBg, iCloseDetailHeight, fCloseDetailTime, () => { }));
            iCurIndex = -1;
        }
        else
        {
            Action tempclickAction = () => {
                lsDetailsItems[index].SetArrow(true);
                iCurIndex = index;
                // The fetch and the open animation run at the same time. See IeRoundDetail for how
                // whichever finishes last reveals the panel.
                StartCoroutine(IeRoundDetail(juhao, index));
                StartCoroutine(LerpOpenText(lsDetailsItems[index].spBg, iOpenDetailHeight, fOpenDetailTime, () => {
                    if (!isLoadingDetail && !lsDetailsItems[index].objLoadFail.activeSelf)
                    {
                        lsDetailsItems[index].SetDetail(true);
                    }
                }));
            };

            if (iCurIndex != -1)
            {
                lsDetailsItems[iCurIndex].SetArrow(false);
                lsDetailsItems[iCurIndex].SetDetail(false);
                StartCoroutine(LerpCloseText(lsDetailsItems[iCurIndex].spBg, iCloseDetailHeight, fCloseDetailTime, tempclickAction));
            }
            else
            {
                tempclickAction();
            }
        }
    }


    /// <summary>
    /// Grows the sprite from its current height to the target. Rows whose y is below the row that
    /// owns the sprite move down by the same amount each frame, measured from where they started.
    /// Example: current height 4 and target 154 give a growth of 150, so the rows below end 150
    /// lower. If the growth is smaller than the current height, the callback runs at once with no
    /// animation.
    /// </summary>
    private IEnumerator LerpOpenText(UISprite spTextBg, float height, float totalTime, Action callback)
    {
        spTextBg.gameObject.SetActive(true);
        isLerping = true;
        // isBegining is false here, so the growth is measured from the sprite's current height.
        var isBegining = false;
        if (!isBegining)
        {
            height -= spTextBg.height;
        }
        if (height < spTextBg.height)
        {
            Debug.Log("目标高度比初始高度短 height:" + height + " spTextBg.height:" + spTextBg.height);
            if (callback != null)
            {
                callback();
            }
            yield break;
        }
        var originH = isBegining ? 0 : spTextBg.height;
        float curTime = 0;
        List<UIDetailsItem> lsItems = lsDetailsItems;
        Vector2[] originPos = new Vector2[lsItems.Count];
        for (int i = 0; i < lsItems.Count; i++)
        {
            originPos[i] = lsItems[i].transform.localPosition;
        }
        while (curTime < totalTime)
        {
            curTime += Time.deltaTime;
            var rate = curTime / totalTime;
            // The last frame can push curTime past totalTime, so h is clamped to the full growth.
            // Example: with 0.1 s frames and totalTime 0.3, h goes 50, 100, then 150.
            int h = (int)(height * rate);
            if (h > height)
                h = (int)height;
            spTextBg.height = h + originH;
            for (int i = 0; i < lsItems.Count; i++)
            {
                // spTextBg's parent is the row itself, so only rows placed lower in the grid (more
                // negative y) move.
                if (lsItems[i].transform.localPosition.y < spTextBg.transform.parent.localPosition.y)
                {
                    lsItems[i].transform.localPosition = originPos[i] - new Vector2(0, h);
                }
            }
            yield return null;
        }

        isLerping = false;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Shrinks the sprite from its current height down to _height and moves the rows below up by
    /// the same amount. Example: height 154 and _height 4 at rate 0.5 give h = 77 + 4 = 81, so the
    /// rows rise by 73. At rate 1 or more, h is 4 and the rows rise by 150, which undoes the open.
    /// </summary>
    private IEnumerator LerpCloseText(UISprite spTextBg, int _height, float totalTime, Action callback)
    {
        isLerping = true;
        Debug.Log("LerpCloseText 隐藏");
        float height = spTextBg.height;
        float curTime = 0;
        List<UIDetailsItem> lsItems = lsDetailsItems;
        Vector2[] originPos = new Vector2[lsItems.Count];
        for (int i = 0; i < lsItems.Count; i++)
        {
            originPos[i] = lsItems[i].transform.localPosition;
        }
        while (curTime < totalTime)
        {
            curTime += Time.deltaTime;
            var rate = curTime / totalTime;
            int h = (int)(height - height * rate);
            // A rate above 1 on the last frame would make h negative, so it is clamped before
            // adding the closed height.
            if (h < 0)
                h = 0;
            h += _height;
            spTextBg.height = h;
            for (int i = 0; i < lsItems.Count; i++)
            {
                if (lsItems[i].transform.localPosition.y < spTextBg.transform.parent.localPosition.y)
                {
                    lsItems[i].transform.localPosition = originPos[i] + new Vector2(0, height - h);
                }
            }
            yield return null;
        }

        isLerping = false;
        spTextBg.gameObject.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Instantly moves the rows below up by the sprite's current height minus _height, for example
    /// 154 - 4 = 150. It leaves the sprite's height unchanged, and the row's Clear resets that
    /// later.
    /// </summary>
    private void QuickCloseText(UISprite spTextBg, int _height)
    {
        List<UIDetailsItem> lsItems = lsDetailsItems;
        for (int i = 0; i < lsItems.Count; i++)
        {
            if (lsItems[i].transform.localPosition.y < spTextBg.transform.parent.localPosition.y)
            {
                lsItems[i].transform.localPosition = (lsItems[i].transform.localPosition + new Vector3(0, spTextBg.height - _height));
            }
        }
    }
}

/// <summary>
/// One round row with a round label, six score labels, replay and detail buttons, and a six-seat
/// detail panel that starts hidden. Its click handlers hand the round key and row index to the
/// delegates that the owner sets.
/// </summary>
public class UIDetailsItem : MonoBehaviour
{
    public ClickReplay onclickReplay;
    public ClickRoundDetail onClickRoundDetail;

    private int index;
    /// <summary>
    /// Even indexes show objBg and odd ones hide it, which gives the list alternating stripes.
    /// </summary>
    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            objBg.SetActive(index % 2 != 1);
        }
    }

    private bool visible;
    public bool Visible
    {
        get { return visible; }
        set { visible = value; gameObject.SetActive(visible); }
    }

    private UILabel numLabel;
    public UISprite spBg;
    public GameObject objLoadFail;
    public GameObject objLoading;
    private GameObject objBg;
    private GameObject objDetail;
    private GameObject btnDetail;
    /// <summary>
    /// Left at its default of 0, so Clear collapses spBg to height 0.
    /// </summary>
    private int iOriginDetailHeight;
    private string juhao;
    private bool isInit;
    private bool isBroke = false;

    private List<RoundDetailsItem> lsRoundDetailsItem = new List<RoundDetailsItem>();
    private DetailsItemData detailsItemData = new DetailsItemData();
    private UILabel[] lbScores = new UILabel[6];
    private UISprite[] spPassCounts = new UISprite[6];

    private Color cWin = new Color32(0xda, 0x1c, 0x1c, 0xff);
    private Color cLose = new Color32(0x66, 0x92, 0x7e, 0xff);
    private Color cNormal = new Color32(0x64, 0x23, 0x03, 0xff);

    /// <summary>
    /// Wraps the widgets under Detail/Player{n} for one seat, including three card components in
    /// order. The seat and its broke marker start hidden.
    /// </summary>
    public class RoundDetailsItem
    {
        public GameObject objPlayer;
        public GameObject objBanker;
        public GameObject objBroke;
        public GameObject objBet;
        public UILabel lbBet;

        private UISprite bg;
        private GameObject pattern;
        private UISprite point;
        private UISprite pattern_sanGong;
        private UISprite pattern_jinHua;
        private GameObject coinGo;
        private UILabel coin_sanGong;
        private UILabel coin_jinHua;

        public List<Pk> pokers = new List<Pk>();
        public RoundDetailsItem(Transform transform, int iPlayerIndex)
        {
            Transform tran = transform.Find("Detail/Player" + iPlayerIndex);
            objPlayer = tran.gameObject;
            for (int i = 0; i < 3; i++)
            {
                pokers.Add(tran.Find("Pokers/Poker" + (i + 1)).GetComponent<Pk>());
            }
            objBanker = tran.Find("Banker").gameObject;
            objBroke = tran.Find("Banker/Broke").gameObject;
            objBroke.SetActive(false);
            objBet = tran.Find("Bet").gameObject;
            lbBet = tran.Find("Bet/Label").GetComponent<UILabel>();

            pattern = tran.Find("PatternType/pattern").gameObject;
            bg = tran.Find("PatternType/Bg").GetComponent<UISprite>();
            pattern_sanGong = tran.FindChild("PatternType/pattern/pattern_sanGong").GetComponent<UISprite>();
            pattern_jinHua = tran.FindChild("PatternType/pattern/pattern_jinHua").GetComponent<UISprite>();
            point = tran.FindChild("PatternType/pattern/point").GetComponent<UISprite>();

            coinGo = tran.Find("Coin").gameObject;
            coin_sanGong = tran.FindChild("Coin/sanGong").GetComponent<UILabel>();
            coin_jinHua = tran.FindChild("Coin/jinHua").GetComponent<UILabel>();

            objPlayer.SetActive(false);
        }

        /// <summary>
        /// The san gong sprite is always set, for example type 5 becomes "word_tx_point5". Play
        /// type 1 also shows the jin hua sprite with the code shifted by one (type 0 becomes
        /// "word_tx_jh1") and shows both coin labels. Any other play type hides those and moves the
        /// pattern 40 units right.
        /// </summary>
        public void UpdatePatterm(byte playType, byte sanGongType, byte jinHuaType, int sanGongWin, int jinHuaWin)
        {
            pattern_sanGong.spriteName = "word_tx_point" + sanGongType;
            if (playType == 1)
            {
                print("显示金花");
                pattern_jinHua.gameObject.SetActive(true);
                point.gameObject.SetActive(true);
                pattern_jinHua.spriteName = "word_tx_jh" + (jinHuaType + 1);
                pattern_jinHua.MakePixelPerfect();

                pattern.transform.localPosition = Vector3.zero;

                coinGo.SetActive(true);
                UIGlobal.SetLabel(coin_sanGong, sanGongWin);
                UIGlobal.SetLabel(coin_jinHua, jinHuaWin);
            }
            else
            {
                coinGo.SetActive(false);
                pattern_jinHua.gameObject.SetActive(false);
                point.gameObject.SetActive(false);
                pattern.transform.localPosition = new Vector3(40, 0);
            }
        }
    }


    /// <summary>
    /// Lookups, listeners and the six seat wrappers are created only once. Clear runs on every
    /// call, which hides the row and resets its background height.
    /// </summary>
    public void Init()
    {
        if (!isInit)
        {
            isInit = true;
            objBg = transform.Find("Bg").gameObject;
            spBg = transform.Find("DropBg").GetComponent<UISprite>();
            spBg.gameObject.SetActive(false);
            objLoadFail = transform.Find("Detail/LoadFail").gameObject;
            objLoadFail.SetActive(false);
            objLoading = transform.Find("Detail/Loading").gameObject;
            objLoading.SetActive(false);
            objDetail = transform.Find("Detail").gameObject;
            btnDetail = transform.Find("BtnDetail").gameObject;
            numLabel = transform.Find("Jushu").GetComponent<UILabel>();
            var objRecall = transform.FindChild("Replay").gameObject;
            for (int i = 0; i < lbScores.Length; i++)
            {
                lbScores[i] = transform.FindChild("Score" + i).GetComponent<UILabel>();
                spPassCounts[i] = transform.FindChild("PassCount/PassCount" + i).GetComponent<UISprite>();
                spPassCounts[i].gameObject.SetActive(false);
            }
            UIEventListener.Get(objRecall).onClick = OnClickReplay;
            UIEventListener.Get(btnDetail).onClick = OnClickRoundDetail;

            for (int i = 0; i < 6; i++)
            {
                lsRoundDetailsItem.Add(new RoundDetailsItem(transform, i));
            }
        }
        Clear();
    }

    /// <summary>
    /// Setting Visible to false deactivates the whole row, so reset rows take no space in the list.
    /// </summary>
    private void Clear()
    {
        numLabel.text = string.Empty;
        for (int i = 0; i < lbScores.Length; i++)
        {
            lbScores[i].text = string.Empty;
            spPassCounts[i].gameObject.SetActive(false);
        }
        Visible = false;
        spBg.height = iOriginDetailHeight;
        spBg.gameObject.SetActive(false);
        SetDetail(false);
    }

    /// <summary>
    /// A score of "null" marks a seat without data, and that label keeps its cleared text. Positive
    /// scores get a "+", so "25" shows as "+25" and "-10" stays as it is. When isBroke is set, a
    /// score of "0" shows a pass-count icon instead of text.
    /// </summary>
    public void SetDetailItem(DetailsItemData data, bool isBroke = false)
    {

        Visible = true;
        detailsItemData = data;
        this.isBroke = isBroke;
        juhao = data.juhao;

        numLabel.text = string.Format("第{0}局({1})", data.jushu, data.juhao);
        for (int i = 0; i < data.names.Length; i++)
        {
            if (data.scores[i] != "null")
            {
                lbScores[i].text = (long.Parse(data.scores[i]) > 0 ? "+" : string.Empty) + data.scores[i];
            }

            // This check comes after the formatting above so that its blank text wins over the "0"
            // just written.
            if (data.scores[i].Equals("0") && isBroke)
            {
                lbScores[i].text = string.Empty;
            }
            spPassCounts[i].gameObject.SetActive(data.scores[i].Equals("0") && isBroke);

            if (i == 0)
            {
                if (data.scores[i] != "null")
                {
                    // Column 0 is styled through UIGlobal.SetLabel and must fit an int, while the
                    // other columns just get cNormal.
                    UIGlobal.SetLabel(lbScores[i], int.Parse(data.scores[i]));
                }
            }
            else
            {
                lbScores[i].color = cNormal;
            }
        }
    }

    private void OnClickReplay(GameObject go)
    {
        Debug.Log("OnClickReplay");
        if (onclickReplay != null)
        {
            onclickReplay(juhao);
        }
    }

    /// <summary>
    /// Reports this row's round key and position to the owner, which decides whether to expand or
    /// collapse it.
    /// </summary>
    private void OnClickRoundDetail(GameObject go)
    {
        if (onClickRoundDetail != null)
        {
            onClickRoundDetail(juhao, index);
        }
    }

    /// <summary>
    /// Picks the "btn_zj_drop2" sprite when shown and "btn_zj_drop1" otherwise.
    /// </summary>
    public void SetArrow(bool isShow)
    {
        string name = isShow ? "drop2" : "drop1";
        btnDetail.GetComponent<UISprite>().spriteName = "btn_zj_" + name;
    }

    public void SetDetail(bool isShow)
    {
        objDetail.SetActive(isShow);
    }

    /// <summary>
    /// Seats whose name is still the empty default are hidden. For the rest, the cards string must
    /// hold at least three '|'-separated integers, for example "12|33|7", and they are shown face
    /// up. A banker seat hides the bet badge and, when isBroke is set, shows the broke marker and
    /// moves the banker icon to x -35. Other seats show a bet badge that is 72 pixels wider than
    /// its label, for example 112 for a 40-pixel label.
    /// </summary>
    public void SetRoundDetail(RoundDetailsItemData data)
    {
        for (int i = 0; i < data.names.Length; i++)
        {
            if (data.names[i] == string.Empty)
            {
                lsRoundDetailsItem[i].objPlayer.SetActive(false);
            }
            else
            {
                string[] cards = data.pokers[i].Split('|');
                for (int j = 0; j < 3; j++)
                {
                    lsRoundDetailsItem[i].pokers[j].RealVal = int.Parse(cards[j]);
                    lsRoundDetailsItem[i].pokers[j].TurnRound = false;
                }
                // detailsItemData comes from SetDetailItem; a row not filled yet has the empty
                // data's play type 0.
                lsRoundDetailsItem[i].UpdatePatterm(detailsItemData.playType, data.patterns[i], data.pattern_jinhua[i], data.sanGongWin[i], data.jinHuaWin[i]);
                if (data.isBanker[i])
                {
                    lsRoundDetailsItem[i].objBanker.SetActive(true);
                    lsRoundDetailsItem[i].objBroke.SetActive(isBroke);
                    lsRoundDetailsItem[i].objBanker.transform.localPosition = isBroke ? new Vector3(-35f, 15f) : new Vector3(0f, 15f);
                    lsRoundDetailsItem[i].objBet.SetActive(false);
                }
                else
                {
                    lsRoundDetailsItem[i].objBanker.SetActive(false);
                    lsRoundDetailsItem[i].objBet.SetActive(true);
                    lsRoundDetailsItem[i].lbBet.text = data.bets[i];
                    lsRoundDetailsItem[i].objBet.GetComponent<UISprite>().width = 72 + lsRoundDetailsItem[i].lbBet.width;
                }
                lsRoundDetailsItem[i].objPlayer.SetActive(true);
            }
        }
    }
}

/// <summary>
/// Scores start as the string "null" so that seats without data can be told apart. DetailsIE never
/// sets playType or bankerBaseScore, so rows built there have playType 0.
/// </summary>
public class DetailsItemData
{
    public string juhao;
    public string jushu;
    public string bankerBaseScore;
    public byte playType;
    public string[] uids = new string[6];
    public string[] names = new string[6];
    public string[] scores = new string[6];

    public DetailsItemData()
    {
        for (int i = 0; i < names.Length; i++)
        {
            scores[i] = "null";
        }
    }
}
/// <summary>
/// Names start as empty strings, and SetRoundDetail hides every seat whose name is still empty,
/// which covers every seat the server did not return.
/// </summary>
public class RoundDetailsItemData
{
    public string[] names = new string[6];
    public string[] pokers = new string[6];
    public byte[] patterns = new byte[6];
    public byte[] pattern_jinhua = new byte[6];
    public string[] bets = new string[6];
    public bool[] isBanker = new bool[6];
    public int[] sanGongWin = new int[6];
    public int[] jinHuaWin = new int[6];

    public RoundDetailsItemData()
    {
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = string.Empty;
        }
    }
}
