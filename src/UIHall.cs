/*
 * Drives the lobby screen. Start looks up the top bar, menu and room-list widgets once and wires
 * their clicks. LoadInitData or LoadHallData then fill them from Desk.Me and from HTTP requests
 * run as coroutines. The room list response feeds SetRoomList, which grows a pooled list of
 * roomItem rows and hides the surplus; a non-empty list also turns on a 15-second refresh that
 * Update drives. Update also closes the drop-down menu on outside presses and offers an exit
 * prompt on Escape, while most buttons play a click sound and open another panel through its
 * static Self.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
public class UIHall : MonoBehaviour
{
	public static UIHall Self;
	
	/// <summary>
	/// Kept as a field, unlike the other menu buttons, so HideDaiLi can hide it later; it stays
	/// null until InitTopInfo runs.
	/// </summary>
	private GameObject btnDaili;

	private bool isInit = false;
	
	//总体背景框
	private UITexture texHeadImage;//头像
	private UISprite spSex;//性别
	private UILabel lbNick;//nickName
	private UILabel lbId;
	private UILabel lbYuanbao;
	private UILabel lbVersion;
	private GameObject objDropMenuPanel; //下拉菜单
	
	//中间背景框
	private GameObject pfRoomItem;
	private List<roomItem> lsItems = new List<roomItem>();
	private GameObject objEmptyTips; //房间空
	private UIRollText _UIRollText; // 公告滚动条
	private UIScrollView svRoom;
	private Transform tfRoom;

	/// <summary>
	/// True only while the last room list request returned at least one room; Update then adds
	/// frame time to loadTimer and calls LoadRoomList each time loopGapTime (15 s) is reached.
	/// </summary>
	private bool isLoopLoadRoomList = false; //是否可以循环加载房间列表
	private float loadTimer = 0;
	private readonly float loopGapTime = 15.0f;

	private Color32 cRedName = new Color32(255,0,0,255);
	private Color32 cNormalName = new Color32(255,255,255,255);
	
	UIHall()
	{
		Self = this;
	}
	
	public void Start()
	{
		// Guarded so a second call does not look up widgets again or subscribe the login handler
		// twice.
		if (!isInit)
		{
			isInit = true;
			
			//重置面板
			InitTopInfo();
			InitCenterInfo();

			//绑定事件
			MessageLogic.event_LoginGame += MessageLogic_event_LoginGame;
		}
	}

	void InitTopInfo ()
	{
		Transform tfTop = transform.FindChild("TopAnchor/Top");
		
		_UIRollText = tfTop.FindChild("rollText").GetComponent<UIRollText>();
		_UIRollText.Init(); // 第一次初始化
		
		lbVersion = transform.Find("versionLabel").GetComponent<UILabel>();
		
		//——————————————————— 用户信息 ———————————————————//
		Transform tfUserInfo = tfTop.FindChild("userInfo");
		//头像
		Transform tfHead = tfUserInfo.FindChild("headkuang");
		texHeadImage = tfHead.FindChild("Head").GetComponent<UITexture>();
		//性别，昵称，ID
		spSex = tfUserInfo.FindChild("Sex").GetComponent<UISprite>();
		lbNick = tfUserInfo.FindChild("Name").GetComponent<UILabel>();
		lbId = tfUserInfo.FindChild("ID").GetComponent<UILabel>();
		//元宝
		Transform tfYuanbao = tfUserInfo.FindChild("kuang");
		lbYuanbao = tfYuanbao.FindChild("Yuanbao").GetComponent<UILabel>();
		//绑定点击事件
		UIEventListener.Get(tfHead.gameObject).onClick = btnUserInfoOnClick;
		UIEventListener.Get(tfYuanbao.gameObject).onClick = btnShoppingOnClick;
		
		Transform tfMenu = tfTop.FindChild("menus");
		//功能按钮
		btnDaili = tfMenu.FindChild("BtnDaili").gameObject;
		GameObject btnRecord = tfMenu.FindChild("BtnRecord").gameObject;
		GameObject btnMessage = tfMenu.FindChild("BtnMessage").gameObject;
		GameObject btnShare = tfMenu.FindChild("BtnShare").gameObject;
		GameObject btnMenu = tfMenu.FindChild("BtnMenu").gameObject;
		//绑定事件
		UIEventListener.Get(btnDaili).onClick = btnDailiOnClick;
		UIEventListener.Get(btnRecord).onClick = btnRecordOnClick;
		UIEventListener.Get(btnMessage).onClick = btnMessageOnClick;
		UIEventListener.Get(btnShare).onClick = btnShareOnClick;
		UIEventListener.Get(btnMenu).onClick = BtnDropMenuOnClick;
		
		//菜单
		
		//打开菜单
		Transform tfMenuBg = tfMenu.FindChild("Menu");
		objDropMenuPanel = tfMenuBg.gameObject;
		// The menu starts closed; BtnDropMenuOnClick toggles it, and the menu actions and Update
		// close it again.
		objDropMenuPanel.SetActive(false);

		//菜单面板按钮
		GameObject btnRule = tfMenuBg.FindChild("BtnRule").gameObject;
		GameObject btnFankui = tfMenuBg.FindChild("Btnkefu").gameObject;
		GameObject btnHelp = tfMenuBg.FindChild("BtnHelp").gameObject;      //帮助按钮
		GameObject btnSet = tfMenuBg.FindChild("BtnSet").gameObject;
		GameObject btnExit = tfMenuBg.FindChild("BtnExit").gameObject;
		
		UIEventListener.Get(btnRule).onClick = btnRuleOnClick;
		UIEventListener.Get(btnFankui).onClick = BtnFankuiOnClick;
		UIEventListener.Get(btnSet).onClick = btnSetOnClick;
		UIEventListener.Get(btnExit).onClick = btnExitOnClick;
		UIEventListener.Get(btnHelp).onClick = btnHelpOnClick;      
	}
	
	void InitCenterInfo ()
	{
		Transform tfCenter = transform.FindChild("Center");
		
		GameObject btnCreateDesk = tfCenter.FindChild("CreatDesk").gameObject; //创建房间
		GameObject btnJoinDesk = tfCenter.FindChild("JoinDesk").gameObject;    //加入房间
		
		UIEventListener.Get(btnCreateDesk).onClick = CreateDeskOnClick;
		UIEventListener.Get(btnJoinDesk).onClick = JoinDeskOnClick;
		
		//创建房间提示
		Transform tfRoomParent = tfCenter.FindChild("RoomList");
		Transform tfScrollView = tfRoomParent.FindChild("ScrollView");
		svRoom = tfScrollView.GetComponent<UIScrollView> ();
		tfRoom = tfScrollView.FindChild ("Grid");
		pfRoomItem = tfRoomParent.FindChild("roomItem").gameObject;
		objEmptyTips = tfRoomParent.FindChild("emptyTip").gameObject; //无有已创建房间时的内容
	}

	//全局处理
	void Update ()
	{
		//全局隐藏下拉菜单
		if (Input.GetMouseButtonDown(0))
		{
			GameObject objHover = UICamera.hoveredObject; //指向的物体
			if (objHover == null)
			{
				objHover = UICamera.selectedObject;
			}
			//除了点击菜单的点击地方，都隐藏菜单界面
			if(objHover == null || objHover.tag != "dropMenu" )
			{
				// Any press whose target is missing or not tagged dropMenu closes the menu;
				// pressing a tagged widget leaves it open.
				objDropMenuPanel.SetActive(false);
			}
		}

		//循环加载房间列表
		if (isLoopLoadRoomList)
		{
			loadTimer += Time.deltaTime;
			if (loadTimer >= loopGapTime)
			{
				// The timer resets before the request starts, so the next refresh comes a full 15
				// s later however long this one takes.
				loadTimer = 0;
				LoadRoomList(); //先刷新，再计时
			}
		}
		
		//退出
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape opens a confirm box that is handed GameSDK.ExitApp as its callback; the app
			// is not quit directly here.
			UIMsgBox.ShowMsgBox("[7e5023FF]是否要退出游戏？[-]", null, GameSDK.ExitApp, "取消", "确定");
		}
	}
	
	/// <summary>
	/// 请求房间数据
	/// </summary>
	public void LoadInitData (bool IsRecon)
	{
		// Stops the refresh loop and zeroes the timer so a count left from before cannot fire on
		// top of the fresh request below; RequestRoomList turns the loop back on if rooms come
		// back.
		isLoopLoadRoomList = false;
		loadTimer = 0;

		ShowUserInfo(); //更新数据
		LoadRoomList(); //刷新房间列表
		
		// On reconnect (IsRecon true) the scrolling notice is not requested again, only user info
		// and rooms.
		if (!IsRecon)
		{
			LoadRollInfo(); //重连不需要重载界面
		}
	}
	
	/// <summary>
	/// 显示用户信息
	/// </summary>
	private void ShowUserInfo ()
	{
		// Sex values below 2 pick one icon and 2 or more pick the other; MakePixelPerfect then
		// resizes the sprite to the new image.
		spSex.spriteName = Desk.Me.Sex < 2 ? "icon_nan" : "icon_nv";
		spSex.MakePixelPerfect ();
		
		lbNick.text = Desk.Me.Nick;
		lbNick.color = Desk.Me.chatLevel < 0 ? cRedName : cNormalName;
		lbId.text = Desk.Me.Uid.ToString();

		lbYuanbao.text = Desk.Me.FangCard.ToString ();
		
		// Shows whatever is cached first, then asks for a download; SetImageCallBack reads the
		// cache again once it completes.
		texHeadImage.mainTexture = ImageFactory.Self.GetCacheImage(Desk.Me.m_Uid);
		ImageFactory.Self.DownloadImage (Desk.Me.m_Uid, SetImageCallBack);
	}

	public void UpdateYuanBao()
	{
		lbYuanbao.text = Desk.Me.FangCard.ToString ();
	}
	
	//图片回调
	private void SetImageCallBack()
	{
		texHeadImage.mainTexture = ImageFactory.Self.GetCacheImage(Desk.Me.Uid);
	}

    //大厅加载数据
    public void LoadHallData()
    {
		LoadRollInfo ();
		LoadRoomList (); //刷新房间列表
    }
	
	private void LoadRollInfo ()
	{
		StartCoroutine(RequestRollInfo());
	}
	
	private IEnumerator RequestRollInfo ()
	{
		// The request is signed with an MD5 of gameid, then timestamp, then GameConfig.Md5Key,
		// joined as strings; e.g. gameid 5 and timestamp 1000 hash "51000" followed by the key.
		int timestamp = (int)GameSDK.GetTimeByDateTime(DateTime.Now);
		
		string key = timestamp + GameConfig.Md5Key;
		string gameid = GameConfig.GameId.ToString ();
		
		string sign = GameSDK.Md5(gameid + key);
		
		string url = GameConfig.URL_GET_SCROLL_MESSAGE + "?gameid=" + gameid + "&timestamp=" + timestamp + "&sign=" + sign;
		
		Debug.Log("滚动信息 RequestRollInfo url:" + url);
		WWW www = new WWW (Uri.EscapeUriString(url));
		
		yield return www;
		
		// A network error, an empty body, a result other than 200 or an empty data array each
		// leave the notice bar unchanged without any message.
		if (null == www.error)
		{
			if (false == string.IsNullOrEmpty(www.text))
			{
				JsonData jsdArray = JsonMapper.ToObject(www.text);
				JsonData resultCode = jsdArray["result"];
				if (null != resultCode && int.Parse(resultCode.ToString ()) == 200)
				{
					JsonData data = jsdArray["data"];
					if (data.IsArray && data.Count > 0)
					{
						// Only the first entry's context field is shown, even when the server
						// returns several.
						string content = data[0]["context"].ToString();
						//滚动条消息有更新
						_UIRollText.AddText (content, true);
					}
				}
			}
		}
	}

	private void LoadRoomList ()
	{
		StartCoroutine(RequestRoomList ());
	}
	
	private IEnumerator RequestRoomList ()
	{
		WWWForm form = new WWWForm ();
		// Page 1 with type 1 is always requested, so only rooms on the server's first page appear.
		form.AddField ("username", GameSDK.GetUid(MessageLogic.MyGameInfo.userid));
		form.AddField ("gameid", GameConfig.GameId);
		form.AddField ("type", 1);
		form.AddField ("page", 1);

		Debug.Log("请求房间列表 :" + GameConfig.URL_GetDeskList);
		WWW www = new WWW (GameConfig.URL_GetDeskList, form);
		yield return www;
		Debug.Log("请求房间列表数据 :" + www.text);
        
        // Any path that does not reach SetRoomList falls through to the empty state below: rows
        // hidden, empty tip shown and the refresh loop stopped.
        if (!string.IsNullOrEmpty(www.text))
        {
            JsonData jsdArray = JsonMapper.ToObject(www.text);
            string result = jsdArray["result"].ToString();
            if (result.Equals("200") && GameSDK.Has(jsdArray, "record"))
            {
                JsonData jsdList = jsdArray["record"];
                if (jsdList != null && jsdList.Count > 0)
                {
					isLoopLoadRoomList = true;
                    List<roomItem.DeskInfo> roomDataList = new List<roomItem.DeskInfo>();
                    for (int i = 0; i < jsdList.Count; i++)
                    {
                        JsonData jsd = jsdList[i];
                        roomItem.DeskInfo deskdata = new roomItem.DeskInfo();
                        deskdata.tabkey = jsd["tabkey"].ToString();
                        deskdata.num = jsd["pnum"].ToString();
                        string arguments = jsd["arguments"].ToString();
                        // Fields are read by position and index 3 is not read; e.g. "1#2#8#x#1#0"
                        // gives playType 1, difen "2", jushu "8", payType "1" and brankerType 0,
                        // and fewer than six fields makes the indexing throw.
                        string[] args = arguments.Split('#'); 
						deskdata.playType = byte.Parse(args[0]);
                        deskdata.difen = args[1];
                        deskdata.jushu = args[2];
                        deskdata.payType = args[4];
						deskdata.brankerType = byte.Parse(args[5]);

                        roomDataList.Add(deskdata);
                    }
                    SetRoomList(roomDataList);
                    // Ends the coroutine, so the empty-state code after the if block runs only on
                    // failure or an empty record list.
                    yield break;
                }
            }
        }

        for (int i = 0; i < lsItems.Count; i++)
        {
            lsItems[i].Visible = false;
        }
        objEmptyTips.SetActive(true);
        isLoopLoadRoomList = false;
    }
	
	//设置房间列表
	private void SetRoomList (List<roomItem.DeskInfo> deskDataList)
	{
		// Applies the same empty state that RequestRoomList sets on failure.
		if (deskDataList.Count == 0)
		{
			for (int i = 0; i < lsItems.Count; i++)
			{
				lsItems[i].Visible = false;
			}	
			objEmptyTips.SetActive(true);
			isLoopLoadRoomList = false;
			return;
		}

		objEmptyTips.SetActive(false);
		isLoopLoadRoomList = true;

		// Rows are pooled and never destroyed. With 5 rooms and 3 rows, offsetNum is 2 and two
		// rows are added; with 2 rooms and 3 rows it is -1, nothing is added and the third row is
		// reset with Init below.
		int offsetNum = deskDataList.Count - lsItems.Count;
		//补足item数量
		InitDeskItemList(offsetNum);
		//把数据赋给item，如果是多余的item就隐藏
		for (int i = 0; i < lsItems.Count; i++)
		{
			if (i < deskDataList.Count)
			{
				lsItems[i].SetDeskInfo(deskDataList[i]);
			}
			else
			{
				lsItems[i].Init();
			}
		}

		//item数量有变化，就重新更新布局
		if (offsetNum != 0)
		{
			svRoom.ResetPosition();
		}
	}
	
	//初始化房间项列表 根据数量
	private void InitDeskItemList (int itemNum)
	{
		int indexBase = lsItems.Count;
		for (int i = 0; i < itemNum; i++)
		{
			GameObject obj = Instantiate(pfRoomItem);
			obj.transform.parent = tfRoom;
			// Rows are stacked 85 units apart by pool index, so with 3 existing rows the second
			// new one (index 4) sits at y = -340.
			obj.transform.localPosition = new Vector3 (0, -85f * (indexBase + i), 0);
			obj.transform.localScale = Vector3.one;
			
			roomItem item = obj.GetComponent<roomItem>();
			item.Init();
			
			lsItems.Add(item);
		}
	}
	
	//请求联系方式
	public void ReqContact()
	{
		StartCoroutine(StartReqContact());
	}
	
	//发送请求
	private IEnumerator StartReqContact()
	{
		string url =  GameConfig.URL_GET_CONTACT;
		print("请求联系方式: " + url);
		WWW www = new WWW(url);
		yield return www;
		print ("请求联系方式数据： " + www.text);
		
		// Parsing runs inside try with an empty catch, so malformed JSON or a missing result field
		// ends the request silently.
		if(!Utility.IsNullOrEmpty(www.text))
		{
			try
			{
				JsonData jsonData = JsonMapper.ToObject(www.text);
				string code = jsonData["result"].ToString();
				JsonData data = jsonData["data"];
				if("200".Equals(code) && null != data)
				{
					GameConfig.UpdateContact(data);
					// The data JSON text is saved under the PlayerPrefs key contact as well as
					// applied to GameConfig.
					PlayerPrefs.SetString("contact", data.ToString());
				}                                                           //将联系方式存在本地
			}
			catch{}
		}
	}

	//消息回调
	void MessageLogic_event_LoginGame (int ret, Player p)
	{
		UILoading.Hide();

		if (ret == 1 && p.Deskid <= 0)
		{
		}
	}
	
	//创建房间
	private void CreateDeskOnClick(GameObject obj)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UICreateDesk.Self.Show();
	}
	// 加入房间按钮
	private void JoinDeskOnClick(GameObject obj)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIJoinDesk.Self.Show();
	}
	
	//用户信息按钮
	private void btnUserInfoOnClick (GameObject obj)
	{
		UIPlayerInfo.Self.Show ();
	}
	private void btnShoppingOnClick (GameObject obj)
	{
		UIShop.Self.Show();
	}
	//代理按钮
	private void btnDailiOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIAgent.Self.Show();
	}
	
	//战绩
	private void btnRecordOnClick(GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIReport.Self.Show();
	}
	
	//站内信
	private void btnMessageOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIMail.Self.Show();
	}
	
	//分享
	private void btnShareOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIShare.Self.Show();
	}
	
	//下拉菜单
	private void BtnDropMenuOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		objDropMenuPanel.SetActive(!objDropMenuPanel.activeSelf);
	}
	
	//游戏规则
	private void btnRuleOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIRule.Self.Show();
		objDropMenuPanel.SetActive(false);
	}
	//反馈
	private void BtnFankuiOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIFeedback.Self.Show();
		objDropMenuPanel.SetActive(false);
	}
	//帮助
	private void btnHelpOnClick(GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");

		Application.OpenURL(GameConfig.URL_Help);
		objDropMenuPanel.SetActive(false);
        
	}
	
	//游戏设置
	private void btnSetOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		UIGameSet.Self.Show();
		objDropMenuPanel.SetActive(false);
	}
	//退出游戏
	private void btnExitOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		objDropMenuPanel.SetActive(false);
		UIMsgBox.ShowMsgBox("[7e5023FF]是否要退出游戏？[-]", null, GameSDK.ExitApp, "取消", "确定");
	}

	public void SetVersion (string v)
	{
		lbVersion.text = v;
	}

	public void HideDaiLi ()
	{
		// btnDaili is assigned only in InitTopInfo, so a call before Start does nothing.
		if (null != btnDaili)
		{
			btnDaili.SetActive(false);
		}
	}

	//隐藏所有子界面
	public void HideAll()
	{
		// Each sub-panel is reached through its static Self, so all twelve must already exist when
		// this runs.
		UICreateDesk.Self.Hide();
		UIJoinDesk.Self.Hide();
		UIPlayerInfo.Self.Hide();
		UIShop.Self.Hide();
		UIAgent.Self.Hide();
		UIReport.Self.Hide();
		UIMail.Self.Hide();
		UIShare.Self.Hide();
		UIRule.Self.Hide();
		UIFeedback.Self.Hide();
		UIGameSet.Self.Hide();
		UIGameResult.Self.Hide();
	}
	
	void OnDestroy ()
	{
		// Stops any pending HTTP coroutines and removes the handler from the static event, which
		// would otherwise keep calling into this destroyed object.
		StopAllCoroutines();
		MessageLogic.event_LoginGame -= MessageLogic_event_LoginGame;
	}
}
