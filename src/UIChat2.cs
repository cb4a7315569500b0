/*
 * Runs the in-game quick-chat window, where a button opens a window with a phrase tab and an
 * expression tab. Clicking an entry sends it through MessageLogic.SendMsg_3_10 and closes the
 * window. For incoming chat, ChatInfo shows an expression through UIUserInfo or a phrase bubble
 * with a voice clip above the sender's seat, and RollMsg passes type-1 messages to a rolling text.
 * Awake finds every child by a fixed path and wires the click handlers, so the prefab hierarchy
 * must match those paths. Sending phrases has a 3-second cooldown that Update counts down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 快捷聊天
public class UIChat2 : MonoBehaviour
{

	private UIChat2() {
		Self = this;
	}

	public static UIChat2 Self{
		get;
		private set;
	}

	private GameObject maskGo;
	private GameObject chatWindowGo;
	private GameObject chatBtnGo;

	private GameObject chatBtnRoot;// 聊天按钮根节点

	private GameObject btnExpress;
	private GameObject btnDuanyu;
	private GameObject ExpressCheck;
	private GameObject DuanyuCheck;

	private GameObject ExpressContent;
	private GameObject DuanyuContent;

	private UIScrollView DuanyuScrollView;

	/// <summary>
	/// These two fields track only the latest phrase bubble and its hide timer; a bubble started
	/// earlier on another seat keeps its own coroutine running.
	/// </summary>
	private IEnumerator hideQuickTextEnumerator;
	private byte lastPlayQuickTextIndex;


	/// <summary>
	/// Phrase id n maps to textsGo[n-1], whose children are named 1 to 13 under DragContent.
	/// </summary>
	private GameObject[] textsGo = new GameObject[13];
	private GameObject[] expresstionsGo = new GameObject[12];

	private IEnumerator toolEnumerator;
	private byte lastReceiveIndex;

	private GameObject lastPlayTool;

	private GameObject[] playersQuickTextGo = new GameObject[6];

	private UIRollText _UIRollText;

	public List<GameObject> ExpressObjects = new List<GameObject>();

	void Awake()
	{
		chatBtnRoot = transform.Find ("ChatRoot").gameObject;
		chatBtnGo = transform.Find("ChatRoot/ChatButton").gameObject;
		chatWindowGo = transform.Find("Window").gameObject;
		maskGo = transform.Find("Window/Mask").gameObject;

		for (int i = 0; i < textsGo.Length; i++)
		{
			// Children are named from 1, hence i+1; the listener is on each Text child, so
			// OnClickText reads the phrase id from the parent's name.
			textsGo[i] = transform.Find("Window/QuickText/DragContent/" + (i+1)).gameObject;
			UIEventListener.Get(textsGo[i].transform.Find("Text").gameObject).onClick = OnClickText;
		}

		Transform trans = transform.Find ("Window/Expressions");

		for (int i = 0; i < trans.childCount; i++)
		{
			// Filled in child order; OnClickExpression later parses each child's name as the
			// expression id.
			expresstionsGo[i] = trans.GetChild(i).gameObject;
			UIEventListener.Get(expresstionsGo[i]).onClick = OnClickExpression;
		}


		for (int i = 0; i < 6; i++)
		{
			playersQuickTextGo[i] = transform.Find("QuickText" + i).gameObject;
			playersQuickTextGo[i].SetActive(false);
		}

		DuanyuScrollView = transform.Find ("Window/QuickText").GetComponent<UIScrollView> ();
		ExpressContent = transform.Find ("Window/Expressions").gameObject;
		DuanyuContent = transform.Find ("Window/QuickText").gameObject;

		btnExpress = transform.Find ("Window/BtnExpress").gameObject;
		btnDuanyu = transform.Find ("Window/BtnDuanyu").gameObject;

		ExpressCheck = transform.Find ("Window/BtnExpress/check").gameObject;
		DuanyuCheck = transform.Find ("Window/BtnDuanyu/check").gameObject;

		_UIRollText = transform.FindChild("rollText").GetComponent<UIRollText>();
		_UIRollText.Init ();
		_UIRollText.CloseRoll ();

		UIEventListener.Get (chatBtnGo).onClick = OnClickChatButton;
		UIEventListener.Get (maskGo).onClick = OnClickMask;
		UIEventListener.Get (btnExpress).onClick = OnClickExpress;
		UIEventListener.Get (btnDuanyu).onClick = OnClickDuanyu;

		MessageLogic.event_RollChat += new Event_RollChat (RollMsg);

		// The window starts on the phrase tab and closed, and the chat button stays hidden until
		// ShowChatBtn(true).
		InitLabelState (true);
		Hide ();
		ShowChatBtn (false);
	}

	// 选中表情或者短语时 按钮隐藏的状态
	void InitLabelState(bool show){

		// Passing true shows the phrase check and hides the expression check; false does the
		// reverse.
		ExpressCheck.SetActive (!show);
		DuanyuCheck.SetActive (show);

	}

	public void HideExpress(){
		if (ExpressObjects.Count > 0) {
			for (int i = 0; i < ExpressObjects.Count; i++) {
				// Entries that were already destroyed test false in Unity and are skipped before
				// the list is cleared.
				if(ExpressObjects[i]){
					GameObject.Destroy(ExpressObjects[i]);
				}
			}

			ExpressObjects.Clear();
		}
	}



	public void HideDuanyu(){
		if(hideQuickTextEnumerator != null)
		{
			StopCoroutine(hideQuickTextEnumerator);
			hideQuickTextEnumerator = null;
		}

		for (int i = 0; i < 6; i++) {
			playersQuickTextGo[i].SetActive(false);
		}
	}

	// 点击表情按钮
	void OnClickExpress(GameObject go){

		InitLabelState (false);

		ExpressContent.SetActive (true);
		DuanyuContent.SetActive (false);
	}

	// 点击短语按钮
	void OnClickDuanyu(GameObject go){
		InitLabelState (true);

		DuanyuContent.SetActive (true);

		// Scrolls the phrase list back to its start each time this tab opens.
		DuanyuScrollView.ResetPosition ();

		ExpressContent.SetActive (false);
	}

	void RollMsg(int type1, int type2, byte range, string msg){
		if (UIGlobal.IsGameScene ()) {
			// Only in the game scene, and only when either type equals 1, does the message go to
			// the rolling text.
			if(type1 == 1 || type2 == 1){

				_UIRollText.AddText(msg, false);

			}
		}
	}

	// 消息id： 32 02 显示表情 32 03 显示短语
	public void ChatInfo(int type1, int type2, byte siteId, byte effID){
		
		if (type1 != 3) {
			return;
		}
		if (type2 == 2) {  // 表情

			// Expressions from the local seat are skipped because OnClickExpression already showed
			// them when they were sent.
			if (siteId != Desk.Me.Siteid) {
				ShowExpression (siteId, effID);
			}


		} else if (type2 == 3) { // 短语
			
			ShowQuickText (siteId, effID);
			
		}
		
	}

	private void SendTool(int type1, int type2, int toolId, int sendSiteId, int toSiteId){
		
	}

	private float fQuickChatCoolDownTime = 0.0f;

	void Update ()
	{
		if (fQuickChatCoolDownTime > 0.0f)
		{
			// The value may go slightly below zero, which OnClickText treats as ready.
			fQuickChatCoolDownTime -= Time.deltaTime;
		}
	}


	// 动画
	private IEnumerator SendToolAni(int toolId, Transform targetTran, Vector3 endPos, float time, string soundName){
		
		float val = 0f;
		float tm = 0f;
		Vector3 	beginPos = targetTran.position;

		// Vector3.Lerp clamps val to 1, so an overshoot on the last frame still lands exactly on
		// endPos.
		while(tm < time){

			tm += Time.deltaTime;
			val = tm / time;

			targetTran.position = Vector3.Lerp(beginPos, endPos, val);

			yield return 1;
		}

		// 播放投掷动画  和 投掷音效
		if (toolId == 4 ) {
			targetTran.GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
		} else {
			targetTran.GetComponent<UISpriteAnimation>().enabled = true;
		}

		// 小鸡的动画比较长
		if (toolId == 2 || toolId == 5) {
			SoundHelper.Self.PlaySound (soundName,SoundType.uiSound);
			// 0.1 * 15 is 1.5 s; counting the final 1 s wait, both branches destroy the object 2.5
			// s after it arrives.
			yield return new WaitForSeconds(0.1f * 15.0f);
		} else {
			yield return new WaitForSeconds(0.5f);

			SoundHelper.Self.PlaySound (soundName,SoundType.uiSound);
			yield return new WaitForSeconds(1f);
		}

		yield return new WaitForSeconds(1f);

		// 销毁
		GameObject.Destroy(targetTran.gameObject);
	}

	private Vector3 SetToolEndPos(GameObject go, GameTool toolId, byte index){

		return new Vector3();

	}

	void OnClickMask(GameObject go)
	{
		Hide ();
	}

	void OnClickChatButton(GameObject go)
	{
		Show();
	}
	
	public void Hide()
	{
		chatWindowGo.SetActive(false);
	}
	
	public void Show()
	{
		// Show always opens on the phrase tab, whichever tab was open before.
		InitLabelState (true);

		ExpressContent.SetActive (false);
		DuanyuContent.SetActive (true);

		chatWindowGo.SetActive(true);

	}

	public void ShowMsg(string str){
		
		_UIRollText.AddText (str, false);
	}

	public void ShowChatBtn(bool show){
		chatBtnRoot.SetActive (show);
	}

	// 显示表情
	public void ShowExpression(byte siteId, byte expressionId)
	{
		byte playerIndex = Desk.GetPlayerIndexBySiteId(siteId);
		
		// playerIndex is a byte, so only the upper bound of 6 limits it.
		if(playerIndex >= 0 && playerIndex < 6)
		{
			StartCoroutine(UIUserInfo.Self.ShowExpression(playerIndex, expressionId));
		}
	}

	// 显示短语
	public void ShowQuickText(byte siteId, byte phraseId)
	{

		CreateShowQuickText (siteId, phraseId);

	}

	// 显示短语
	private void CreateShowQuickText(byte siteId, int phraseId){
		byte playerIndex = Desk.GetPlayerIndexBySiteId(siteId);
		
		// If the same seat already has a bubble pending, its timer is stopped and the bubble
		// hidden first, so the new phrase gets the full 3 s.
		if(lastPlayQuickTextIndex == playerIndex && hideQuickTextEnumerator != null)
		{
			StopCoroutine(hideQuickTextEnumerator);
			playersQuickTextGo[lastPlayQuickTextIndex].SetActive(false);
			hideQuickTextEnumerator = null;
		}
		
		
		// Ids are 1-based: with 13 phrases, ids 1 to 13 are shown and 0 or 14 are ignored. The
		// text shown comes from the local phrase label, not from the message.
		if(playerIndex < 6 && phraseId >= 1 && phraseId <= textsGo.Length)
		{
			string str = textsGo[phraseId-1].transform.Find("Text").GetComponent<UILabel>().text;
			
			
			playersQuickTextGo[playerIndex].SetActive(true);
			
			playersQuickTextGo[playerIndex].transform.Find("bg/Text").GetComponent<UILabel>().text = str;

			string soundName = string.Empty;
			
			// Sex 1 picks the male voice folder, and any other value picks the female one.
			if(Desk.Players[playerIndex].Sex == 1)
			{
				soundName = "pt_man/sg_man_pt_talk_";
			}
			else
			{
				soundName = "pt_woman/sg_woman_pt_talk_";
			}
			
			// The id is zero-padded to two digits, so phrase 7 gives ..._talk_07 and phrase 12
			// gives ..._talk_12.
			if(phraseId<10)
			{
				soundName = soundName + "0" + phraseId;
			}
			else
			{
				soundName = soundName + string.Empty + phraseId;
			}
			
			SoundHelper.Self.PlayOneShot(soundName,SoundType.chatSound);
			
			lastPlayQuickTextIndex = playerIndex;
			
			hideQuickTextEnumerator = HideQuickText(playerIndex);
			
			StartCoroutine(hideQuickTextEnumerator);
		}
	}

	private IEnumerator HideQuickText(byte index)
	{
		yield return new WaitForSeconds(3.0f);
		
		playersQuickTextGo[index].SetActive(false);
	}

	void OnClickExpression(GameObject go)
	{
		string name = go.name;
		
		// byte.Parse throws if the object's name is not a number from 0 to 255.
		byte ex_id = byte.Parse(name);
		ShowExpression(Desk.Me.Siteid, ex_id);
		
		// Type 2 carries an expression id, and OnClickText sends type 3 with a phrase id.
		MessageLogic.SendMsg_3_10((byte)2, Desk.Me.Uid, ex_id);
		Hide();
	}

	void OnClickText(GameObject go)
	{
		// Only phrases have this cooldown; expressions can be sent without limit.
		if (fQuickChatCoolDownTime > 0.0f)
			return;

		fQuickChatCoolDownTime = 3.0f;
		MessageLogic.SendMsg_3_10((byte)3, Desk.Me.Uid, byte.Parse(go.transform.parent.name));
		Hide();
	}
}
