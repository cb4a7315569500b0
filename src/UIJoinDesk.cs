/*
 * Collects a six-digit room number from ten digit buttons and shows each digit as a sprite in one
 * of six slots. Once six digits are in, it sends the join request behind a 15-second wait overlay.
 * numList holds the entered digits and key is rebuilt from it after every change, so the two stay
 * in step; Hide and OnDisable clear them together. ShowJoinError is the path back when joining
 * fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 加入房间面板
/// </summary>
public class UIJoinDesk : MonoBehaviour
{
	public static UIJoinDesk Self;
	
	private GameObject btnClose;
	//按钮
	private GameObject btnReset;//重输
	private GameObject btnDelete;//回退一位
	private GameObject btnOk;//确定
	
	private string key = string.Empty;
	private int lastNum;
	private LoadWaitMsg _UILoadWait;
	
	private UILabel errorLabel;
	
	private bool isInit = false;
	
	UISprite[] numSprites = new UISprite[6];
	
	private List<int> numList = new List<int>();
    private string kk = string.Empty;

	UIJoinDesk ()
	{
		Self = this;
	}
	
	public void Start ()
	{
		if (!isInit)
		{
			isInit = true;

			btnOk = transform.FindChild("BtnOk").gameObject;
			btnClose = transform.FindChild("BtnClose").gameObject;
			btnReset = transform.FindChild("Reset").gameObject;      //清除
			btnDelete = transform.FindChild("Delete").gameObject;    //回退一位
			
			for (int i = 0; i < 10; i++)
			{
				GameObject btnnum = transform.FindChild("Num" + i).gameObject;
				UIEventListener.Get(btnnum).onClick = NumOnClick;
			}
			for (int i = 0; i < 6; i++)
			{
				numSprites[i] = transform.FindChild("DeskNum" + i + "/Sprite").GetComponent<UISprite>();
				numSprites[i].spriteName = string.Empty;
			}
			
			UIEventListener.Get(btnOk).onClick = OkOnClick;
			UIEventListener.Get(btnClose).onClick = CloseOnClick;
			UIEventListener.Get(btnReset).onClick = ResetOnClick;
			UIEventListener.Get(btnDelete).onClick = DeleteOnClick;
			
			_UILoadWait = transform.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
			_UILoadWait.Init ();
			
			errorLabel = transform.FindChild("errorLabel").GetComponent<UILabel>();
			
			Hide ();
		}
	}

	void OnDisable()
	{
		key = string.Empty;
	}

	public void Show ()
	{
		gameObject.SetActive(true);
	}
	
	public void ShowJoinError (byte ret)
	{
		_UILoadWait.HideUI ();

		string str = ErrorCode.GetErrorCode(ret);
		// A code with its own message, other than 67, gets a message box; code 67 or a code with
		// an empty message shows the fixed inline text for two seconds instead.
		if(str != string.Empty && ret != 67)
		{
			UIMsgBox.ShowMsgBox("[7e5023FF]" + str + "[-]");
		}
		else 
		{
			StartCoroutine (showErrorMsg ("您输入的房间号不存在，请重新输入！"));
		}
	}

	public void Hide ()
	{
		// This also stops showErrorMsg, which is why its label is hidden explicitly a few lines
		// down.
		StopAllCoroutines ();

		//每次隐藏的时候，清除按钮显示

		for (int i = 0; i < 6; i++)
		{
			numSprites[i].spriteName = string.Empty;
		}
		
		numList.Clear();
		
		_UILoadWait.HideUI();
		errorLabel.gameObject.SetActive(false);
		// Deactivating triggers OnDisable, which clears key to match the emptied numList.
		gameObject.SetActive(false);
	}
	
	private IEnumerator showErrorMsg (string msg)
	{
		errorLabel.text = msg;
		errorLabel.gameObject.SetActive(true);
		yield return new WaitForSeconds(2);
		errorLabel.gameObject.SetActive(false);
	}
	
	private void OkOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot ("btnclick");
		
		if(key.Length == 6)
        {
            // If no reply arrives within 15 seconds, the callback shows a timeout box and removes
            // the overlay.
            _UILoadWait.ShowWaitingMsg(string.Empty, 15f, ()=> {
				UIMsgBox.ShowMsgBox("[7e5023FF]加入房间超时[-]");
				_UILoadWait.HideUI();
			});
            MessageLogic.SendMsg_2_106(key);
        }
        else
        {
            UIMsgBox.ShowMsgBox("请输入正确的房间号");
        }
	}
	
	private void CloseOnClick (GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		Hide();
	}
	
	private void NumOnClick (GameObject go)
	{
		if (numList.Count > 5)
			return;
		
		SoundHelper.Self.PlayOneShot("btnclick");
		// The digit comes from the fourth character of the button name, e.g. Num7 gives 7, so the
		// buttons must keep the NumX naming.
		lastNum = int.Parse(go.name.Substring(3, 1));
		numList.Add(lastNum);
		
		key = string.Empty;
		for (int i = 0; i < numList.Count; i++)
		{
            numSprites[i].spriteName = "num_jrfj_0" + numList[i];
			key += numList[i];
		}
		
		// The sixth digit submits at once, without pressing OK.
		if(numList.Count > 5)
		{
			OkOnClick(btnOk);
		}
	}
	
	//清除
	private void ResetOnClick(GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		
		numList.Clear();
		key = string.Empty;
		
		for (int i = 0; i < 6; i++)
		{
			numSprites[i].spriteName = string.Empty;
		}
	}
	
	//回退一位 
	private void DeleteOnClick(GameObject go)
	{
		SoundHelper.Self.PlayOneShot("btnclick");
		if (numList.Count > 0) 
		{
			numSprites[numList.Count - 1].spriteName = string.Empty;
			numList.RemoveAt(numList.Count - 1);
			key = string.Empty;
			for (int i = 0; i < numList.Count; i++)
			{
				key += numList[i];
			}
		}
	}
	
	public void QuickEnterIntent (string s)
	{
		char[] digits = s.ToCharArray ();
		// Each character is fed through NumOnClick as if its button were pressed, so a six-digit
		// string submits itself and any characters past the sixth entered digit are ignored.
		for (int i = 0; i < digits.Length; i++)
		{
			NumOnClick (transform.Find ("Num" + digits[i]).gameObject);
		}
	}
}
