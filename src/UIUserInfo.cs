/*
 * Drives the six seats of a card-table UI, indexed 0 to 5, where seat 0 gets special handling as
 * the local player's seat. Start finds each seat's widgets once by child path and hides them.
 * Game-message handlers then fill in and show seats, mark the banker, and play effects. Picking a
 * banker runs either straight to ShowBankerOk or through the RandomBankerAnimation and
 * MoveBankerIcon coroutines, which chain through a callback. Thrown room items and expressions are
 * kept in lists so that Clear can destroy any that are still alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIUserInfo : MonoBehaviour {
	/// <summary>
	/// Set by the first instance's Start. Any later instance returns early and leaves its widget
	/// arrays null.
	/// </summary>
	public static UIUserInfo Self;
	/// <summary>
	/// Filled in Start from each seat's WinEffect child. ShowUserAni plays these entries.
	/// </summary>
	public WinEffect[] winEffect = new WinEffect[6];
	/// <summary>
	/// Holds the root of each seat. ShowPlayer and HidePlayer toggle it, and the room-item flights
	/// read its localPosition.
	/// </summary>
	private Transform[] tfPlayer = new Transform[6];
	private GameObject[] btnEmptySeat = new GameObject[6];
	
	private UILabel[] lbName = new UILabel[6];
	[HideInInspector]
	public UILabel[] lbChips = new UILabel[6];
	
	private UITexture[] txtHeadImage = new UITexture[6];
	private GameObject[] objBanker = new GameObject[6];
	private GameObject[] objBroke = new GameObject[6];
	private GameObject[] objPlayerInfo = new GameObject[6];
	[HideInInspector]
	public GameObject[] /*准备完毕提示*/objPrepareTip = new GameObject[6];
	[HideInInspector]
	public UISprite[] spPrepareTip = new UISprite[6];
	[HideInInspector]
	public GameObject[] /*搓牌中提示*/objRubbingTip = new GameObject[6];
	[HideInInspector]
	public UISprite[] spFinish = new UISprite[6];
	[HideInInspector]
	public GameObject[] /*抢庄倍数提示*/objGetBankerTip = new GameObject[6];
	[HideInInspector]
	public UISprite[] spGetBankerTip = new UISprite[6];
	[HideInInspector]
	public UISprite[] spBankerRate = new UISprite[6];
	[HideInInspector]
	public UISprite[] spRedNamePlayer = new UISprite[6];
	
	//随机庄动画
	private UISprite[] spHighLight = new UISprite[6];
	private UISprite[] spBeingBanker = new UISprite[6];
	private UIToggle[] togRandomBankerLight = new UIToggle[6];
	private GameObject BankerEffect;
	private GameObject BankerEffectIcon;
	private GameObject BankerEffectTip;
	private UILabel BankerEffectLabel;
	
	private UISprite[] randomBankMaDeng = new UISprite[6];
	private UISprite[] randomBankKuoSan1 = new UISprite[6];
	private UISprite[] randomBankKuoSan2 = new UISprite[6];
	
	private GameObject[] objWinEffect = new GameObject[6];
	
	private List<GameObject> playingRoomItems = new List<GameObject>();
	
	public GameObject[] objRoomItems = new GameObject[6];
	public GameObject[] objExpressionItems = new GameObject[6];
	private List<GameObject> lsShowingExpression = new List<GameObject>();
	
	/// <summary>
	/// Used for players whose chatLevel is below zero. Everyone else gets cNormalName.
	/// </summary>
	private Color32 cRedName = new Color32(255, 0, 0, 255);
	private Color32 cNormalName = new Color32 (255, 255, 255, 255);
	
	/// <summary>
	/// Finds every widget through fixed child paths such as "Player"+i and "Seat"+i, then hides
	/// them, so all seats start empty and unmarked. If a path is missing, the lookup throws here.
	/// </summary>
	private void Start(){
		// Only the first instance initialises. A second copy keeps null arrays, and any call on it
		// would fail.
		if(Self != null){
			return ;
		}
		Self = this;
		for(int i=0; i<6; i++)
		{
			tfPlayer[i] = transform.FindChild("Player" + i);
			btnEmptySeat[i] = transform.FindChild("Seat" + i).gameObject;
			objPlayerInfo[i] = tfPlayer[i].Find("PlayerInfo").gameObject;
			winEffect[i] = Utility.FindChild(objPlayerInfo[i], "WinEffect").GetComponent<WinEffect>();

			txtHeadImage[i] = Utility.FindChild(objPlayerInfo[i], "HeadBg/HeadImage").GetComponent<UITexture>();

			spRedNamePlayer[i] = Utility.FindChild(objPlayerInfo[i], "HeadBg/RedNamePlayer").GetComponent<UISprite>();

			spRedNamePlayer[i].gameObject.SetActive(false);
			lbName[i] = Utility.FindChild(objPlayerInfo[i], "Name").GetComponent<UILabel>();
			lbChips[i] = Utility.FindChild(objPlayerInfo[i], "CoinIcon/Label").GetComponent<UILabel>();
			objBanker[i] = Utility.FindChild(objPlayerInfo[i], "BankerBg").gameObject;
			objBanker[i].SetActive(false);
			objBroke[i] = Utility.FindChild(objPlayerInfo[i], "Broke").gameObject;
			objBroke[i].SetActive(false);

			objPrepareTip[i] = Utility.FindChild(objPlayerInfo[i], "BgPrepare").gameObject;
			// BgPrepare is looked up twice: once as the object to toggle and once for its sprite.
			spPrepareTip[i] = Utility.FindChild(objPlayerInfo[i], "BgPrepare").GetComponent<UISprite>();
			objPrepareTip[i].SetActive(false);

			objRubbingTip[i] = Utility.FindChild(objPlayerInfo[i], "BgRubbing").gameObject;
			objRubbingTip[i].SetActive(false);

			spFinish[i] = Utility.FindChild(objPlayerInfo[i], "BgFinish").GetComponent<UISprite>();
			spFinish[i].gameObject.SetActive(false);

			objGetBankerTip[i] = tfPlayer[i].FindChild("BgGetBanker").gameObject;
			objGetBankerTip[i].SetActive(false);
			spGetBankerTip[i] = objGetBankerTip[i].GetComponent<UISprite>();

			spBankerRate[i] = tfPlayer[i].FindChild("BankerRate").GetComponent<UISprite>();
			spBankerRate[i].gameObject.SetActive(false);

			togRandomBankerLight[i] = Utility.FindChild(objPlayerInfo[i],"GetBankerLight").GetComponent<UIToggle>();
			randomBankMaDeng[i] = togRandomBankerLight[i].transform.FindChild("zoumadeng").GetComponent<UISprite>();
			randomBankKuoSan1[i] = togRandomBankerLight[i].transform.FindChild("kuosan1").GetComponent<UISprite>();
			randomBankKuoSan2[i] = togRandomBankerLight[i].transform.FindChild("kuosan2").GetComponent<UISprite>();
			spBeingBanker[i] = togRandomBankerLight[i].transform.FindChild("BeingBanker").GetComponent<UISprite>();
			spHighLight[i] = togRandomBankerLight[i].transform.FindChild("HighLight").GetComponent<UISprite>();
			togRandomBankerLight[i].gameObject.SetActive(false);
			
			randomBankMaDeng[i].gameObject.SetActive(false);
			randomBankKuoSan1[i].gameObject.SetActive(false);
			randomBankKuoSan2[i].gameObject.SetActive(false);
			spBeingBanker[i].gameObject.SetActive(false);
			
			objWinEffect[i] = Utility.FindChild(objPlayerInfo[i], "WinEffect").gameObject;
			objWinEffect[i].SetActive(false);

			//由于延迟显示玩家信息， 防止玩家没有座位时， 先登录， 在登录的回调中立即调用详细的登录消息 msg_4_12 造成玩家信息显示错误
			lbName[i].enabled = false;
			lbChips[i].enabled = false;
			// HideSeat ignores its argument, so every pass hides seat 0's sit-down button.
			HidePlayer(i);
			HideSeat((byte)i);
			
			// All six panels share one handler. OnClick works out the seat by comparing the sender
			// against each panel.
			UIEventListener.Get(objPlayerInfo[i].gameObject).onClick = OnClick;
			UIEventListener.Get(btnEmptySeat[i]).onClick = OnClickSeat;
		}

		BankerEffect = transform.FindChild ("BankerEffect").gameObject;
		BankerEffectIcon = Utility.FindChild (BankerEffect, "BankerIcon").gameObject;
		BankerEffectTip = Utility.FindChild (BankerEffect, "BankerTip").gameObject;
		BankerEffectLabel = BankerEffectTip.GetComponentInChildren<UILabel>();
		// MoveBankerIcon uses this start position in two ways: as the midpoint of every move, and
		// as the starting point when there was no previous banker.
		BankerEffectIconInitPos = BankerEffectIcon.transform.localPosition;
		BankerEffect.SetActive (false);

	
		// Builds each seat's banker-icon target from the seat's local position plus a fixed
		// offset, one second after Start. Until then BankerIconPos is null, and MoveBankerIcon
		// indexes into it.
		MessageLogic.ActionLater (1.0f, () => {
						BankerIconPos = new Vector3[] {
								tfPlayer [0].localPosition + new Vector3 (-262.6f, 141.03052f), 
								tfPlayer [1].localPosition + new Vector3 (113.4f, 135.55208f), 
								tfPlayer [2].localPosition + new Vector3 (108.4f, 135.55208f), 
								tfPlayer [3].localPosition + new Vector3 (112.4f, 135.55208f), 
								tfPlayer [4].localPosition + new Vector3 (54.5f, 166.86597f), 
								tfPlayer [5].localPosition + new Vector3 (54.5f, 166.86597f),
			};
		});
	}

	//道具使用冷却时间
	float fRoomItemCoolDownTime = 0;

	private void Update(){
		if(fRoomItemCoolDownTime > 0){
			fRoomItemCoolDownTime -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Seat 0 opens the own-profile view unless GameRun.Self.isLook is set. Every other seat, and
	/// seat 0 while isLook is set, opens ShowGameInfo for that index.
	/// </summary>
	private void OnClick(GameObject go){
		Debug.Log (go.transform.parent.name);
		for(byte i=0; i<objPlayerInfo.Length; i++)
		{
			if(go == objPlayerInfo[i].gameObject)
			{
				if(i == 0 && GameRun.Self.isLook == false)
				{
					UIPlayerInfo.Self.Show();
				}
				else
				{
					UIPlayerInfo.Self.ShowGameInfo(i);
				}
			}
		}
	}
	
	void OnClickSeat(GameObject go){
		// Only seat 0's button sends a message. Clicks on the other seat buttons do nothing.
		if (go == btnEmptySeat [0]) {
			MessageLogic.SendMsg_2_107 ();
		}
	}
	/// <summary>
	/// Resets the table between games. Expressions and room items are destroyed from their lists
	/// because StopAllCoroutines halts any item flights and banker animations started here before
	/// they reach their own cleanup.
	/// </summary>
	public void Clear(){
		for(int i=0; i<6; i++){
			HidePlayer(i);
		}

		for(int i=0; i<lsShowingExpression.Count; i++){
			GameObject.Destroy(lsShowingExpression[i]);
		}
		lsShowingExpression.Clear();

		HideBanker();

		StopAllCoroutines();
		
		playingRoomItems.ForEach(go => GameObject.Destroy(go));
		playingRoomItems.Clear();
		
		SetBrokeMark(false);
	}
	
	public void HidePlayer(int playerIndex){
		// Indexes outside 0 to 5 are ignored silently. ShowPlayer does the same.
		if(playerIndex < 0 || playerIndex > tfPlayer.Length - 1) return ;
		tfPlayer[playerIndex].gameObject.SetActive(false);
	}
	
	public void ShowPlayer(int playerIndex){
		if(playerIndex < 0 || playerIndex > tfPlayer.Length - 1) return ;
		tfPlayer[playerIndex].gameObject.SetActive(true);
	}

	//隐藏庄家
	public void HideBanker(){
		for (int i=0; i<objBanker.Length; i++){
			objBanker[i].SetActive(false);
		}
		for (int i=0; i<togRandomBankerLight.Length; i++){
			togRandomBankerLight[i].gameObject.SetActive(false);
			spBeingBanker[i].gameObject.SetActive(false);
		}
		BankerEffect.SetActive (false);
	}


	
	// msg_4_12
	public IEnumerator ShowUserInfo(byte playerIndex){
		Debug.Log ("UIUserInfo::ShowUserInfo:" + Desk.Me.Deskid);
		// Stops without changes when RoomIndex is -1, unless the player's state is U_STATE_SIDE.
		if (Desk.Me.RoomIndex == -1 && Desk.Me.playState.playState != UserState.U_STATE_SIDE) {
			yield break;	
		}

		Debug.Log ("UIUserInfo::ShowUserInfo playerIndex:" + playerIndex);
		bool isMe = false;
		//我自己
		if(playerIndex > 100){
			playerIndex = 0;
			isMe = true;
		}
		int headId = isMe ? Desk.Me.HeadId : Desk.Players[playerIndex].HeadId;

		// Shows the cached head image right away. The download callback puts in the refreshed
		// cache entry once the image arrives.
		txtHeadImage[playerIndex].mainTexture = ImageFactory.Self.GetCacheImage(Desk.Players[playerIndex].Uid);
		ImageFactory.Self.DownloadImage (Desk.Players[playerIndex].Uid, () => {
			txtHeadImage[playerIndex].mainTexture = ImageFactory.Self.GetCacheImage(Desk.Players[playerIndex].Uid);		
		});
		lbName[playerIndex].enabled = true;
		lbChips[playerIndex].enabled = true;
		lbName[playerIndex].text = isMe ? Desk.Me.shortNick : Desk.Players[playerIndex].shortNick;
		lbName[playerIndex].color = Desk.Players [playerIndex].chatLevel < 0 ? cRedName : cNormalName;
		spRedNamePlayer [playerIndex].gameObject.SetActive (Desk.Players [playerIndex].chatLevel < 0 ? true : false);
		lbChips[playerIndex].text = isMe ? Utility.ToDecimal(Desk.Me.GetCoin(Room.currRoomInfo.coinType)) :
			Utility.ToDecimal(Desk.Players[playerIndex].GetCoin(Room.currRoomInfo.coinType));
		
		
		spBankerRate[playerIndex].gameObject.SetActive(false);
		
		ShowPlayer(playerIndex);
		
		// This wait only delays when the coroutine finishes. Every visible change has already been
		// made.
		yield return new WaitForSeconds(1.0f);
	}

	private Vector3 BankerEffectIconInitPos;
	private Vector3[] BankerIconPos;
	//庄家动画位置
	private void ShowBankerOk(byte playerIndex){
		objBanker[playerIndex].SetActive(true);
		
		GameMsg.Self.SendMsg_4_16();
		
		GameModel.Self.lastBankerIndex = playerIndex;
		
		//看牌抢庄
		if(Desk.brankerType == BrankerType.KanPai){
			SetBankerRateVisiable(true, playerIndex);
		}
		
		//庄家ui提示
		if(playerIndex == Desk.Me.PlayerIndex){
			UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_WAITXZ2_C);
		}else{
			PlayState state = Desk.Me.playState;
			// Non-banker players in a state at or above INIT get the bet prompt and lose the banker
			// caption. Others, such as spectators, get the wait-for-bets tip.
			if(state.playState >= UserState.U_STATE_INIT ){
				HideWhoBecomeBankerTip();
				UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_XIAZHU_C);
			}else{
				UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_WAITXZ_S);
			}
		}
	}
	
	/// <summary>
	/// Sets up the callback first, then decides whether to run it at once or after the
	/// random-banker animation. In JiuDian mode after the first round, a new banker's icon flies in
	/// with MoveBankerIcon: from the old banker's seat, or from its start position when
	/// lastBankerIndex is 255. Every other case goes straight to ShowBankerOk.
	/// </summary>
	public void ShowBanker(byte playerIndex, /* 抢庄方式 */ byte type, List<byte> getBrankerIndexs){	
		HideBanker();
		Action callback = () => {
			if(Desk.brankerType == BrankerType.JiuDian && GameRun.Self.curJushu > 0 && GameModel.Self.lastBankerIndex != playerIndex){
				if(GameModel.Self.lastBankerIndex != 255){
					StartCoroutine(MoveBankerIcon(playerIndex, true));
				}else{
					StartCoroutine(MoveBankerIcon(playerIndex, false));
				}
			}else{
				ShowBankerOk(playerIndex);			
			}
		};
		
		if(playerIndex == 0){
			UIGameTips.Self.HidePlayerTip(0);
		}
		
		// With two or more contenders the light cycles through them before landing. With one or
		// none, the result shows immediately.
		if(getBrankerIndexs.Count > 1){		
			// Fixed seat order for the light's cycle. For example, contenders {1,3,5} come out as
			// [5,3,1].
			byte[] sortGetter = {0, 5, 3, 1, 2, 4};			
			
			List<byte> sort = SortGetter(getBrankerIndexs, sortGetter);
			
			StartCoroutine(RandomBankerAnimation(playerIndex, sort, callback));
		}else{
			callback();
		}
	}

	/// <summary>
	/// Timeline with moveTime 0.8: the icon moves to its start position by 0.8s, waits, then moves
	/// from 1.6s to 2.4s to the banker's seat. The tip fades in over the first 0.8s and out from
	/// 1.6s. At 2.4s the tip hides and ShowBankerOk runs, and 0.1s later the whole effect hides.
	/// </summary>
	IEnumerator MoveBankerIcon(byte bankerIndex, bool showFrom = true)
	{
		UIGameTips.Self.HideCenterTip();
		float moveTime = 0.8f;

		Player p = Desk.GetPlayerByPlayerIndex (bankerIndex);
		BankerEffect.SetActive (true);
		BankerEffectTip.SetActive (true);
		if (GameConfig.zmIndex == 1) {
						BankerEffectTip.GetComponent<UISprite> ().color = GameConfig.color1;
				} else {
						BankerEffectTip.GetComponent<UISprite> ().color = GameConfig.color2;
				}
		BankerEffectLabel.text = p.Nick + " 成为庄家";
		// Makes the tip almost transparent at once, so the fade-in that follows starts from
		// invisible.
		iTween.fadeTo (BankerEffectTip, .0001f, 0f, 0f);

		if (showFrom) {
			// Indexes BankerIconPos by the previous banker. ShowBanker passes showFrom true only
			// when lastBankerIndex is not 255.
			BankerEffectIcon.transform.localPosition = BankerIconPos [GameModel.Self.lastBankerIndex];
		} else {
			BankerEffectIcon.transform.localPosition = BankerEffectIconInitPos;
		}
		iTween.moveTo (BankerEffectIcon, moveTime, 0f, BankerEffectIconInitPos);
		iTween.moveTo (BankerEffectIcon, moveTime, moveTime * 2, BankerIconPos[bankerIndex]);
		iTween.fadeTo (BankerEffectTip, moveTime, 0f, 1f);
		iTween.fadeTo (BankerEffectTip, moveTime, moveTime * 2, 0f);
		yield return new WaitForSeconds (moveTime * 3);
		HideWhoBecomeBankerTip ();
		if(bankerIndex == Desk.Me.PlayerIndex){
			UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_WAITXZ2_C);
		}else{
			UIGameTips.Self.ShowCenterTip((byte)TipOpt.S_XIAZHU_C);
		}
		ShowBankerOk (bankerIndex);
		yield return new WaitForSeconds (0.1f);
		BankerEffect.SetActive (false);
	}

	public void HideWhoBecomeBankerTip(){
		BankerEffectTip.SetActive (false);
	}

	/// <summary>
	/// Keeps the contenders in the order of the sort array. Seats missing from sort are dropped,
	/// and a seat repeated in getter is added once for each copy.
	/// </summary>
	List<byte> SortGetter(List<byte> getter, byte[] sort){
		List<byte> sorted = new List<byte> ();
		for(int i=0; i<sort.Length; i++){
			for(int j=0; j<getter.Count; j++){
				if(getter[j] == sort[i]){
					sorted.Add(sort[i]);
				}
			}
		}
		return sorted;
	}
	
	/// <summary>
	/// offsetIndex is the banker's position in getters, or getters.Count if the banker is absent.
	/// The cycle runs 3*Count+offsetIndex steps of three frames each, so the banker is the next one
	/// lit after the cycle ends.
	/// </summary>
	IEnumerator RandomBankerAnimation(byte bankerIndex, List<byte> getters, Action callback){
		int offsetIndex = 0;

		for (int i=0; i<getters.Count; i++){
			togRandomBankerLight[getters[i]].gameObject.SetActive(true);
		}
		
		for (int i=0; i<getters.Count; i++){
			if(getters[i] == bankerIndex){
				break;
			}else{
				offsetIndex ++;
			}
		}
		
		// Example: getters [5,3,1] with banker 1 gives offsetIndex 2 and 11 steps. The last step
		// lights getters[10%3] = 3, and then seat 1 is lit below.
		for (byte i=0; i<3 * getters.Count + offsetIndex; i++){
			SoundHelper.Self.PlayOneShot("random_banker", SoundType.uiSound);
			Debug.Log("index:" + i + " time:" + Time.time);
			
			togRandomBankerLight[getters[i % getters.Count]].value = true;
			UIWidget light = togRandomBankerLight[getters[i % getters.Count]].activeSprite;
			light.gameObject.SetActive(true);
			light.alpha = 1;
			yield return null;
			light.alpha = 0.5f;
			yield return null;
			light.alpha = 1;
			yield return null;
		}

		togRandomBankerLight [bankerIndex].value = true;
		UIWidget toggleBankerLight = togRandomBankerLight[bankerIndex].activeSprite;
		// The banker's light then flashes three more times, three frames per flash, with a sound
		// on each flash.
		for(int i=0; i<3; i ++){
			SoundHelper.Self.PlayOneShot("random_banker", SoundType.uiSound);
			toggleBankerLight.alpha = 1;
			yield return null;
			toggleBankerLight.alpha = 0.5f;
			yield return null;
			toggleBankerLight.alpha = 1;
			yield return null;
		}
		
		// The ring effects start 0.3s apart. The callback fires one second after the first one.
		randomBankMaDeng[bankerIndex].gameObject.SetActive(true);
		randomBankKuoSan1[bankerIndex].gameObject.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		randomBankKuoSan2[bankerIndex].gameObject.SetActive(true);
		yield return new WaitForSeconds(0.7f);

		if(callback != null){
			callback();
		}

		// After 1.2s more, StopBankCoroutine clears the effects and leaves only the BeingBanker
		// sprite lit.
		yield return new WaitForSeconds(1.2f);
		//stop anim
		StopBankCoroutine(bankerIndex);
	}

	/// <summary>
	/// Waits one second, then plays the win effect for that seat. Index must be 0 to 5.
	/// </summary>
	public IEnumerator ShowUserAni(int index){
		yield return new WaitForSeconds(1.0f);
		winEffect[index].Show();
	}

	public void StopBankCoroutine(int banker){
		spHighLight[banker].gameObject.SetActive(false);
		randomBankMaDeng[banker].gameObject.SetActive(false);
		randomBankKuoSan1[banker].gameObject.SetActive(false);
		randomBankKuoSan2[banker].gameObject.SetActive(false);
		spBeingBanker[banker].gameObject.SetActive(true);
	}
	
	/// <summary>
	/// A rate of 0 is shown as 1. The sprite name is built from the rate; for example, 3 gives
	/// "GetBanker3".
	/// </summary>
	public void SetGetBankerRate(byte playerIndex, byte rate){
		if(rate == 0) rate = 1;
		spBankerRate[playerIndex].spriteName = "GetBanker" + rate;
		spBankerRate[playerIndex].MakePixelPerfect();
	}

	//设置抢庄倍数，状态取消时隐藏
	public void SetBankerRateVisiable(bool isShow, byte playerIndex = 255){
		if(isShow && Desk.brankerType != BrankerType.KanPai){
			return ;
		}
		if(playerIndex == 255){
			for(int i=0; i<6; i++){
				spBankerRate[i].gameObject.SetActive(isShow);
			}
		}else{
			spBankerRate[playerIndex].gameObject.SetActive(isShow);
		}
	}
	
	/// <summary>
	/// Showing marks only the current banker's seat, which GameRun.Self.bankerIndex supplies.
	/// Hiding clears every seat.
	/// </summary>
	public void SetBrokeMark(bool isShow){
		if(isShow){
			objBroke[GameRun.Self.bankerIndex].SetActive(true);
		}else{
			for(int i=0; i<objBroke.Length; i++){
				objBroke[i].SetActive(false);
			}
		}
	}

	public void UseRoomItem(byte from, byte to, byte itemIndex){
		StartCoroutine (IeUseRoomItem (from, to, itemIndex));
	}

	/// <summary>
	/// Flies a copy of a room item from one seat to another, plays its sound and animation, then
	/// destroys it. The local player is held to a 3-second cooldown, which matches the item's
	/// lifetime of one second flying plus two seconds animating. Items from other players always
	/// play.
	/// </summary>
	public IEnumerator IeUseRoomItem(byte from, byte to, byte itemIndex, float timeDelay = 0){
		// from and to must be below 6 and itemIndex must be a valid prefab index. Anything else is
		// logged and dropped.
		if(from >= 6 || to >= 6 || itemIndex >= objRoomItems.Length){
			Debug.Log("UseRoomItem 参数有误 from:" + from + " to:" + to + " itemIndex:" + itemIndex);
			yield break;
		}
		
		if(from == Desk.Me.PlayerIndex && fRoomItemCoolDownTime > 0){
			yield break;
		}
		
		float moveTime = 1.0f;
		if(from == Desk.Me.PlayerIndex){
			fRoomItemCoolDownTime = 3 * moveTime;
		}
		
		Vector3 offset = new Vector2(0, 32);
		// Picks the landing offset and sound delay for each item. Items 0, 1, 2 and 5 replace the
		// timeDelay argument, and items 3 and 4 keep it; for example, item 3 called with 0.2 plays
		// its sound 0.2s after landing.
		switch(itemIndex){
		case 0:
			offset = new Vector2(28, 45);
			timeDelay = 1f;
			break;
		case 1:
			timeDelay = 0.6f;
			break;
		case 2:
			offset = new Vector2(-28, 47);
			timeDelay = 0.5f;
			break;
		case 3:
			offset = new Vector2(5, 15);
			break;
		case 4:
			offset = new Vector2 (0, 12);
			break;
		case 5:
			timeDelay = 1f;
			break;
		default:
			break;
		}
		
		GameObject item = GameObject.Instantiate(objRoomItems[itemIndex]);
		playingRoomItems.Add(item);
		item.transform.parent = transform;
		// Depth 30 draws the item above the seat widgets. The copy starts transparent and becomes
		// visible one frame later, once it has been parented and positioned.
		item.GetComponent<UISprite>().depth = 30;
		item.GetComponent<UISprite>().alpha = 0;
		
		yield return null;
		item.GetComponent<UISprite>().alpha = 1;
		item.transform.localPosition = tfPlayer[from].localPosition;
		if(from == 0){
			//我自己
			item.transform.localPosition += new Vector3(-430, -20);
		}
		if(from == 1 || from == 2 || from == 3){
			item.transform.localPosition += new Vector3(-37, 0);
		}
		item.transform.localScale = Vector2.one;
		
		Vector3 vTo = tfPlayer[to].localPosition;
		// Seats 0 to 3 get extra landing offsets. Seats 4 and 5 use their plain position.
		switch(to){
		case 0:
			vTo += new Vector3(-440, -30);
			break;
		case 1:
			vTo += new Vector3(-47, -20);
			break;
		case 2:
			vTo += new Vector3(-47, -20);
			break;
		case 3:
			vTo += new Vector3(-47, -20);
			break;
		}
		
		iTween.moveTo(item.gameObject, moveTime, 0f, vTo + offset);
		yield return new WaitForSeconds(moveTime);
		SoundHelper.Self.PlayOneShot("item" + itemIndex, SoundType.pokerSound, timeDelay);
		item.GetComponent<UISpriteAnimation>().enabled = true;
		yield return new WaitForSeconds(moveTime * 2);
		
		GameObject.Destroy(item.gameObject);
		playingRoomItems.Remove(item);
	}

	/// <summary>
	/// Always acts on seat 0's button, whatever index is passed. It also tells UIStart to move its
	/// start button; ShowSeat does the reverse.
	/// </summary>
	public void HideSeat(byte index = 100){
		btnEmptySeat [0].SetActive (false);
		UIStart.Self.SetBtnStartPosition (true);
	}

	public void ShowSeat(byte index = 100){
		Debug.Log ("ShowSeat 显示坐下");
		btnEmptySeat [0].SetActive (true);
		UIStart.Self.SetBtnStartPosition (false);
	}

	public void SetBtnSeatPosition(bool isToCenter){
		if (isToCenter) {
			// Moves seat 0's button over one second, either to the centre or 120 units to the
			// right.
			iTween.moveTo (btnEmptySeat [0], 1f, 0f, new Vector3 (0, -160, 0));
		} else {
			iTween.moveTo (btnEmptySeat [0], 1f, 0f, new Vector3 (120, -160, 0));
		}

	}

	//开始表情
	private float fExpressionAndQuickChatStayTime = 2.0f;
	/// <summary>
	/// itemIndex is 1-based, so valid values run from 1 to the prefab count and 1 picks
	/// objExpressionItems[0]. The copy sits on the seat's head image for two seconds and is then
	/// destroyed.
	/// </summary>
	public IEnumerator ShowExpression(byte playerIndex, byte itemIndex){
		if(itemIndex < 1 || itemIndex > objExpressionItems.Length){
			Debug.LogError("表情编号异常:" + itemIndex);
			yield break;
		}
		GameObject e = Instantiate(objExpressionItems[itemIndex - 1]);
		e.transform.parent = txtHeadImage[playerIndex].transform;
		e.transform.localPosition = Vector3.zero;
		e.transform.localScale = new Vector3 (1f, 1f, 1f);
		e.SetActive(true);

		lsShowingExpression.Add(e);
		yield return new WaitForSeconds(fExpressionAndQuickChatStayTime);

		Destroy(e);
		lsShowingExpression.Remove(e);
	}
	//结束表情

	//开始断线重连相关
	public void ReconnectShowBanker(byte playerIndex){
		// Indexes of 6 or more, including 255, show no banker.
		if(playerIndex < 6){
			objBanker[playerIndex].SetActive(true);
		}
	}
	
	/// <summary>
	/// Rebuilds seat panels from replay or reconnect data. Entries with playerIndex 6 or more are
	/// skipped. Names are cut to 8 characters with "...", and the name colour still comes from
	/// Desk.Players.
	/// </summary>
	public void ReconnectShowPlayer(List<PlaybackPlayerInfo> info){
		for (int i = 0; i < info.Count; i++) {
			Debug.Log("ReconnectShowPlayer i:" + i + " playerIndex:" + info[i].playerIndex);
			byte playerIndex = info[i].playerIndex;
			if(playerIndex >= 6){
				continue;
			}
			ShowPlayer(playerIndex);
			string name = info[i].nick;
			
			lbName[playerIndex].text = Utility.CutString(Utility.ToSave(name), 8, "...");
			lbName[playerIndex].color = Desk.Players [playerIndex].chatLevel < 0 ? cRedName : cNormalName;
			lbChips[playerIndex].text = Utility.ToDecimal(info[i].curCoin);
			// A headId of 0 is written back as 25 in the caller's list entry.
			if(info[i].headId == 0){
				info[i].headId = 25; 
			}

			lbName[playerIndex].enabled = true;
			lbChips[playerIndex].enabled = true;
			
		}
	}
	
	/// <summary>
	/// Reformats one seat's chip label. Index must be 0 to 5.
	/// </summary>
	public void updatePlayerCurrentCoin(byte playerIndex ,long chip){
		lbChips[playerIndex].text = Utility.ToDecimal (chip);
	}
	
	// 2.回放用
	public void PlaybackShowPlayer(List<PlaybackPlayerInfo> info, byte banker){
		Debug.Log("回放用设置玩家面板和庄家");
		ReconnectShowPlayer(info);
		ReconnectShowBanker(banker);
	}
	//断线重连相关结束
}
