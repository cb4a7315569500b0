/*
 * Shows a modal waiting message whose icon spins until a timeout, then runs a callback. Init must
 * run first, because it caches the label, icon and object that the other methods use.
 */
using UnityEngine;
using System.Collections;

public class LoadWaitMsg : MonoBehaviour 
{
	private bool IsShow=false;
	private UILabel tipMsgLabel;
	private Transform iconTran;
	private GameObject selfObj;
	private bool isInit;

	public void Init()
	{
		if(!isInit)
		{
			isInit=true;
			selfObj=this.gameObject;

			tipMsgLabel=transform.FindChild("Label").GetComponent<UILabel>();
			iconTran=transform.FindChild("icon");
		}

		HideUI();
	}
	

	public void ShowWaitingMsg(string tipMsg, float waitTime, ExeFunction timeoutCall)
	{
		// The label updates even while the panel is already shown, but a second call neither
		// restarts the timer nor replaces the callback.
		tipMsgLabel.text = tipMsg;
		if(IsShow) return ;

		selfObj.SetActive(true);
		IsShow = true;

		StartCoroutine(RotationLoading(waitTime, timeoutCall));
	}


	IEnumerator RotationLoading(float waitTime, ExeFunction timeoutCall)
	{
		float elapsed=0f;
		while(selfObj.activeSelf && elapsed<waitTime)
		{
			elapsed+=Time.deltaTime;
			// The icon turns 10 degrees clockwise each frame. The loop also stops if the object is
			// deactivated.
			iconTran.localRotation=iconTran.localRotation*Quaternion.Euler(0,0,-10);
			yield return 5;
		}

		if(timeoutCall!=null)
		{
			timeoutCall();
		}
	}
	
	public void HideUI()
	{
		// Stopping coroutines before deactivating cancels any pending timeout callback. Resetting
		// IsShow lets the next ShowWaitingMsg start a fresh timer.
		StopAllCoroutines();
		IsShow = false;
		selfObj.SetActive(false);
	}
}
