/*
 * Shows the player's match record list, fetched page by page over HTTP. Show opens the panel with
 * a wait message and requests page currPageNo. CombatIE parses the JSON reply into
 * CombateItemData, and SetData instantiates one row per record under the grid. Dragging the list
 * to its end requests the next page, which is appended, until a page comes back with fewer than
 * pageSize records. Clicking a row with an offline key swaps the list for the details view, and
 * the close button returns from details before it hides the panel. Hide resets paging and destroys
 * all rows, so each Show starts again from page 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UIReport : MonoBehaviour {
    public static UIReport Self;
    private GameObject tempItemGo;
    private GameObject backGo;
    private UISprite backSp;
    private UISprite titleSp;
    private GameObject Tips;
    private Transform gridTran;
    private UIScrollView scrollView;
    private LoadWaitMsg _UILoadWait;

    private bool isInit;
    /// <summary>
    /// True while a drag-triggered page request is in flight, so repeated drags do not request
    /// another page at the same time.
    /// </summary>
    private bool IsLoading;

    // 一页多少条记录
    private readonly int pageSize = 5;
    //当前页码
    private int currPageNo = 1;
    /// <summary>
    /// Cleared once a short page arrives, which ends drag-triggered loading. Hide sets it again.
    /// </summary>
    private bool IsDragLoad = true;
    private UIDetails _UIDetails;
    private List<UICombatItem> ConbatItems = new List<UICombatItem>();

    /// <summary>
    /// Records the instance in Self so other code can reach the panel as UIReport.Self.
    /// </summary>
    UIReport() {
        Self = this;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void Start() {
        if(!isInit) {
            isInit = true;
            _UILoadWait = transform.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
            _UILoadWait.Init();
            _UIDetails = transform.FindChild("Details").GetComponent<UIDetails>();
            _UIDetails.Init();
            Tips = transform.Find("Tips").gameObject;
            Tips.SetActive(false);
            backGo = transform.Find("BtnClose").gameObject;
            tempItemGo = transform.Find("Item").gameObject;
            scrollView = transform.Find("ScrollView").GetComponent<UIScrollView>();
            gridTran = transform.Find("ScrollView/Grid");
            titleSp = transform.Find("Title").GetComponent<UISprite>();
            backSp = backGo.GetComponent<UISprite>();
            UIEventListener.Get(backGo).onClick = OnClickClose;
            // Each drag end checks whether another page should be loaded.
            scrollView.onDragFinished = RefreshRecordList;
            Hide();
        }
    }
    /// <summary>
    /// 初始化战绩项
    /// </summary>
    private void InitConbatItems() {
        // New items continue the 450-unit spacing after the items already in the list, e.g. with 5
        // existing items the next five sit at y = -2250 to -4050.
        int count = ConbatItems.Count;
        for(int i = 0; i < pageSize; i++) {
            GameObject item = Instantiate(tempItemGo);
            item.transform.parent = gridTran;
            item.transform.localPosition = new Vector3(0, -450 * (count + i), 0);
            item.transform.localScale = Vector3.one;
            UICombatItem combItem = item.GetComponent<UICombatItem>();
            combItem.Init();
            combItem.onClickItem = OnClickItem;
            ConbatItems.Add(combItem);
        }
    }
    /// <summary>
    /// 关闭面板
    /// </summary>
    /// <param name="go"></param>
    private void OnClickClose(GameObject go) {
        SoundHelper.Self.PlayOneShot("btnclick");
        // When _UIDetails.Hide reports true, only the details view closes. The list title and
        // scroll view come back, and the panel stays open.
        bool detailsWereOpen = _UIDetails.Hide();
        if(detailsWereOpen) {
            titleSp.spriteName = "word_title_zj";
            titleSp.MakePixelPerfect();
            scrollView.gameObject.SetActive(true);
            return;
        }
        Hide();
    }
    /// <summary>
    /// 界面隐藏
    /// </summary>
    public void Hide() {
        // Stopping coroutines drops any pending reply, so a late response cannot add rows to a
        // closed panel. Paging state is reset for the next Show.
        StopAllCoroutines();
        _UILoadWait.HideUI();
        IsDragLoad = true;
        IsLoading = false;
        currPageNo = 1;
        Tips.SetActive(false);
        // Every row under the grid is destroyed. Unity removes destroyed objects at the end of the
        // frame, not immediately.
        for(int i = 0; i < gridTran.childCount; i++) {
            Destroy(gridTran.GetChild(i).gameObject);
        }
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// 拖动刷新
    /// </summary>
    private void RefreshRecordList() {
        if(!IsDragLoad) {
            return;
        }
        // CalculateConstrainOffset gives how far the content's lower bound would have to move to
        // sit inside the clip area. A value of 50 or less is taken to mean the list has been
        // pulled to its end.
        Vector3 offset = scrollView.panel.CalculateConstrainOffset((Vector2)scrollView.bounds.min, (Vector2)scrollView.bounds.min);
        if(offset.y <= 50 && !IsLoading) {
            IsLoading = true;
            // The page number is advanced before the request, and CombatIE takes it back if that
            // page fails.
            currPageNo++;
            LoadCombatList(false);
        }
    }
    /// <summary>
    /// 界面显示
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);
        // The wait message closes itself after its 15 timeout, and a reply from CombatIE also
        // hides it.
        _UILoadWait.ShowWaitingMsg("加载数据中...", 15, () => {
            _UILoadWait.HideUI();
        });
        LoadCombatList();
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    /// <param name="reload"></param>
    private void LoadCombatList(bool reload = true) {
        int uid = Desk.Me.Uid;
        DateTime dt = DateTime.Now;
        int unixTimestamp = (int)GameSDK.GetTimeByDateTime(dt);
        // The signature is the MD5 of uid, page, size, timestamp and Md5Key joined as text, e.g.
        // uid 1001, page 2 and size 5 give "100125" followed by the timestamp and the key. The
        // same page, size and timestamp go into the query.
        string key = uid.ToString() + currPageNo + pageSize + unixTimestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
        string url = string.Format(GameConfig.URL_GetCombatList
            + "?uid={0}&page={1}&size={2}&timestamp={3}&sign={4}", uid, currPageNo, pageSize, unixTimestamp, sign);

        StartCoroutine(CombatIE(url, reload));

    }

    /// <summary>
    /// 请求战绩列表数据
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    IEnumerator CombatIE(string url, bool reload) {
        // The URL is escaped before the request, and the coroutine resumes when the download
        // finishes.
        WWW www = new WWW(Uri.EscapeUriString(url));
        yield return www;
        // Loading state is cleared for every outcome, so the next drag can request again.
        IsLoading = false;
        _UILoadWait.HideUI();
        Debug.Log("战绩 url=" + url);
        Debug.Log("战绩 result=" + www.text);
        if(string.IsNullOrEmpty(www.error)) {
            string data = www.text;
            if(!string.IsNullOrEmpty(data)) {
                JsonData jsd = JsonMapper.ToObject(data);
                JsonData resultCode = jsd["result"];
                // Only a "result" of 200 counts as success. Anything else only shows the empty tip
                // on the first load; a failed page while appending takes back the page number.
                if(resultCode != null && int.Parse(resultCode.ToString()) == 200) {
                    JsonData recordList = jsd["data"];
                    // A successful reply with an empty data array shows the no-records tip only on
                    // a first load. When appending, the page number is kept.
                    if(recordList.IsArray && recordList.Count > 0) {
                        List<CombateItemData> CombatData = new List<CombateItemData>();
                        for(int i = 0; i < recordList.Count; i++) {
                            JsonData recordData = recordList[i];
                            CombateItemData itemData = new CombateItemData();
                            itemData.tableKey = recordData["tabkey"].ToString();
                            itemData.offlinekey = recordData["offlinekey"].ToString();
                            itemData.date = recordData["ctime"].ToString();
                            itemData.ownerName = recordData["owner"].ToString();
                            itemData.ownerUid = recordData["ownerid"].ToString();
                            itemData.difen = recordData["difen"].ToString();
                            itemData.playType = recordData["ptype"].ToString();
                            itemData.brankerType = recordData["xuanzhuang"].ToString();
                            itemData.rounds = recordData["rounds"].ToString();

                            JsonData playerData = recordData["players"];
                            // Player fields are stored by position j in the item's arrays, and
                            // playerNum records how many were filled.
                            for(int j = 0; j < playerData.Count; j++) {
                                string name = (string)playerData[j]["nick"];
                                string score = (string)playerData[j]["balance"];
                                itemData.names[j] = name;
                                itemData.scores[j] = score;
                                itemData.uids[j] = playerData[j]["uid"].ToString();
                                itemData.siteIds[j] = byte.Parse(playerData[j]["siteId"].ToString());
                            }
                            itemData.playerNum = playerData.Count;
                            CombatData.Add(itemData);
                        }
                        SetData(CombatData, reload);
                        Tips.SetActive(false);
                    } else {
                        if(reload) {
                            Tips.SetActive(true);
                        }
                    }
                } else {
                    if(reload) {
                        Tips.SetActive(true);
                    } else {
                        currPageNo--;
                    }
                }
            } else {
                if(reload) {
                    Tips.SetActive(true);
                } else {
                    currPageNo--;
                }
            }
        } else {
            if(reload) {
                Tips.SetActive(true);
            } else {
                currPageNo--;
            }
        }
    }

    /// <summary>
    /// 填充战绩列表
    /// </summary>
    private void SetData(List<CombateItemData> data, bool resetScroll) {
        // A page shorter than pageSize is taken as the last one, e.g. 3 records with pageSize 5
        // stop further drag loading.
        if(data.Count < pageSize) {
            IsDragLoad = false;
        }
        int beginIndex = GetFirstHideItemIndex();
        Debug.Log("SetRecords:beginIndex=" + beginIndex);
        Debug.Log("SetRecords:ConbatItems.count=" + ConbatItems.Count);
        for(int i = 0; i < data.Count; i++) {
            GameObject item = Instantiate(tempItemGo);
            item.transform.parent = gridTran;
            // Each row is placed below every row already in the grid, including rows added earlier
            // in this loop.
            item.transform.localPosition = new Vector3(0, GetItemCurPositionY(), 0);
            item.transform.localScale = Vector3.one;
            UICombatItem combItem = item.GetComponent<UICombatItem>();
            combItem.Init();
            combItem.onClickItem = OnClickItem;
            CombateItemData itemData = data[i];
            // The GameObject name records the row height for GetItemCurPositionY. Fewer than four
            // players makes a short "Half" row.
            combItem.gameObject.name = itemData.playerNum < 4 ? "Half" : "Full";
            combItem.SetCombatItemData(itemData);
        }
        // Only a first load scrolls back to the top, so appended pages keep the current scroll
        // position.
        if(resetScroll) {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Adds up row heights by name: each Full row takes 450 units and each Half row 260, e.g. two
    /// Full rows and one Half give y = -1160.
    /// </summary>
    private int GetItemCurPositionY() {
        int half = 0;
        int full = 0;
        for(int i = 0; i < gridTran.childCount; i++) {
            if(gridTran.GetChild(i).name.Equals("Half")) half++;
            if(gridTran.GetChild(i).name.Equals("Full")) full++;
        }
        int y = full * -450 + half * -260;
        return y;
    }

    /// <summary>
    /// 更新列表时取得第一个隐藏的项的index
    /// </summary>
    /// <returns></returns>
    private int GetFirstHideItemIndex() {
        // Returns the index of the first ConbatItems entry whose Visible is false, or Count when
        // all entries are visible or the list is empty.
        int index = ConbatItems.Count;
        for(int i = 0; i < ConbatItems.Count; i++) {
            if(!ConbatItems[i].Visible) {
                index = i;
                break;
            }
        }
        return index;
    }
    /// <summary>
    /// 战绩记录项的单击事件
    /// </summary>
    /// <param name="data"></param>
    private void OnClickItem(string offlineKey, CombateItemData data) {
        // Rows without an offline key do nothing on click.
        if(!string.IsNullOrEmpty(offlineKey)) {
            scrollView.gameObject.SetActive(false);
            _UIDetails.LoadDetail(offlineKey, data);
            titleSp.spriteName = "word_title_zjxq";
            titleSp.MakePixelPerfect();
        }
    }

}
