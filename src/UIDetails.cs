/*
 * Shows a match's per-round score history: LoadDetail requests the round list for a table key,
 * DetailsIE parses it into DetailsItemData rows keyed by the player slots of the passed
 * CombateItemData, and ShowDetails fills the header names, a pooled list of UIDetailsItem rows and
 * the totals. Clicking a row calls RequestRoundDetail, which expands that row with LerpOpenText
 * while IeRoundDetail fetches its per-player cards and scores; these two finish in either order,
 * and whichever ends last reveals the details. One row is open at a time, tracked by iCurIndex,
 * and isLerping blocks clicks while an animation runs. Init must run before the other methods,
 * since it finds the widgets they use.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIDetails : MonoBehaviour
{
    GameObject itemPrefab;
    Transform gridTran;
    UIScrollView scrollView;
    LoadWaitMsg _UILoadWait;
    /// <summary>
    /// Six header labels, one per player slot; slot i here, in lbTotalScore and in sUids refers to
    /// the same seat, whose order comes from the uids of the totals data.
    /// </summary>
    private UILabel[] nameLabel = new UILabel[6];
    /// <summary>
    /// Pool of row components; it only grows, and rows past the current record count are reset with
    /// Init instead of being destroyed.
    /// </summary>
    private List<UIDetailsItem> lsDetailsItems = new List<UIDetailsItem>();
    /// <summary>
    /// Totals of the match last loaded; DetailsIE replaces it, and IeRoundDetail and the open
    /// callback read its uids and playType.
    /// </summary>
    private CombateItemData totalData = new CombateItemData();
    private UILabel[] lbTotalScore = new UILabel[6];
    /// <summary>
    /// Uid shown in each header slot, filled by ShowDetails and matched against the totals in
    /// SetDetailTotal.
    /// </summary>
    private string[] sUids = new string[6];
    private Color cWin = new Color32(218, 28, 28, 255);
    private Color cLose = new Color32(15, 112, 13, 255);
    private Color cNormal = new Color32(150, 96, 63, 255);
    private Color cMyName = new Color32(195, 32, 0, 255);
    private Color cOthersName = new Color32(191, 72, 1, 255);
    /// <summary>
    /// True while an open or close animation runs; RequestRoundDetail ignores clicks then.
    /// </summary>
    private bool isLerping = false;
    private float fCloseDetailTime = 0.2f;
    private float fOpenDetailTime = 0.3f;
    /// <summary>
    /// Heights of a row's detail background when closed and when open; the open height is set again
    /// on each click from the play type.
    /// </summary>
    private int iCloseDetailHeight = 4;
    private int iOpenDetailHeight = 160;

    /// <summary>
    /// Index of the open row, or -1 when no row is open.
    /// </summary>
    private int iCurIndex = -1;
    /// <summary>
    /// Set while the open row's round request runs, so the open animation does not reveal details
    /// before they arrive.
    /// </summary>
    private bool isLoadingDetail = false;
    bool isInit = false;
    /// <summary>
    /// Looks up the widgets only on the first call but clears the view on every call; it expects
    /// children Item, ScrollView, ScrollView/Grid, Top/player0 to player5 and Total/player0 to
    /// player5, plus a LoadWait sibling under the parent.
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
    /// Appends num rows after the existing ones, 70 units apart; with 3 rows already present and
    /// num 2, the new rows get indexes 3 and 4 and y positions -210 and -280.
    /// </summary>
    private void InitDetailItems(int num)
    {
        int start = lsDetailsItems.Count;
        for (int j = 0; j < num; j++)
        {
            GameObject itemObj = GameObject.Instantiate(itemPrefab);
            itemObj.transform.parent = gridTran;
            itemObj.transform.localPosition = new Vector3(0, -70 * (start + j), 0);
            itemObj.transform.localScale = Vector3.one;
            UIDetailsItem item = itemObj.GetComponent<UIDetailsItem>();
            item.Init();
            item.Index = start + j;
            item.onClickRoundDetail = RequestRoundDetail;
            // Replay clicks go to the GameRecordDetail.Self singleton, which must exist when rows
            // are created.
            item.onclickReplay = GameRecordDetail.Self.ShowRecordDetail;
            lsDetailsItems.Add(item);
        }
    }
    public bool Hide()
    {
        bool isActived = gameObject.activeSelf;
        if (isActived)
        {
            // Stops in-flight requests and animations first so no coroutine writes to rows after
            // Clear resets them; their flags are cleared with them.
            StopAllCoroutines();
            isLerping = false;
            isLoadingDetail = false;
            _UILoadWait.HideUI();
            Clear();
            gameObject.SetActive(false);
        }
        return isActived;
    }
    /// <summary>
    /// Shows the panel empty and starts the request; the wait message's callback only hides it, and
    /// DetailsIE also hides it when the reply arrives.
    /// </summary>
    public void LoadDetail(string tablekey, CombateItemData data)
    {
        transform.gameObject.SetActive(true);
        Clear();
        _UILoadWait.ShowWaitingMsg("加载数据中...", 15f, () =>
        {
            _UILoadWait.HideUI();
        });
        StartCoroutine(DetailsIE(tablekey, data));
    }

    IEnumerator DetailsIE(string tablekey, CombateItemData totalData)
    {
        this.totalData = totalData;
        // The request is signed with an MD5 of the table key, the timestamp and the shared key
        // from GameConfig, and the server gets the key, timestamp and sign as query values.
        int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        string key = tablekey + timestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
        string url = string.Format(GameConfig.URL_GetCombatDetails + "?offlinekey={0}&timestamp={1}&sign={2}", tablekey, timestamp, sign);
        WWW www = new WWW(Uri.EscapeUriString(url));
        yield return www;
        _UILoadWait.HideUI();
        Debug.Log("DetailsIE url=" + url);
        Debug.Log("DetailsIE result=" + www.text);
        if (string.IsNullOrEmpty(www.error))
        {
            string data = www.text;
            if (!string.IsNullOrEmpty(data))
            {
                JsonData jsdArray = JsonMapper.ToObject(data);
                JsonData resultCode = jsdArray["result"];
                // A transport error, empty text or a result other than 200 leaves the cleared view
                // empty; a non-numeric result makes int.Parse throw.
                if (resultCode != null && int.Parse(resultCode.ToString()) == 200)
                {
                    JsonData recordArray = jsdArray["data"];
                    if (recordArray.IsArray && recordArray.Count > 0)
                    {
                        List<DetailsItemData> DetailsData = new List<DetailsItemData>();
                        for (int i = 0; i < recordArray.Count; i++)
                        {
                            DetailsItemData d = new DetailsItemData();
                            JsonData recordData = recordArray[i];
                            string round = (string)recordData["senum"];
                            int roundid = (int)recordData["sort"];
                            string date = ((recordData["dtime"]) == null ? string.Empty : recordData["dtime"].ToString());
                            JsonData playerData = recordData["players"];
                            // Each player is placed in the slot whose uid matches in
                            // totalData.uids, so every row uses the same seat order as the header
                            // and totals.
                            for (int j = 0; j < playerData.Count; j++)
                            {
                                string uid = (string)playerData[j]["uid"];
                                string name = (string)playerData[j]["nick"];
                                string score = (string)playerData[j]["balance"];
                                // Read for every player, so the record keeps the value of the last
                                // player in the list.
                                d.bankerBaseScore = (string)playerData[j]["xiafen"];
                                int index = -1;
                                for (int k = 0; k < totalData.uids.Length; k++)
                                {
                                    if (totalData.uids[k] == uid)
                                    {
                                        index = k; break;
                                    }
                                }
                                // Players not found in the totals are logged and skipped, and
                                // their slot keeps the record's default values.
                                if (index == -1)
                                { Debug.LogError("DetailsIE 没有找到uid:" + uid); continue; }
                                d.uids[index] = uid;
                                d.names[index] = name;
                                d.scores[index] = score;
                            }

                            d.juhao = round;
                            // byte.Parse throws if the totals' play type is not a small number.
                            d.playType = byte.Parse(totalData.playType);
                            d.jushu = roundid.ToString();
                            // Inserting at the front reverses the reply's order: records r1, r2,
                            // r3 become rows r3, r2, r1, so the last record received becomes row 0
                            // and supplies the header names.
                            DetailsData.Insert(0, d);
                        }
                        ShowDetails(DetailsData, totalData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fetches one round's per-player cards, patterns, wins, bets and banker flag, and shows a
    /// loading marker on the row until the reply arrives.
    /// </summary>
    IEnumerator IeRoundDetail(string roundId, int indexItem)
    {
        isLoadingDetail = true;
        lsDetailsItems[indexItem].objLoadFail.SetActive(false);
        lsDetailsItems[indexItem].objLoading.SetActive(true);
        int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        string key = roundId + timestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
        string url = string.Format(GameConfig.URL_GetRoundDetails + "?round={0}&timestamp={1}&sign={2}", roundId, timestamp, sign);
        Debug.Log("RoundDetails url=" + url);
        WWW www = new WWW(Uri.EscapeUriString(url));
        yield return www;
        Debug.Log("RoundDetails result=" + www.text);
        lsDetailsItems[indexItem].objLoading.SetActive(false);
        if (string.IsNullOrEmpty(www.error))
        {
            string data = www.text;
            if (!string.IsNullOrEmpty(data))
            {
                JsonData jsdArray = JsonMapper.ToObject(data);
                JsonData resultCode = jsdArray["result"];
                if (resultCode != null && int.Parse(resultCode.ToString()) == 200)//请求成功
                {
                    JsonData recordArray = jsdArray["data"];
                    // A 200 reply whose data is not a non-empty array ends with neither the
                    // details nor the failure marker shown.
                    if (recordArray.IsArray && recordArray.Count > 0)
                    {
                        RoundDetailsItemData d = new RoundDetailsItemData();
                        for (int i = 0; i < recordArray.Count; i++)
                        {
                            JsonData recordData = recordArray[i];
                            string uid = (string)recordData["uid"];
                            string nick = (string)recordData["nick"];
                            string poker = (string)recordData["cards"];
                            string pattern = (string)recordData["cardtype"];
                            string siteId = (string)recordData["site"];
                            string pattern_jinhua = (string)recordData["cardtypejinhua"];
                            int sanGongWin = int.Parse(recordData["sgwinfenone"].ToString());
                            int jinHuaWin = int.Parse(recordData["jhwinfenone"].ToString());
                            string bet = (string)recordData["xiazcoin"];
                            // A player is the banker when the round's zhuangjia value equals that
                            // player's site value.
                            bool isBanker = recordData["zhuangjia"].ToString() == siteId;
                            string endScore = (string)recordData["defen"];
                            Debug.Log("IeRoundDetail" + i + " uid:" + uid + " nick:" + nick + " poker:" + poker + " pattern:" + pattern + " steiId:" + siteId + " bet:" + bet + " isBanker:" + isBanker + " endScore:" + endScore);
                            int index = -1;
                            for (int k = 0; k < totalData.uids.Length; k++)
                            {
                                if (totalData.uids[k] == uid)
                                {
                                    index = k; break;
                                }
                            }
                            if (index == -1)
                            {
                                Debug.LogError("IeRoundDetail 没有找到uid:" + uid);
                                continue;
                            }
                            // Slots are found through totalData.uids, which DetailsIE set, so the
                            // details line up with the header columns.
                            d.names[index] = nick;
                            d.pokers[index] = poker;
                            d.sanGongWin[index] = sanGongWin;
                            d.jinHuaWin[index] = jinHuaWin;
                            d.patterns[index] = byte.Parse(pattern);
                            d.pattern_jinhua[index] = byte.Parse(pattern_jinhua);
                            d.isBanker[index] = isBanker;
                            d.bets[index] = bet;
                        }

                        lsDetailsItems[indexItem].SetRoundDetail(d);
                        // While a row is still animating, showing the details is left to the open
                        // animation's callback instead; a row closed meanwhile shows nothing.
                        if (!isLerping && iCurIndex == indexItem)
                        {
                            lsDetailsItems[indexItem].SetDetail(true);
                        }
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
        // Only the open row's request ends the loading that its open animation waits for.
        if (iCurIndex == indexItem) isLoadingDetail = false;
    }

    /// <summary>
    /// Expects a non-empty list, which DetailsIE guarantees; row 0 gives the header names and the
    /// banker-win check.
    /// </summary>
    void ShowDetails(List<DetailsItemData> data, CombateItemData totalData)
    {
        int itemCount = data.Count;
        DetailsItemData first = data[0];
        bool isBankerWin = false;
        for (int i = 0; i < first.names.Length; i++)
        {
            nameLabel[i].text = Utility.CutString(first.names[i], 8, "...");
            sUids[i] = first.uids[i];
            if (sUids[i] == Desk.Me.Uid.ToString())
            {
                nameLabel[i].color = cMyName;
            }
            else
            {
                nameLabel[i].color = cOthersName;
            }

            // For the owner's slot the banker counts as a winner when the owner's total is the
            // negative of the base score; with base "50" and total "-50" the flag is set, and a
            // base of "0" never sets it.
            if (first.uids[i] == totalData.ownerUid)
            {
                string totalBanker = string.Empty;
                for (int j = 0; j < totalData.uids.Length; j++) // 总计结果是否赢
                {
                    if (totalData.uids[j] == totalData.ownerUid)
                    {
                        totalBanker = totalData.scores[j];
                    }
                }
                if (totalBanker.Equals("-" + first.bankerBaseScore) && !first.bankerBaseScore.Equals("0"))
                {
                    isBankerWin = true;
                }
            }
        }
        // Grows the pool only when there are more records than rows; surplus rows are reset below.
        if (itemCount > lsDetailsItems.Count)
        {
            InitDetailItems(itemCount - lsDetailsItems.Count);
        }
        for (int i = 0; i < lsDetailsItems.Count; i++)
        {
            if (i < itemCount)
            {
                // Only row 0 receives the banker-win flag.
                lsDetailsItems[i].SetDetailItem(data[i], isBankerWin && i == 0);
            }
            else
            {
                lsDetailsItems[i].Init();
            }
        }

        SetDetailTotal(totalData);
        // Runs after the rows are filled so the scroll view resets to the new content.
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Relies on sUids, so it shows nothing until ShowDetails has filled the header slots; a slot
    /// gets a score only when its uid is non-empty and matches a totals uid with a non-empty score.
    /// </summary>
    public void SetDetailTotal(CombateItemData data)
    {
        string[] scores = data.scores;
        string[] names = data.names;
        string[] uids = data.uids;
        for (int i = 0; i < scores.Length; i++)
        {
            lbTotalScore[i].text = string.Empty;
            for (int k = 0; k < uids.Length; k++)
            {
                if (uids[k] == sUids[i] && !Utility.IsNullOrEmpty(uids[k]) && !Utility.IsNullOrEmpty(sUids[i]) && scores[k] != string.Empty)
                {
                    lbTotalScore[i].text = scores[k];
                    // Slot 0 is passed to UIGlobal.SetLabel with the parsed score, which throws if
                    // it is not an integer; the other slots get the plain colour.
                    if (i == 0)
                    {
                        UIGlobal.SetLabel(lbTotalScore[i], int.Parse(scores[k]));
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
    /// Collapses the open row without animation, then empties the header, rows, uids and totals,
    /// and marks no row open.
    /// </summary>
    private void Clear()
    {
        // The rows below the open one are moved back before Init resets the rows, so the pool's
        // positions match the closed layout again.
        if (iCurIndex != -1)
        {
            lsDetailsItems[iCurIndex].SetArrow(false);
            QuickCloseText(lsDetailsItems[iCurIndex].spBg, iCloseDetailHeight);
        }
        for (int i = 0; i < nameLabel.Length; i++)
        {
            nameLabel[i].text = string.Empty;
        }
        for (int j = 0; j < lsDetailsItems.Count; j++)
        {
            lsDetailsItems[j].Init();
        }
        for (int i = 0; i < sUids.Length; i++)
        {
            sUids[i] = string.Empty;
        }
        for (int j = 0; j < lbTotalScore.Length; j++)
        {
            lbTotalScore[j].text = string.Empty;
        }

        iCurIndex = -1;
    }
    /// <summary>
    /// Posts the form to url, hides the wait message when the reply arrives and logs the reply's
    /// result field.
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
            JsonData jsdArray = JsonMapper.ToObject(www.text);
            string result = jsdArray["result"].ToString();
            Debug.LogError("result=" + result);
            if (result.Equals("200"))
            {
            }
        }
    }
    /// <summary>
    /// Row click handler: clicking the open row closes it, and clicking another row closes any open
    /// row first and then opens the clicked one.
    /// </summary>
    void RequestRoundDetail(string juhao, int index)
    {
        if (isLerping) return;
        Debug.Log("RequestRoundDetail juhao:" + juhao + " index:" + index + " iCurIndex:" + iCurIndex);
        if (iCurIndex == index)//关闭
        {
            lsDetailsItems[index].SetArrow(false);
            lsDetailsItems[index].SetDetail(false);

            StartCoroutine(LerpCloseText(lsDetailsItems[index].spBg, iCloseDetailHeight, fCloseDetailTime, () =>
            {

            }));
            iCurIndex = -1;
        }
        else
        {
            Action callback = () =>
            {
                // Play type "1" opens to 190, any other to 160.
                if (totalData.playType == "1")
                {
                    iOpenDetailHeight = 190;
                }
                else
                {
                    iOpenDetailHeight = 160;
                }

                lsDetailsItems[index].SetArrow(true);
                iCurIndex = index;
                // The request starts first; it sets isLoadingDetail and shows the loading marker
                // before its first yield, so the open animation's callback sees the load as
                // pending.
                StartCoroutine(IeRoundDetail(juhao, index));
                StartCoroutine(LerpOpenText(lsDetailsItems[index].spBg, iOpenDetailHeight, fOpenDetailTime, () =>
                {
                    // Reveals the details only if the request has already finished without
                    // failure; otherwise IeRoundDetail reveals them when it ends.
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

                // The previous row's close animation runs to its end before the callback opens the
                // new row.
                StartCoroutine(LerpCloseText(lsDetailsItems[iCurIndex].spBg, iCloseDetailHeight, fCloseDetailTime, callback));
            }
            else
            {
                callback();
            }

        }
    }
    /// <summary>
    /// Grows the row background from its current height to the target and pushes lower rows down by
    /// the same amount; from 4 toward 160 the growth is 156, and the final height is 156 + 4 = 160.
    /// </summary>
    IEnumerator LerpOpenText(UISprite spTextBg, float height, float totalTime, Action callback)
    {
        spTextBg.gameObject.SetActive(true);

        isLerping = true;
        bool isBegining = false;
        if (!isBegining)
        {
            height -= spTextBg.height;
        }
        // When the growth is smaller than the current height, for example a sprite already at 160
        // with target 160, giving 0, the callback runs at once with no animation.
        if (height < spTextBg.height)
        {
            Debug.Log("目标高度比初始高度短 height:" + height + " spTextBg.height:" + spTextBg.height);
            if (callback != null) callback();
            yield break;
        }
        int originH = (isBegining ? 0 : spTextBg.height);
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
            float rate = curTime / totalTime;


            // rate can pass 1 on the last frame, so h is capped at the growth amount.
            int h = (int)(height * rate);
            if (h > height) h = (int)height;

            spTextBg.height = h + originH;
            for (int i = 0; i < lsItems.Count; i++)
            {
                // Only rows lower than the background's parent move, so rows above the opened one
                // stay put.
                if (lsItems[i].transform.localPosition.y < spTextBg.transform.parent.localPosition.y)
                {
                    lsItems[i].transform.localPosition = originPos[i] - new Vector2(0, h);

                }
            }
            yield return null;
        }
        isLerping = false;

        if (callback != null) callback();
    }

    /// <summary>
    /// Shrinks the background to the closed height and moves lower rows up to match; from 160, h
    /// falls to 0 and ends at 0 + 4 = 4, so the rows move up by 156, undoing the open.
    /// </summary>
    IEnumerator LerpCloseText(UISprite spTextBg, int closedHeight, float totalTime, Action callback)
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
            float rate = curTime / totalTime;
            // The shrink is clamped at 0 before closedHeight is added, so the sprite never goes
            // below the closed height.
            int h = (int)(height - height * rate);
            if (h < 0) h = 0;
            h += closedHeight;
            spTextBg.height = h;
            for (int i = 0; i < lsItems.Count; i++)
            {
                if (lsItems[i].transform.localPosition.y < spTextBg.transform.parent.localPosition.y)
                {
                    lsItems[i].transform.localPosition =  originPos[i] + new Vector2(0, height - h);
                }
            }
            yield return null;
        }
        isLerping = false;
        // The background is hidden once closed; LerpOpenText shows it again.
        spTextBg.gameObject.SetActive(false);
        if (callback != null) callback();

    }
    /// <summary>
    /// Moves the rows below the background up by its current height minus the closed height, such
    /// as 160 - 4 = 156, in one step; the sprite's own height is not changed.
    /// </summary>
    private void QuickCloseText(UISprite spTextBg, int closedHeight)
    {
        List<UIDetailsItem> lsItems = lsDetailsItems;
        for (int i = 0; i < lsItems.Count; i++)
        {
            if (lsItems[i].transform.localPosition.y < spTextBg.transform.parent.localPosition.y)
            {
                lsItems[i].transform.localPosition +=  new Vector3(0, spTextBg.height - closedHeight);
            }
        }
    }
}
