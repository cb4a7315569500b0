/*
 * Runs a modal shop panel with two tabs: a goods list and a paged list of coin-flow records. Start
 * looks up the child widgets once, wires the click and drag handlers, and leaves the panel hidden.
 * Show sets a six-month date window, selects the goods tab and starts the requests. Goods rows and
 * record rows are pooled and reused across visits. Each drag-end near the bottom of the record
 * list loads the next page. Hide cancels pending requests, hides the rows and resets the paging
 * and loaded flags, so the next Show starts from page 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class UIShop : MonoBehaviour
{
    public static UIShop Self;

    /// <summary>
    /// Self is assigned when the instance is constructed, not in Start, so it is set as soon as the
    /// object exists.
    /// </summary>
    private UIShop() { Self = this; }

    /// <summary>
    /// One purchasable entry parsed by RequestGoods: diamond comes from the "amount" field and
    /// zengSong from "bonus", so the default of 2 is overwritten for parsed entries.
    /// </summary>
    public class RechageGoodItem
    {
        public string name;
        public string description;
        public int diamond;
        public int price;
        public int id;
        public string productId;
        public int sort;
        public int zengSong = 2;
    }

    /// <summary>
    /// One record row. When filled by RequestLiushuiRecords, amount holds "tradecoin", coin holds
    /// "endcoin" and order_status holds "cointype".
    /// </summary>
    public class RechageRecordItem
    {
        public string tradeno;
        public string amount;
        public int coin;
        public string tradedesc;
        public int order_status;
        public string dtime;
    }

    GameObject tempItem1Go;
    GameObject tempItem2Go;
    GameObject content1Go;
    GameObject content2Go;
    UISprite spTab1;
    UISprite spTab2;
    UISprite spTabBg1;
    UISprite spTabBg2;
    UILabel spTabLabel1;
    UILabel spTabLabel2;
    UISprite spExtra;
    UIScrollView scrollView1;
    UIScrollView scrollView2;

    UIGrid grid1;
    Transform grid2Tran;
    UILabel tipsLabel;

    /// <summary>
    /// Pooled goods rows. SetGoods reuses them by index and hides any beyond the current list
    /// instead of destroying them.
    /// </summary>
    List<UIRechageGoodItem> items1 = new List<UIRechageGoodItem>();
    /// <summary>
    /// Pooled record rows, created in blocks of pageSize. A row's Visible flag marks whether it
    /// holds data, and the first hidden row is where the next page is written.
    /// </summary>
    List<UIRechageRecordItem> items2 = new List<UIRechageRecordItem>();
    /// <summary>
    /// Allows only one drag-triggered page request in flight. It is cleared as soon as a record
    /// response arrives.
    /// </summary>
    bool IsLoading = false;
    readonly int pageSize = 8;
    /// <summary>
    /// The 1-based page number sent to the server. It is raised before a drag load and lowered
    /// again if that request fails.
    /// </summary>
    int currPageNo = 1;
    /// <summary>
    /// Becomes false once a page returns fewer than pageSize records, which stops further drag
    /// loads until Hide resets it.
    /// </summary>
    bool IsDragLoad = true;

    // 是否已经取得商品信息
    bool isLoadedGoods = false;
    // 是否已经取得交易记录
    bool isLoadedRecords = false;

    private Color32 selectedColor = new Color32(156, 73, 0, 255);
    private Color32 normalColor = new Color32(255, 235, 217, 255);
    /// <summary>
    /// The date window strings set in Show. They go into both the record query and its signature.
    /// </summary>
    private string beginTime;
    private string endTime;

    private LoadWaitMsg _UILoadWait;
    private bool isInit;

    public void Start()
    {
        // The lookups and handler wiring run only once, even if Start is invoked again.
        if (!isInit)
        {
            isInit = true;
            GameObject closeBtn = transform.Find("BtnClose").gameObject;
            GameObject maskGo = transform.Find("Mask").gameObject;
            tipsLabel = transform.Find("Tip").GetComponent<UILabel>();
            spTab1 = transform.Find("Tab/tab1").GetComponent<UISprite>();
            spTab2 = transform.Find("Tab/tab2").GetComponent<UISprite>();
            spTabBg1 = spTab1.transform.Find("Sprite").GetComponent<UISprite>();
            spTabBg2 = spTab2.transform.Find("Sprite").GetComponent<UISprite>();
            spTabLabel1 = spTab1.transform.Find("Label").GetComponent<UILabel>();
            spTabLabel2 = spTab2.transform.Find("Label").GetComponent<UILabel>();
            spExtra = transform.Find("Content1/Extra").GetComponent<UISprite>();
            content1Go = transform.Find("Content1").gameObject;
            content2Go = transform.Find("Content2").gameObject;
            tempItem1Go = transform.Find("Content1/Item1").gameObject;
            tempItem2Go = transform.Find("Content2/Item2").gameObject;
            scrollView1 = transform.Find("Content1/ScrollView").GetComponent<UIScrollView>();
            scrollView2 = transform.Find("Content2/ScrollView").GetComponent<UIScrollView>();
            grid1 = transform.Find("Content1/ScrollView/Grid").GetComponent<UIGrid>();
            grid2Tran = transform.Find("Content2/ScrollView/Grid");

            // The wait widget is initialised here, before any Request calls ShowWaitingMsg on it.
            _UILoadWait = transform.Find("LoadWait").GetComponent<LoadWaitMsg>();
            _UILoadWait.Init();
            // 初始隐藏掉交易记录面板
            content2Go.SetActive(false);
            // The tab bar starts hidden, and Show always selects the goods tab.
            transform.Find("Tab").gameObject.SetActive(false);

            UIEventListener.Get(spTabBg1.gameObject).onClick = OnClickTab;
            UIEventListener.Get(spTabBg2.gameObject).onClick = OnClickTab;

            UIEventListener.Get(closeBtn).onClick = OnClickClose;
            UIEventListener.Get(maskGo).onClick = OnClickMask;
            // Drag-end on the record list drives paging through RefreshRecordList.
            scrollView2.onDragFinished = RefreshRecordList;

            UpdateContact();

            // Hide leaves the panel inactive until Show, and it also puts all paging state at its
            // initial values.
            Hide();
        }
    }

    // 更新联系方式
    public void UpdateContact()
    {
        // tipsLabel is null until Start finds it, so earlier calls do nothing; Start calls this
        // method again after the lookup.
        if (tipsLabel)
        {
            tipsLabel.text = "充值问题请联系QQ：" + GameConfig.QQ;
            if (!string.IsNullOrEmpty(GameConfig.WEIXIN))
            {
                tipsLabel.text += "  微信：" + GameConfig.WEIXIN;
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        DateTime curTime = DateTime.Now;
        // The window runs from midnight of the same day six months back to the last second of
        // today, formatted as text with a space before the time.
        beginTime = curTime.AddMonths(-6).ToString("yyyy-MM-dd 00:00:00");
        endTime = curTime.ToString("yyyy-MM-dd 23:59:59");

        // Selecting the goods tab sets the tab visuals and, because Hide cleared isLoadedGoods,
        // also starts a goods request.
        OnClickTab(spTabBg1.gameObject);

        StartCoroutine(ReqPayConfig());
        Request();
        UIHall.Self.ReqContact();
    }

    IEnumerator ReqPayConfig()
    {
        // The signature is the MD5 of game id, timestamp and key concatenated in that order.
        int timeStamp = (int)GameSDK.GetCurrentUnixTimestampSeconds();
        string sign = GameSDK.Md5(GameConfig.GameId + "" + timeStamp + GameConfig.Md5Key);
        string url = GameConfig.URL_GET_PAY_CONFIG + "?gameid=" + GameConfig.GameId + "&timestamp=" + timeStamp + "&sign=" + sign;
        WWW www = new WWW(url);

        print("请求支付配置信息：" + url);

        yield return www;

        print("请求支付配置信息：" + www.text);
        // A network error leaves the pay settings unchanged, and so does a result other than 200.
        // A parse failure instead sets them to 5 and 1.
        if (www.error == null)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.text);
                int result = int.Parse(json["result"].ToString());
                if (result == 200)
                {
                    if (json["data"] != null)
                    {
                        GameConfig.ApplyPay_Num = int.Parse(json["data"]["applenum"].ToString());
                        GameConfig.Pay_Type = int.Parse(json["data"]["paytype"].ToString());
                    }
                }
            }
            catch
            {
                GameConfig.ApplyPay_Num = 5;
                GameConfig.Pay_Type = 1;
            }
        }
    }

    public void Hide()
    {
        // Stopping the coroutines drops late responses, so they cannot fill a hidden panel or move
        // the page counter.
        StopAllCoroutines();
        _UILoadWait.HideUI();
        // 隐藏掉充值流水记录
        int recordsCount = items2.Count;
        // Record rows are only hidden, not destroyed, so GetFirstHiddenItemIndex returns 0 on the
        // next load and page 1 overwrites them from the top.
        for (int i = 0; i < recordsCount; i++)
        {
            items2[i].Visible = false;
        }
        for (int i = 0; i < items1.Count; i++)
        {
            UIRechageGoodItem item = items1[i];
            item.gameObject.SetActive(false);
        }

        IsDragLoad = true;
        IsLoading = false;
        isLoadedGoods = false;
        isLoadedRecords = false;
        currPageNo = 1;
        gameObject.SetActive(false);
    }

    void RefreshRecordList()
    {
        if (!IsDragLoad)
        {
            return;
        }

        // The constrain offset of the content's lower bound serves as an end-of-list test. A y of
        // 50 or less, with no request pending, loads the next page.
        Vector3 offset = scrollView2.panel.CalculateConstrainOffset(scrollView2.bounds.min, scrollView2.bounds.min);
        if (offset.y <= 50f && !IsLoading)
        {
            IsLoading = true;
            // The page number is raised before the coroutine starts because the request reads
            // currPageNo when it builds the URL.
            currPageNo++;
            StartCoroutine(RequestLiushuiRecords(false));
        }
    }

    void OnClickClose(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0f);
        // 隐藏
        Hide();
    }

    void OnClickMask(GameObject go)
    {
        Hide();
    }

    void OnClickTab(GameObject go)
    {
        if (go == spTabBg1.gameObject)
        {
            spTabBg1.spriteName = "btn_tab_hall_on";
            spTabBg2.spriteName = "btn_tab_hall_off";
            spTabLabel1.color = selectedColor;
            spTabLabel2.color = normalColor;
            content1Go.gameObject.SetActive(true);
            content2Go.gameObject.SetActive(false);
            grid1.Reposition();
            // The extra sprite appears only when the player's agentId is non-zero.
            spExtra.gameObject.SetActive(MessageLogic.MyGameInfo.agentId != 0);
            if (!isLoadedGoods)
            {// 获取商品信息
                Request();
            }
        }
        else if (go == spTabBg2.gameObject)
        {
            spTabBg2.spriteName = "btn_tab_hall_on";
            spTabBg1.spriteName = "btn_tab_hall_off";

            spTabLabel1.color = normalColor;
            spTabLabel2.color = selectedColor;
            content1Go.gameObject.SetActive(false);
            content2Go.gameObject.SetActive(true);
            // Records are fetched only the first time this tab opens after each Show.
            if (!isLoadedRecords)
            {
                Request();
            }
        }
    }

    void Request()
    {
        // If no reply hides the wait within 15 seconds, a failure box appears, and confirming it
        // closes the panel.
        _UILoadWait.ShowWaitingMsg("正在加载中...", 15f, () => 
        {
            UIMsgBox.ShowMsgBox("[7e5023FF]加载信息失败[-]", () =>
            {
                Hide();
            });
        });

        // The target is chosen by which content panel is active, so the tab state must be set
        // before this call.
        if (content1Go.activeSelf)
        {
            StartCoroutine(RequestGoods());
        }
        else
        {
            StartCoroutine(RequestLiushuiRecords(true));
        }
    }

    IEnumerator RequestGoods()
    {
        // The goods query sends level=1 and the game id and has no signature.
        WWW www = new WWW(GameConfig.URL_GOODS_LIST + "?level=1"+ "&gameid=" + GameConfig.GameId);
        Debug.Log(www.url);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("请求失败:" + www.error);
            _UILoadWait.HideUI();
            UIMsgBox.ShowMsgBox("[7e5023FF]加载信息失败[-]", () =>
            {
                Hide();
            });
        }
        else
        {
            Debug.Log("RequestGoods:" + www.text);
            JsonData json = JsonMapper.ToObject(www.text);
            // Goods go to SetGoods in server order. The sort value is stored but does not reorder
            // the list here.
            if (GameSDK.Has(json, "data"))
            {
                List<RechageGoodItem> goodItems = new List<RechageGoodItem>();
                JsonData goods = json["data"];
                for (int i = 0; i < goods.Count; i++)
                {
                    JsonData good = goods[i];
                    RechageGoodItem item = new RechageGoodItem();

                    item.productId = good["product_id"].ToString();
                    item.id = int.Parse(good["id"].ToString());
                    item.name = good["name"].ToString();
                    item.description = good["description"].ToString();
                    item.price = int.Parse(good["price"].ToString());
                    item.sort = int.Parse(good["sort"].ToString());
                    item.diamond = int.Parse(good["amount"].ToString());
                    item.zengSong = int.Parse(good["bonus"].ToString());
                    goodItems.Add(item);
                }
                SetGoods(goodItems);
            }
        }
    }

    /// <summary>
    /// Works like RequestLiushuiRecords, but identifies the user by a username string and maps the
    /// "amount" and "coin" fields.
    /// </summary>
    IEnumerator RequestRecords(bool reload)
    {
        string uid = GameSDK.GetUid(MessageLogic.MyGameInfo.userid);
        string gameid = GameConfig.GameId.ToString();
        int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        // The signature input concatenates the values in query order without separators. For
        // example, page 2 and size 8 appear as "28" between endTime and the timestamp.
        string key = uid + gameid + beginTime + endTime + currPageNo + pageSize + timestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
        string recordUrl = string.Format("{0}?username={1}&gameid={2}&begintime={3}&endtime={4}&page={5}&size={6}&timestamp={7}&sign={8}",
            GameConfig.URL_PAY_RECORD, uid, gameid, beginTime, endTime, currPageNo, pageSize, timestamp, sign);
        Debug.Log("RequestRecords:recordUrl=" + recordUrl);
        // Escaping encodes the spaces inside the time strings so the URL stays well formed.
        WWW www = new WWW(Uri.EscapeUriString(recordUrl));
        yield return www;
        // The loading flag is cleared before parsing, so a failed parse does not block later drag
        // loads.
        IsLoading = false;
        if (www.error != null)
        {
            currPageNo--;
            Debug.LogError("请求失败:" + www.error);
            _UILoadWait.HideUI();
            UIMsgBox.ShowMsgBox("[7e5023FF]加载信息失败[-]", () =>
            {
                Hide();
            });
        }
        else
        {
            Debug.Log("RequestRecords:" + www.text);
            JsonData json = JsonMapper.ToObject(www.text);
            if (GameSDK.Has(json, "data"))
            {
                List<RechageRecordItem> recordItems = new List<RechageRecordItem>();
                JsonData records = json["data"];
                for (int i = 0; i < records.Count; i++)
                {
                    JsonData record = records[i];
                    RechageRecordItem item = new RechageRecordItem();

                    item.tradeno = record["tradeno"].ToString();
                    item.amount = record["amount"].ToString();
                    item.coin = int.Parse(record["coin"].ToString());
                    item.order_status = int.Parse(record["order_status"].ToString());
                    item.dtime = record["dtime"].ToString();
                    recordItems.Add(item);
                }
                SetRecords(recordItems, reload);
            }
        }
    }
    IEnumerator RequestLiushuiRecords(bool reload)
    {
        // This request uses the numeric uid and the coin-flow endpoint, and it signs in the same
        // field order as RequestRecords.
        int uid = MessageLogic.MyGameInfo.uid;
        string gameid = GameConfig.GameId.ToString();
        int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
        string key = uid + gameid + beginTime + endTime + currPageNo + pageSize + timestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
        string recordUrl = string.Format("{0}?uid={1}&gameid={2}&begintime={3}&endtime={4}&page={5}&size={6}&timestamp={7}&sign={8}",
            GameConfig.URL_Liushui_RECORD, uid, gameid, beginTime, endTime, currPageNo, pageSize, timestamp, sign);
        Debug.Log("RequestRecords:recordUrl=" + recordUrl);
        WWW www = new WWW(Uri.EscapeUriString(recordUrl));
        yield return www;
        IsLoading = false;
        if (www.error != null)
        {
            currPageNo--;
            Debug.LogError("请求失败:" + www.error);
            _UILoadWait.HideUI();
            UIMsgBox.ShowMsgBox("[7e5023FF]加载信息失败[-]", () =>
            {
                Hide();
            });
        }
        else
        {
            Debug.Log("RequestRecords:" + www.text);
            JsonData json = JsonMapper.ToObject(www.text);
            if (GameSDK.Has(json, "data"))
            {
                List<RechageRecordItem> recordItems = new List<RechageRecordItem>();
                JsonData records = json["data"];
                for (int i = 0; i < records.Count; i++)
                {
                    JsonData record = records[i];
                    RechageRecordItem item = new RechageRecordItem();

                    item.tradeno = record["tradeno"].ToString();
                    item.amount = record["tradecoin"].ToString();
                    item.coin = int.Parse(record["endcoin"].ToString());
                    item.tradedesc = record["tradedesc"].ToString();
                    item.order_status = int.Parse(record["cointype"].ToString());
                    item.dtime = record["dtime"].ToString();
                    recordItems.Add(item);
                }
                // The first load passes reload=true so the scroll view returns to the top.
                // Drag-loaded pages pass false and keep the position.
                SetRecords(recordItems, reload);
            }
        }
    }

    /// <summary>
    /// Row i is reused while i &lt; items1.Count; otherwise a copy of the template is created and
    /// given the next index. For example, with 3 rows and 5 goods, rows 0–2 are reused and rows 3–4
    /// are created. A later list of 2 goods then hides rows 2–4.
    /// </summary>
    public void SetGoods(List<RechageGoodItem> goods)
    {
        _UILoadWait.HideUI();
        int goodItemCount = 0;
        for (int i = 0; i < goods.Count; i++)
        {
            RechageGoodItem good = goods[i];
            GameObject rowGo = null;
            UIRechageGoodItem item = null;
            if (i < items1.Count)
            {
                item = items1[i];
                rowGo = item.gameObject;
            }
            else
            {
                rowGo = GameObject.Instantiate(tempItem1Go);
                item = rowGo.GetComponent<UIRechageGoodItem>();
                item.Index = items1.Count;
                items1.Add(item);

            }
            rowGo.SetActive(true);
            rowGo.transform.parent = grid1.transform;
            rowGo.transform.localPosition = Vector3.zero;
            rowGo.transform.localScale = Vector3.one;
            item.Set(good);
            goodItemCount++;
        }

        for (int i = items1.Count - 1; i >= goodItemCount; i--)
        {
            // Detaching the hidden rows from the grid keeps Reposition from laying them out.
            items1[i].transform.parent = null;
            items1[i].gameObject.SetActive(false);
        }

        isLoadedGoods = true;
        grid1.Reposition();
        scrollView1.ResetPosition();
    }

    public void SetRecords(List<RechageRecordItem> records, bool resetScroll = false)
    {
        _UILoadWait.HideUI();
        // A short page means the last page was reached, so drag loading stops.
        if (records.Count < pageSize)
        {
            IsDragLoad = false;
        }

        int beginIndex = GetFirstHiddenItemIndex();
        Debug.Log("SetRecords:beginIndex=" + beginIndex);
        // When every row is in use, a new block of pageSize rows is added. For example, once rows
        // 0–7 are filled, page 2 gets beginIndex 8 and creates rows 8–15.
        if (beginIndex == items2.Count)
        {
            InitRecordItems();
        }

        Debug.Log("SetRecords:items2.count=" + items2.Count);
        for (int i = 0; i < records.Count; i++)
        {
            int currIndex = beginIndex + i;
            RechageRecordItem itemData = records[i];
            UIRechageRecordItem item = items2[currIndex];
            // Row parity comes from the absolute index, so the alternating style carries on across
            // pages.
            item.Set(itemData, currIndex % 2 == 0);
        }

        isLoadedRecords = true;
        if (resetScroll)
        {
            scrollView2.ResetPosition();
        }
    }

    private void InitRecordItems()
    {
        int count = items2.Count;
        for (int i = 0; i < pageSize; i++)
        {
            GameObject rowGo = GameObject.Instantiate(tempItem2Go);
            rowGo.transform.parent = grid2Tran;
            // Rows are placed 60 units apart by absolute index without a grid reposition. For
            // example, row 9 sits at y = -540.
            rowGo.transform.localPosition = new Vector3(0, -60 * (count + i), 0);
            rowGo.transform.localScale = Vector3.one;
            UIRechageRecordItem item = rowGo.GetComponent<UIRechageRecordItem>();
            items2.Add(item);
        }
    }

    /// <summary>
    /// Returns items2.Count when every row is visible, which signals SetRecords to create a new
    /// block.
    /// </summary>
    private int GetFirstHiddenItemIndex()
    {
        int firstHiddenItemIndex = items2.Count;
        for (int i = 0; i < items2.Count; i++)
        {
            UIRechageRecordItem item = items2[i];
            if (!item.Visible)
            {
                firstHiddenItemIndex = i;
                break;
            }
        }
        return firstHiddenItemIndex;
    }

    /// <summary>
    /// Appends eight fixed sample records to the given list.
    /// </summary>
    void debugPayRecord(List<RechageRecordItem> recordItems)
    {
        for (int i = 0; i < 8; i++)
        {
            RechageRecordItem recordItem = new RechageRecordItem();
            recordItem.tradeno = "1000852348829";
            recordItem.amount = "100";
            recordItem.coin = 9000;
            recordItem.order_status = 1;
            recordItem.dtime = "000002017/5/12 05:12";

            recordItems.Add(recordItem);
        }
    }



}
