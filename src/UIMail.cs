/*
 * Shows the first system message in a mail panel, fetched over HTTP the first time the panel
 * opens. Show activates the panel and starts a signed request behind a 15-second wait overlay. The
 * response fills the single MsgItem and sets isLoad, after which later Show calls reuse it without
 * refreshing. Hide stops the request, so closing early leaves isLoad false and the next Show asks
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
/// <summary>
/// 站内信界面
/// </summary>
public class UIMail : MonoBehaviour
{
	public static UIMail Self;
	private MsgItem msgItem;
	private UIScrollView ScrollView;
	private LoadWaitMsg _UILoadWait;

	private bool isInit = false;
	private bool isLoad = false;

	UIMail ()
	{
		Self = this;
	}
	
	public void Start ()
	{
		if (!isInit)
		{
			isInit = true;
			
			GameObject btnClose = transform.Find("BtnClose").gameObject;           //返回按钮
			GameObject btnMask = transform.Find("Mask").gameObject;                //下部面板
			
			UIEventListener.Get(btnClose).onClick = OnClick;
			UIEventListener.Get(btnMask).onClick = OnMaskClick;
			
			ScrollView = transform.Find("ScrollView").GetComponent<UIScrollView>();
			msgItem = transform.Find("ScrollView/MsgItem").GetComponent<MsgItem>();
			msgItem.Init ();
			
			_UILoadWait = transform.Find("LoadWait").GetComponent<LoadWaitMsg>();
			_UILoadWait.Init ();

			Hide ();
		}
	}
	
	//返回
	private void OnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		Hide ();
	}
	
	private void OnMaskClick (GameObject go)
	{
		Hide ();
	}
    //界面显示
    public void Show ()
	{
		gameObject.SetActive (true);

		//加载后，静止了Inbox，没有刷新
		if (isLoad)
		{
			return;
		}

        _UILoadWait.ShowWaitingMsg("正在加载中...", 15f, () => {
			_UILoadWait.HideUI();
		});
		StartCoroutine(RequestSysteMessage());//请求系统消息
    }	
	
	public void Hide ()
	{
		StopAllCoroutines();
		_UILoadWait.HideUI();
		gameObject.SetActive (false);
	}

	/// <summary>
	/// 请求系统消息
	/// </summary>
	private IEnumerator RequestSysteMessage ()
	{
		string username = GameSDK.GetUid(MessageLogic.MyGameInfo.userid);
		int timestamp = (int)GameSDK.GetCurrentUnixTimestampSeconds ();
		
		string gameid = GameConfig.GameId.ToString ();
		
		// Signed the same way as the lobby's notice request: an MD5 of gameid, timestamp and
		// GameConfig.Md5Key joined in that order.
		string sign = GameSDK.Md5(gameid + timestamp + GameConfig.Md5Key);
		
		string url = String.Format("{0}?gameid={1}&timestamp={2}&sign={3}", GameConfig.URL_GET_SYSTEM_MESSAGE, gameid, timestamp, sign);
		
		Debug.Log("消息 RequestSysteMessage url:" + url);
		WWW www = new WWW (url);
		
		yield return www;
        
        _UILoadWait.HideUI();
        
		Debug.Log("RequestSysteMessage:result=" + www.text);
		
		if (null != www.error)
		{
			Debug.LogError("请求失败:" + www.error);
			// On a network error, Hide is passed as the message box's callback.
			UIMsgBox.ShowMsgBox("[7e5023FF]加载信息失败[-]",()=>{Hide ();});
		}
		else
		{
			JsonData json = JsonMapper.ToObject(www.text);
			// Success here is an errorCode equal to the string 10000, not a result field of 200 as
			// in the lobby requests.
			if (GameSDK.Has(json, "errorCode") && json["errorCode"].ToString() == "10000")
			{
				JsonData data = json["data"];
				if (data.IsArray && data.Count > 0)
				{
					JsonData jmsg = data[0];
					msgItem.MsgContent = jmsg["context"].ToString();
					msgItem.MsgTime = jmsg["ctime"].ToString();
					msgItem.MsgTitle = jmsg["title"].ToString();
					
					msgItem.Visible = true;
					isLoad = true;
				}
			}
		}
		ScrollView.ResetPosition();
	}
}
