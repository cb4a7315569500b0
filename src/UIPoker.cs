/*
 * Shows and animates the cards for six seats of three cards each. Start caches each seat's card
 * components, their resting positions and the same slots measured in this object's space. A deal
 * flies pooled clones from the centre to those slots and reveals the real card when each flight
 * lands. ShowPokerValue, SetPokerValue and the playback method write card values, face-up state
 * and pattern labels. sendPokerIndex is shared state counting the cards already dealt, so a later
 * deal continues at the next slot; Init and CommitShowPoker reset it. Seat index 0 alone gets
 * full-size cards, hand values and the rub animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

/// <summary>
/// 牌管理类
/// </summary>
public class UIPoker : MonoBehaviour 
{
	// 单例
	public static UIPoker Self;
	//手牌牌型(名称)
	public Paitype  paitype;		
	public Paitype_JinHua paitype_jinhua;

	// 所有牌的牌值
	private List<Pk>[] allPokerValue = new List<Pk>[6];
	// 牌的牌型
	private byte[] allPokerPattern = new byte[6];

	/// <summary>
	/// Resting local positions under each seat's Poker parent, read back by ResetHandPokerPosition,
	/// the rub animation and StopRubIe.
	/// </summary>
	private List<Vector3>[] allPokerPos = new List<Vector3>[6];			// UIPoker的脚本的牌坐标
	/// <summary>
	/// Filled in Start by briefly reparenting each card, so a clone flown to this point lands over
	/// the real card.
	/// </summary>
	private List<Vector3>[] sendPokerPos = new List<Vector3>[6];		// 发牌时候在的坐标，不是牌在内部的坐标

	private UIPatternType[] spPattern = new UIPatternType[6];			// 牌形状（牌名字）
	private Transform[] tfPlayer = new Transform[6];					// 坐标Transform

	/// <summary>
	/// Idle clones parked at x = 1000 and ready for reuse; the list below holds every clone
	/// launched since the last clearFlyingPoker.
	/// </summary>
	private BetterList<GameObject> objPokerForFly = new BetterList<GameObject>();   		// 发的牌
	private List<GameObject> objPokerForFlying = new List<GameObject>();   					// 发的牌
	public GameObject objPokerForClone;														// 克隆牌

	public List<int> myPokerValue = new List<int>();										// 我的牌		
	/// <summary>
	/// First card slot the next deal writes; one slot per card, so values run 0 to 3.
	/// </summary>
	private byte sendPokerIndex = 0;														// 已经发牌数量

	private int selfPokerDistance = 110;
	private int othersPokerDistance = 40;

	void Start() 
	{
		// Only the first instance becomes Self and runs the setup; any later instance stays idle.
		if(Self == null)
		{
			Self = this;
			for (int i = 0; i < 6; i++)
			{	
				// Expects children Player0 to Player5, each with Poker/Poker0..2 and a PatternType
				// child.
				tfPlayer[i] = transform.Find("Player" + i);
			}

			for (int i = 0; i < 6; i++) 
			{
				allPokerValue[i] = new List<Pk>();
				allPokerPos[i] = new List<Vector3>();
				
				sendPokerPos[i] = new List<Vector3>();
				
				for (int j = 0; j < 3; j++) 
				{
					Transform t = tfPlayer[i].Find("Poker/Poker" + j);
					allPokerPos[i].Add(t.localPosition);
					// The parent setter keeps world position, so localPosition read under this
					// transform gives the slot in this object's space before the parent is
					// restored.
					Transform cacheParent = t.parent;
					t.parent = transform;
					sendPokerPos[i].Add(t.localPosition);									// 可以修改UIPoker下面坐标来修改发牌位置
					t.parent = cacheParent;
				}
				
				spPattern[i] = tfPlayer[i].FindChild("PatternType").GetComponent<UIPatternType>();
				spPattern[i].gameObject.SetActive(false);
				spPattern[i].UpdateIndex(i);
			}
			// The seat card lists stay empty until this coroutine runs a frame later.
			StartCoroutine(CreateDeskPoker());
		}
	}

	public void Init()
	{
		// Clones are pooled before StopAllCoroutines kills the OnSendPokerFinish coroutines that
		// would otherwise have pooled them.
		clearFlyingPoker();
		StopAllCoroutines();

		myPokerValue.Clear();
		sendPokerIndex = 0;
		
		for (int i = 0; i < 6; i++)
		{
			spPattern[i].gameObject.SetActive(false);
			
			List<Pk> listPk = allPokerValue[i];
			List<Vector3> posList = allPokerPos[i];
			for (int j = 0; j < listPk.Count; j++) 
			{
				Pk pk = listPk[j];
				// Each card is reset, restacked by its slot and turned face down.
				pk.Init();
				pk.resetDepth(j);
				pk.TurnRound = true;							// 设置背面
			}
		}
		ResetHandPokerPosition();
	}

	// 收集每个玩家桌面上的3张牌
	private IEnumerator CreateDeskPoker() {
		
		yield return null;
		for (var i = 0; i < 6; i++) 
		{	
			for(byte j = 0; j < 3; j++)
			{
				GameObject deskPai = tfPlayer[i].Find("Poker/Poker"+j).gameObject;
					
				bool showBack = true;
				// Seat 0's cards start face up and every other seat's face down; all start hidden
				// until dealt.
				if(i == 0)
					showBack = false;
				Pk ui_pk = deskPai.transform.GetComponent<Pk>();
				ui_pk.resetDepth(j);
				ui_pk.Visible = false;
				ui_pk.TurnRound = showBack;
				allPokerValue[i].Add(ui_pk);
			}
		}
		yield return 0;
	}

					
	// 发牌、生成手牌
	public void StartSendPoker(List<int> pokerValue, List<byte> currPlayer, byte pokerNum) 
	{	
		// A deal of 3 minus openNumWhileSendPoker cards continues the current hand and keeps
		// myPokerValue and sendPokerIndex. Any other count starts a new hand through Init. For
		// example, with one open card a 2-card deal continues and a 3-card deal resets.
		if(pokerNum != (3 - UIGlobal.openNumWhileSendPoker))
			Init();
		Debug.Log("myPokerValue.Count:" + myPokerValue.Count);
		// Values are appended, so a continued deal adds to the earlier ones; SetPokerValue then
		// rewrites seat 0 from slot 0.
		myPokerValue.AddRange(pokerValue);
		StartCoroutine(SendPoker(currPlayer,pokerNum));
	}

	private IEnumerator SendPoker(List<byte> siteIds, byte pokerNum) 
	{
		// Sorts the caller's list in place.
		siteIds.Sort();
		string siteIdsText = string.Empty;
		for(int i = 0; i < siteIds.Count; i++)
		{
			siteIdsText = siteIdsText + siteIds[i] + " ";
		}
		Debug.Log("发牌动画siteIds: " + siteIdsText+" Desk.Me.PlayerIndex:"+Desk.Me.PlayerIndex+" pokerNum:"+pokerNum+" sendPokerIndex:"+sendPokerIndex);


		
		if(myPokerValue.Count > 0)
			SetPokerValue(0,myPokerValue);									// 发手牌的时候才设置

		// 动画移动时间
		float moveTime = 0.16f;
		// Seat dealing order. For example, siteIds {1, 3, 0} becomes {0, 3, 1}, and seats not in
		// the deal are skipped.
		byte[] sortIndex = { 0,5,3,1,2,4};									// 从0开始第0位发牌


		// 发牌
		for(int i = 0; i < siteIds.Count; i++)
		{	
			// Each pass starts one seat's flights 0.1 s after the previous one, taking the i-th
			// seat in sortIndex order.
			yield return new WaitForSeconds(0.1f);

			#region 发牌排序
			List<byte> newSiteId = new List<byte>();
			for (int j = 0; j < sortIndex.Length; j++) {
				for(int k = 0; k < siteIds.Count; k++)
				{
					if(siteIds[k] == sortIndex[j])
					{
						newSiteId.Add(sortIndex[j]);
					}
				}
			}
			#endregion

			#region 发牌动画
			StartCoroutine(listFaPaiAni(newSiteId,moveTime,pokerNum,i));
			#endregion

		}


		// 发牌结束
		yield return new WaitForSeconds(1.5f);
		// After a fixed 1.5 s any clone still flying is stopped and pooled. The index then
		// advances, so a 1-card deal followed by a 2-card deal fills slots 0, then 1 and 2.
		clearFlyingPoker();              					//强制停止发牌动画
		sendPokerIndex += pokerNum;

		// 发牌完毕通知服务器, 自己发的通知服务器
        GameMsg.Self.SendMsg_4_22();
	}

	#region 发牌动画
	private IEnumerator listFaPaiAni(List<byte> siteIds,float moveTime, int pokerNum, int j)
	{
		// Every seat in one deal reads the same starting slot, because sendPokerIndex only
		// advances after the 1.5 s wait.
		int pokerIndex = sendPokerIndex;
		for(int i = pokerIndex; i < pokerIndex + pokerNum; i++)
		{
			// A deal that goes past three cards stops at the last card position.
			if(i >= 3)										//防止出现三张牌发四次
				break;
			// j picks the seat and i is the card slot.
			byte playerIndex = siteIds[j];
			GameObject p = null;
			
			//克隆飞行对象
			if(objPokerForFly.size > 0)
				p = objPokerForFly.Pop();
			if(p == null)
				p = Instantiate(objPokerForClone);
			
			p.transform.parent = transform;										// 设置父节点
			// Starts at 0.54 scale and grows to 1 for seat 0 or 0.72 for other seats.
			p.transform.localScale = Vector3.one * 0.72f * 0.75f;			//先预先缩小0.75，再动态显示动画
			p.transform.localPosition = Vector3.zero;
			objPokerForFlying.Add(p);
			
			Debug.Log("开始发牌index"+ playerIndex + "pokerIndex" + i);
			// ===================
			iTween.moveTo(p, moveTime, 0, sendPokerPos[playerIndex][i], null, "moveComplete", p);		//end点为配置牌在每个玩家位置上
			iTween.scaleTo(p, moveTime, 0, (playerIndex == 0) ? Vector3.one : Vector3.one * 0.72f);
			// ===================
			StartCoroutine(OnSendPokerFinish(siteIds, moveTime, p,j, i));

			SoundHelper.Self.PlayOneShot("fapai", SoundType.uiSound, 0f);
			// A zero wait resumes on the next frame, so one seat's cards launch a frame apart.
			yield return new WaitForSeconds(0);
		}
	}
	#endregion
	// 停止发牌动画
	private void moveComplete(GameObject poker)
	{
		
		// A clone can reach here up to three times: from the iTween callback, from
		// OnSendPokerFinish and from clearFlyingPoker. The x = 1000 parking spot marks a clone
		// already pooled.
		if(poker.transform.localPosition.x != 1000)		//这句的作用：如果这里没有判断语句，多开容易导致重复执行下面却造成下面重复是用有那么可能导致多次实例与销毁，则导致缓存List报错
		{
			//反复销毁和添加会导致报错===========================
			poker.transform.localPosition = new Vector3(1000, 0);
			if(!objPokerForFly.Contains(poker))
				objPokerForFly.Add(poker);					//添加回收对象池
		}
	}
	
	// 发牌动画结束后
	private IEnumerator OnSendPokerFinish(List<byte> siteIds, float time, GameObject poker, int i, int j)
	{
		yield return new WaitForSeconds(time);
		// Here i indexes the seat list and j is the card slot.
		allPokerValue[siteIds[i]][j].Visible = true;
		// Seat 0's first openNumWhileSendPoker cards get the flip animation unless
		// GameRun.Self.isLook is set.
		if(siteIds[i] == 0 && !GameRun.Self.isLook && j < UIGlobal.openNumWhileSendPoker)
		{
			allPokerValue[0][j].fanPaiAni();							// 发牌动画完成显示一张自己的牌翻牌
		}
		moveComplete(poker);
	}

	private void clearFlyingPoker () 
	{
		// Stops the tween before pooling so the clone does not keep moving after it is parked.
		objPokerForFlying.ForEach((poker) => {
			iTween.stop(poker);
			moveComplete(poker);
		});
		objPokerForFlying.Clear();
	}

	// 亮牌
	public void CommitShowPoker()
	{
		UICommitPoker.Self.Hide();
		GameMsg.Self.SendMsg_4_24();									// 发送亮牌消息
		// The next deal starts again at slot 0.
		sendPokerIndex = 0;
	}
	
	// 重置手牌位置
	public void ResetHandPokerPosition(byte playerIndex = 255)
	{
		// 255 means every seat; either branch puts each card back at its cached resting position.
		if(playerIndex != 255)
		{
			List<Pk> poker = allPokerValue[playerIndex];
			List<Vector3> allPokerPosForPlayer = allPokerPos[playerIndex];			//UIPoker的脚本的牌坐标:最外层的点放UIpoker中
			for (int i = 0; i < poker.Count; i++)
			{
				int distance = (playerIndex == 0) ? selfPokerDistance : othersPokerDistance;
				Pk pk = poker[i];
				pk.transform.localPosition = allPokerPosForPlayer[i];
			}
		}
		else
		{
			for (int p = 0; p < 6; p++) 
			{
				List<Pk> poker = allPokerValue[p];
				List<Vector3> allPokerPosForPlayer = allPokerPos[p];
				for (int i = 0; i < poker.Count; i++)
				{
					int distance = (p == 0) ? selfPokerDistance : othersPokerDistance;
					Pk pk = poker[i];
					pk.transform.localPosition = allPokerPosForPlayer[i];
				}
			}
		}
	}
	
	// 给每张牌设置值
	public void SetPokerValue(byte playerIndex, List<int> pokerValues)
	{
		// Indices above 100 are logged and ignored.
		if(playerIndex > 100)
		{
			Debug.LogError("playerIndex有误:" + playerIndex);
			return;
		}

		for (int i = 0; i < pokerValues.Count; i++)
		{
			Debug.Log("SetPokerValue playerIndex:"+playerIndex+" i:"+i);
			allPokerValue[playerIndex][i].RealVal = pokerValues[i];						
			// Only the first openNumWhileSendPoker cards are forced face up; the rest keep their
			// current side.
			if(i < UIGlobal.openNumWhileSendPoker)
				allPokerValue[playerIndex][i].TurnRound = false;						
		}
	}
	
	// 设置每张牌背面颜色
	public void SetAllPokerBack(byte _pokerBackColor)
	{
		for (int i = 0; i < allPokerValue.Length; i++)
		{
			for (int j = 0; j < allPokerValue[i].Count; j++)
			{
				allPokerValue[i][j].SetPokerBack(_pokerBackColor);
			}
		}
	}
	
	// 显示牌牌值
	public void ShowPokerValue(byte playerIndex, byte pokerPattern, byte pokerPattern_jinHua, List<int> pokerValues, bool isShowPoker = false, bool isGameEnd = false, bool isReconnect = false, bool hadShowPoker = true)
	{
		// 记录发送方向服务器请求时的的手牌名字和牌型
		if(playerIndex == Desk.Me.PlayerIndex)
		{
			// Stored for ShowPaiType to show and voice later.
			paitype = (Paitype)pokerPattern;
			paitype_jinhua = (Paitype_JinHua)pokerPattern_jinHua;
		}

		#region 显示牌3,2
		for (int i = 0; i < pokerValues.Count; i++)
		{
			allPokerValue[playerIndex][i].RealVal = pokerValues[i];		
			if(isShowPoker)
			{
				allPokerValue[playerIndex][i].Visible = true;
			}

			// The local player is checked first, so a local banker follows this rule. Cards turn
			// only when hadShowPoker is set or in KanPai mode. Without hadShowPoker, KanPai opens
			// just the first openNumWhileSendPoker cards, or all cards at game end.
			if(playerIndex == Desk.Me.PlayerIndex)
			{
				if(hadShowPoker || Desk.brankerType == BrankerType.KanPai)
				{
					if(i < UIGlobal.openNumWhileSendPoker || isGameEnd || hadShowPoker)
						allPokerValue[playerIndex][i].TurnRound = false;
				}
			}
			else if(playerIndex != GameRun.Self.bankerIndex)
			{
				// Other non-banker seats open their first openNumWhileSendPoker cards, or all
				// cards at game end or on reconnect.
				if(i < UIGlobal.openNumWhileSendPoker || isGameEnd || isReconnect)
					allPokerValue[playerIndex][i].TurnRound = false;
			}
			else
			{
				// 庄家显示牌
				if((isGameEnd && isReconnect) || GameModel.Self.isAllPlayerShowPoker)
				{
					// Marks that the banker's cards have been shown.
					GameModel.Self.hadShowBankerPoker = true;
					allPokerValue[playerIndex][i].TurnRound = false;
				}
			}
			Debug.Log("ShowPokerValue playerIndex:"+playerIndex+" i:"+i);
		}
		#endregion

		// 255 means no pattern was sent, so no label is set or shown.
		if(pokerPattern != 255)
		{
			SetPokerPattern(playerIndex, pokerPattern, pokerPattern_jinHua);
			
			// A non-banker's label always shows. A banker's label shows only to that banker, once
			// everyone has shown, or when the game ended during a reconnect; otherwise the seat
			// gets tip 6 instead.
			if(hadShowPoker)
			{
				// 玩家显示牌名字
				if(playerIndex != GameRun.Self.bankerIndex)
				{
					ShowPokerPattern(playerIndex);
				}
				else
				{
					// 有玩家强制弃牌, 庄家有显示牌型
						// 自己显示所有玩家牌名字
					if(playerIndex == Desk.Me.PlayerIndex || GameModel.Self.isAllPlayerShowPoker || (isGameEnd && isReconnect))
					{
						ShowPokerPattern(playerIndex);
					}
					// 弃牌
					else
					{
						UIGameTips.Self.ShowPlayerTips(playerIndex,6);
					}
				}
			}
		}
		// For example, three values set the index to 3, so a later deal in listFaPaiAni adds no
		// cards.
		sendPokerIndex = (byte)pokerValues.Count;
	}
	
	// 显示牌(把卡背变成牌值)
	public void ShowPoker(byte playerIndex, byte pokerNum = 3)
	{
		// Marks pokerNum cards as dealt and makes them visible without changing which side faces
		// up.
		this.sendPokerIndex = pokerNum;
		for (int i = 0; i < pokerNum; i++)
		{
			allPokerValue[playerIndex][i].Visible = true;			
		}
	}
	
	// 翻牌
	public void TurnPoker(byte playerIndex = 255)
	{
		// 255 turns all three cards of every active player.
		if(playerIndex == 255)
		{
			List<Player> allPlayer = Desk.GetAllActivePlayer();
			foreach (var play in allPlayer)
			{
				Debug.Log("TurnPoker playerindex:"+play.PlayerIndex);
				for (int i = 0; i < 3; i++)
				{
					allPokerValue[play.PlayerIndex][i].TurnRound = false;
				}
			}
		}
		else
		{
			for (int i = 0; i < 3; i++)
			{
				allPokerValue[playerIndex][i].TurnRound = false;
			}
		}
	}

    // 按比牌失败先后顺序翻牌
    public IEnumerator TurnPokerOneByOne()
    {
        // Turns one seat per second in lsShowPokerSort order.
        for (int i = 0; i < GameRun.Self.lsShowPokerSort.Count; i++)
        {
            TurnPoker(GameRun.Self.lsShowPokerSort[i].playerIndex);
            yield return new WaitForSeconds(1);
        }
    }
	
	// 显示玩家牌形状
	public void ShowPokerPattern(byte playerIndex = 255)
	{
		// The all-seats branch shows labels silently; a single seat also plays the pattern sound
		// for that player's Sex.
		if(playerIndex == 255)
		{
			List<Player> allPlayer = Desk.GetAllActivePlayer();
			foreach (var play in allPlayer)
			{
				spPattern[play.PlayerIndex].gameObject.SetActive(true);
				spPattern[play.PlayerIndex].ShowPokerPattern();
			}
		}
		else
		{
			spPattern[playerIndex].gameObject.SetActive(true);

			spPattern[playerIndex].ShowPokerPattern();
			GameRun.Self.playPatternSound(spPattern[playerIndex].patternIndex, spPattern[playerIndex].patternIndex_jinHua, Desk.Players[playerIndex].Sex);
		}
	}
	
	// 设置牌的形状
	public void SetPokerPattern(byte playerIndex, byte pattern, byte pokerPattern_jinHua)
	{
		// Patterns above 100 are ignored and the previous one is kept.
		if(pattern > 100)
			return;
		allPokerPattern[playerIndex] = pattern;

		spPattern[playerIndex].SetPokerPattern(pattern, pokerPattern_jinHua);
	}
	
	// 设置形状上的炸金花场倍
	public void SetPatternCoin(byte playerIndex, int sangong, int jinhua)
	{
		spPattern[playerIndex].SetCoin(sangong, jinhua);
	}
	
	// 获取牌的形状
	public byte GetPattern(byte playerIndex)
	{
		return allPokerPattern[playerIndex];
	}

	// 获取炸金花牌形
	public byte GetPattern_JinHua(byte playerIndex)
	{
		// Read from the label component rather than allPokerPattern.
		return spPattern[playerIndex].patternIndex_jinHua;
	}

	// 获取一个玩家的所有牌
	public List<Pk> GetAllPoker(byte playerIndex)
	{
		return allPokerValue[playerIndex];
	}
	
	// 获取某个玩家的某一张牌
	public Pk GetPoker(byte playerIndex, byte pokerIndex)
	{
		return allPokerValue[playerIndex][pokerIndex];
	}
	
	// 显示所有牌(确保点亮牌的时候没发生错误)
	public void ShowAllPokers(byte playerIndex)
	{
		for(int i = 0; i < allPokerValue[playerIndex].Count; i++)
		{
			// The first card with a value of 0 or less, or flagged isValueError, closes the socket
			// and stops the loop, so later cards are not flipped.
			if(allPokerValue[playerIndex][i].RealVal <= 0 || allPokerValue[playerIndex][i].isValueError)
			{
				Debug.LogError("牌值为:" + allPokerValue[playerIndex][i].RealVal + ", 发生异常,强制重连");
				MessageLogic.CloseSocket();
				return;
			}
			// 强制亮牌
			if (allPokerValue[playerIndex][i].TurnRound)
			{
				allPokerValue[playerIndex][i].fanPaiAni();
			}
		}
	}
	
	// 显示牌的形状
	public void ShowPaiType()
	{
		// Uses the pattern ShowPokerValue stored for the local player and shows it on seat 0.
		GameRun.Self.playPatternSound((byte)paitype, (byte)paitype_jinhua, Desk.Me.Sex);	// 播放音效
		SetPokerPattern(0, (byte)paitype, (byte)paitype_jinhua);
		spPattern[0].gameObject.SetActive(true);
		spPattern[0].ShowPokerPattern();
		UICommitPoker.Self.Show();
	}
	
	// 获取我的牌均为_index为0的玩家
	public List<int> GetMyPokerValue()
	{
		// Returns the field's list itself, so callers see later appends and Init's Clear.
		return myPokerValue;
	}

	//比牌胜负
	public Pk GetBiggestPoker(byte playerIndex)
	{
		// Starts from a new Pk; a higher Paival wins and ties go to the higher Huase. For example,
		// Paival 5 with Huase 3 beats Paival 5 with Huase 1. A result with RealVal 0 means no card
		// beat the starting one.
		Pk poker = new Pk();
		List<Pk> pokerList = GetAllPoker(playerIndex);
		for(int i = 0; i < pokerList.Count; i++)
		{
			if(pokerList[i].Paival > poker.Paival)
			{
				poker = pokerList[i];
			}
			else if(pokerList[i].Paival == poker.Paival && pokerList[i].Huase > poker.Huase)
			{
				poker = pokerList[i];
			}
		}
		if(poker.RealVal == 0)
		{
			Debug.LogError("GetBiggestPoker 没有找到最大牌");
		}
		return poker;
	}

    //回放显示手牌和牌型
    public void PlaybackShowPokerAndPattern(List<PlaybackPokerInfo> lsInfo)
    {
        Debug.Log("回放用显示手牌和牌型");
        for (int i = 0; i < lsInfo.Count; i++)
        {
            //显示手牌
            for (int j = 0; j < 3; j++)
            {
                // Each entry is read as exactly three values, all shown face up.
                allPokerValue[lsInfo[i].playerIndex][j].RealVal = lsInfo[i].pokerValues[j];
                allPokerValue[lsInfo[i].playerIndex][j].TurnRound = false;
                allPokerValue[lsInfo[i].playerIndex][j].Visible = true;
            }
            //显示牌型
            SetPokerPattern(lsInfo[i].playerIndex, lsInfo[i].patternType, lsInfo[i].patternType_jinHua);
            ShowPokerPattern(lsInfo[i].playerIndex);
        }
    }

    /// <summary>
    /// 搓牌的动画
    /// </summary>
    public void RubPokerAnimation(bool isRub,bool isCancel)
    {
		// The handle is kept so StopRubIe can stop it; a second call replaces it.
		ieRub = IeRubPokerAnimation (isRub, isCancel);
        StartCoroutine(ieRub);

    }
	IEnumerator ieRub;
    IEnumerator IeRubPokerAnimation(bool isRub, bool isCancel)
    {
        List<Pk> pkList = allPokerValue[0];
        float moveCenterTime = 0.5f;
        float moveBottomTime = 0.5f;
        if (isRub)
        {
			// In KanPai mode with isUseRub1 the rub is handed to UIRubPoker; otherwise seat 0's
			// cards are animated here.
			if(Desk.brankerType == BrankerType.KanPai && UIRubPoker2.Self.isUseRub1)     
			{
				UIRubPoker.Self.Show ();												// 1搓比牌玩家的搓牌
			}
			else																		//2正常搓玩的自己的搓牌
			{
				for (int i = 0; i < pkList.Count; i++)	
				{
					Debug.Log("i:" + i + " value:" + pkList[i].RealVal);
					// Any card with a value of 0 or less closes the socket and ends the animation.
					if (pkList[i].RealVal <= 0) 
					{
						Debug.LogError("牌值为:" + pkList[i].RealVal + ", 发生异常,强制重连");
						MessageLogic.CloseSocket();
						yield break;
					}

					// Every card slides onto the middle card's position, then 300 units below it.
					// UIRubPoker2 opens 0.1 s before that move ends.
					iTween.moveTo (pkList [i].gameObject, moveCenterTime, 0, pkList [1].transform.localPosition);
				}
				yield return new WaitForSeconds (moveCenterTime);

				for (int i = 0; i < pkList.Count; i++)				
					iTween.moveTo (pkList [i].gameObject, moveBottomTime, 0, pkList [1].transform.localPosition - new Vector3 (0, 300, 0));
				yield return new WaitForSeconds (moveBottomTime - 0.1f);
				UIRubPoker2.Self.Show ();
			}
        }
        else
        {
            for (int i = 0; i < pkList.Count; i++)
            {
                Debug.Log(allPokerPos[0][2]);
                // Cards first gather at their parent's origin, then return to their resting slots.
                iTween.moveTo(pkList[i].gameObject, moveBottomTime, 0, Vector3.zero); 
            }
            yield return new WaitForSeconds(moveBottomTime);

            for (int i = 0; i < pkList.Count; i++)
                iTween.moveTo(pkList[i].gameObject, moveCenterTime, 0, allPokerPos[0][i]); 
            yield return new WaitForSeconds(moveCenterTime);
            // After a finished rub the commit panel appears; after a cancelled one the rub button
            // returns.
            if (isCancel==false)
            {
                UICommitPoker.Self.Show();
            }
            else
            {
			    BtnRubPoker.Self.Show();
            }


        }
    }
	public void StopRubIe(){
		// Coroutine and tweens are stopped only if a rub was started. The snap back to resting
		// positions and zero rotation below always runs.
		if(ieRub!=null){
			StopCoroutine (ieRub);
			for(int i=0;i<allPokerValue[0].Count;i++){
				iTween.stop (allPokerValue[0][i].gameObject);
			}
		}

		List<Pk> pkList = allPokerValue[0];
		for(int i=0;i<pkList.Count;i++){
			
			 pkList [i].StopIe();
			pkList [i].transform.localPosition=allPokerPos[0][i];
			pkList [i].transform.localEulerAngles = Vector3.zero;
		}
	}

	void OnGUI(){
	}
}

public class ShowPokerData
{
    public byte playerIndex;
    public byte pattern;
    public List<Pk> pk = new List<Pk>();
    /// <summary>
    /// Ranks a seat by the weight of its biggest card, looked up through UIPoker.Self; pk and
    /// pattern play no part.
    /// </summary>
    public int weight
    {
        get
        {
            return UIPoker.Self.GetBiggestPoker(playerIndex).weight;
        }
    }
}
