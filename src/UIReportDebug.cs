/*
 * Shows a paged list of combat records, five per page, fetched from a signed HTTP endpoint. Show
 * opens the panel and requests the current page; LoadCombatList signs the request and starts
 * CombatIE, which parses the JSON and passes the records to SetData to stack new items in the
 * grid. A finished drag at the end of the list advances currPageNo and fetches the next page.
 * Clicking an item swaps the list for the details child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;


/// <summary>
/// 战绩详情.
/// </summary>
public class UIReportDebug : MonoBehaviour
{
    public static UIReportDebug Self = null;

	GameObject tempItemGo = null;
	List<UICombatItem> ConbatItems = new List<UICombatItem>();

    GameObject backGo;
    GameObject Tips;
	Transform gridTran;
	UIScrollView scrollView;

	readonly int pageSize = 5;
	int currPageNo = 1;
	/// <summary>
	/// Cleared once a page returns fewer than pageSize records; while false, drag-finished events
	/// no longer request pages.
	/// </summary>
	bool IsDragLoad=true;

	LoadWaitMsg _UILoadWait = null;

	bool isInit = false;
    /// <summary>
    /// Set when RefreshRecordList requests a page and cleared when CombatIE gets any response, so
    /// repeated drag ends during a request send nothing more.
    /// </summary>
    private bool IsLoading = false;

    UIDetailsDebug _UIDetails;
    UIReportDebug() { Self = this; }

	public void Start ()
	{
		if (!isInit) {
			isInit = true;
			_UILoadWait = this.transform.FindChild ("LoadWait").GetComponent<LoadWaitMsg> ();
			_UILoadWait.Init ();

			_UIDetails = this.transform.FindChild ("Details").GetComponent<UIDetailsDebug>();
			_UIDetails.Init();

            Tips = this.transform.Find("Tips").gameObject;
            Tips.SetActive(false);

            backGo = this.transform.Find ("BtnClose").gameObject;
			tempItemGo = this.transform.Find ("Item").gameObject;
			scrollView = this.transform.Find ("ScrollView").GetComponent<UIScrollView> ();
			gridTran = this.transform.Find ("ScrollView/Grid");


			UIEventListener.Get (backGo).onClick = OnClickClose;
            scrollView.onDragFinished = RefreshRecordList;
		}

	}

	void InitConbatItems ()
	{
		int index = ConbatItems.Count;
		for (int i = 0; i < pageSize; i++) {
			GameObject item = GameObject.Instantiate (tempItemGo);
			item.transform.parent = gridTran;
			item.transform.localPosition = new Vector3 (0, -450 * (index + i), 0);
			item.transform.localScale = Vector3.one;
			UICombatItem combatItem = item.GetComponent<UICombatItem> ();
			combatItem.Init ();
			combatItem.onClickItem = OnClickItem;
			ConbatItems.Add (combatItem);
		}
	}
	void OnClickClose (GameObject go)
	{
		// A true result from the details panel means it was the one closed, so the list is shown
		// again instead of closing the whole panel.
		bool hideSuccess = _UIDetails.Hide();
        if (hideSuccess)
        {
            scrollView.gameObject.SetActive(true);
        }
        else
        {
            Hide();
        }
		
	}
	public void Hide ()
	{
		// Stopping coroutines first drops any request in flight, so its response can't add items
		// or change currPageNo after the reset below.
		StopAllCoroutines ();
        _UILoadWait.HideUI();
		IsDragLoad = true;
        IsLoading = false;
		currPageNo = 1;
        Tips.SetActive(false);
		// Destroy takes effect at the end of the frame, so childCount stays the same while this
		// loop walks the children by index.
		for (int i = 0; i < gridTran.childCount; i++) {
			GameObject.Destroy (gridTran.GetChild (i).gameObject);
		}

        this.transform.gameObject.SetActive (false);
	}

    public void Clear()
    {

        for (int i = 0; i < gridTran.childCount; i++)
        {
            GameObject.Destroy(gridTran.GetChild(i).gameObject);
        }
        currPageNo = 1;

    }


	void RefreshRecordList ()
	{
        //防止自动翻页
        if (!IsDragLoad)
        {
            return;
        }

        var panel = scrollView.panel;
        // The offset is computed from the content's lower bound; a y of 50 or less is taken to
        // mean the bottom of the list is in view.
        Vector3 offset = panel.CalculateConstrainOffset(scrollView.bounds.min, scrollView.bounds.min);
        if (offset.y <= 50f && !IsLoading)
        {
            IsLoading = true;
			// The page number goes up before the request; CombatIE takes it back if the request
			// fails.
			currPageNo++;
            // Loads with reload false, so failures undo the page increment instead of showing
            // Tips, and the scroll position is kept.
            LoadCombatList(Desk.Me.Uid, false);
		}
	}
    public void Show()
    {
        this.gameObject.SetActive(true);
        _UILoadWait.ShowWaitingMsg("加载数据中...", 15, () =>
               {
                   _UILoadWait.HideUI();
               });
        LoadCombatList(Desk.Me.Uid, true);
    }
	public void LoadCombatList(int _uid,bool reload=true)
	{
        
        this.gameObject.SetActive(true);
        Desk.Me.m_Uid = _uid;

		int uid = Desk.Me.Uid;
		int timestamp =(int) GameSDK.GetTimeByDateTime (System.DateTime.Now);
        // The sign is the MD5 of uid, page, size, timestamp and GameConfig.Md5Key joined with no
        // separators; for uid 1001, page 2, size 5 and timestamp 1700000000 the input begins
        // 1001251700000000, and the query must carry the same values.
        string key = uid.ToString() + currPageNo + pageSize + timestamp + GameConfig.Md5Key;
        string sign = GameSDK.Md5(key);
		string url = string.Format("https://game.example:443/Poker/Niuniu/getCombatRecord?uid={0}&page={1}&size={2}&timestamp={3}&sign={4}",uid,currPageNo,pageSize,timestamp,sign);

		StartCoroutine (CombatIE (url,reload));
	}
	IEnumerator CombatIE (string url,bool reload)
	{
        Debug.Log("战绩 url=" + url);
		WWW www = new WWW (System.Uri.EscapeUriString (url));
		yield return www;
        // IsLoading and the wait message are cleared before any parsing, so every response, failed
        // or not, lets the next drag request a page.
        IsLoading = false;
		_UILoadWait.HideUI ();
		Debug.Log ("战绩 result=" + www.text);
		if (string.IsNullOrEmpty (www.error)) {
			string data = www.text;
            if (!string.IsNullOrEmpty(data))
            {
                JsonData jsdArray = JsonMapper.ToObject(data);
                JsonData resultCode = jsdArray["result"];
                if (resultCode != null && int.Parse(resultCode.ToString()) == 200)
                {
                    JsonData recordArray = jsdArray["data"];
                    if (recordArray.IsArray && recordArray.Count > 0)
                    {
                        List<CombateItemData> CombatData = new List<CombateItemData>();
                        for (int i = 0; i < recordArray.Count; i++)
                        {
                            JsonData recordData = recordArray[i];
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

                            //玩家数据
                            JsonData playerData = recordData["players"];
                            // Each player's nick, balance, uid and siteId fill slot m of the
                            // item's parallel arrays, so index m refers to the same player in all
                            // four.
                            for (int m = 0; m < playerData.Count; m++)
                            {
                                string name = (string)playerData[m]["nick"];
                                string score = (string)playerData[m]["balance"];
                                itemData.names[m] = name;
                                itemData.scores[m] = score;
                                itemData.uids[m] = playerData[m]["uid"].ToString();
                                itemData.siteIds[m] = byte.Parse(playerData[m]["siteId"].ToString());
                            }
                            itemData.playerNum = playerData.Count;
                            CombatData.Add(itemData);
                        }
                        SetData(CombatData, reload);
                        Tips.SetActive(false);
                    }
                    else
                    {
                        //加载失败
                        if (reload)
                        {
                            Tips.SetActive(true);
                        }
                    }
                }
                else
                {
                    if (reload)
                    {
                        Tips.SetActive(true);
                    }
                    else
                    {
                        // Undoes the increment made in RefreshRecordList so the same page is
                        // requested on the next drag.
                        currPageNo--;
                    }
                }
            }
			else{
                if (reload)
                {
                    Tips.SetActive(true);
                }
                else
                {
                    currPageNo--;
                }
			}

		} else {
            if (reload)
            {
                Tips.SetActive(true);
            }
            else
            {
                currPageNo--;
            }
		}
		
	}
    private void SetData(List<CombateItemData> data, bool resetScroll)
	{
		// A short page is taken as the last one, so no further pages are requested; with pageSize
		// 5, a page of 3 stops paging.
		if (data.Count < pageSize) {
			IsDragLoad = false;
		}
		int beginIndex = GetFirstHideItemIndex ();
		Debug.Log ("SetRecords:beginIndex=" + beginIndex);
		Debug.Log ("SetRecords:ConbatItems.count=" + ConbatItems.Count);
		for (int i = 0; i < data.Count; i++) {

			GameObject item = GameObject.Instantiate (tempItemGo);
			item.transform.parent = gridTran;
			// The new item is already a child here but still carries its clone name, so
			// GetItemCurPositionY counts only earlier items; it is renamed just below.
			item.transform.localPosition = new Vector3 (0, GetItemCurPositionY(), 0);
			item.transform.localScale = Vector3.one;
			UICombatItem combatItem = item.GetComponent<UICombatItem> ();
            combatItem.Init();
            combatItem.onClickItem = OnClickItem;
			CombateItemData combatData = data [i];
            combatItem.gameObject.name = combatData.playerNum < 4 ? "Half" : "Full" ;

            combatItem.SetCombatItemData(combatData);
		}

		// Only the first load returns the view to the top; appended pages keep the current scroll
		// position.
		if (resetScroll) {
			scrollView.ResetPosition ();
		}
	}

    private int GetItemCurPositionY()
    {
        int halfNum = 0;
        int fullNum = 0;
        for (int i = 0; i < gridTran.childCount; i++)
        {
            if (gridTran.GetChild(i).name.Equals("Half"))
                halfNum++;
            if (gridTran.GetChild(i).name.Equals("Full"))
                fullNum++;
        }

        // Full items take 450 units and Half items 260, stacked downward; with two Full and one
        // Half above, the next item goes at -1160.
        return fullNum * -450 + halfNum * -260;
    }

	int GetFirstHideItemIndex ()
	{
		int index = ConbatItems.Count;
		for (int i = 0; i < ConbatItems.Count; i++) {
			if (!ConbatItems [i].Visible) {
				index = i;
				break;
			}
		}
		return index;
	}

    private void OnClickItem(string offlineKey, CombateItemData data)
	{
		// Items with no offline key do nothing; otherwise the list is hidden until OnClickClose
		// shows it again.
		if(!string.IsNullOrEmpty(offlineKey))
		{
            scrollView.gameObject.SetActive(false);
			_UIDetails.LoadDetail(offlineKey);
		}
	}

}
