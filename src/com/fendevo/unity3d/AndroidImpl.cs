/*
 * Android bridge that forwards each SDK request to a Java method on Unity's current activity. The
 * constructor fetches that activity from UnityPlayer and then starts the SDK at once. Every call
 * does nothing when the activity is null, and WechatIsInstall returns false in that case.
 */
using UnityEngine;

namespace com.fendevo.unity3d
{
	public class AndroidImpl:CommSDKImpl
	{
		AndroidJavaObject currActivity;
		public AndroidImpl(string callbackObj,string callbackMethod)
		{
			//obtain the android activity object
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			
			// The activity must be fetched before this call, because InitSDK skips its work when
			// currActivity is null.
			InitSDK(callbackObj, callbackMethod);
		}
		
		
		
		public override void InitSDK(string callbackObj,string callbackMethod)
		{
			if(currActivity!=null)
			{
				// The WeChat app id and secret from GameConfig are sent along with the Unity
				// object and method that receive callbacks.
				currActivity.Call("initSdk",callbackObj,callbackMethod,GameConfig.WxAppId,GameConfig.WxAppSecret);
			}
		}
		
		public override void Authorize(int reqID)
		{
			if(currActivity!=null)
			{
				currActivity.Call("authorize",reqID);
			}
		}
		
		public override void WxPay(string orderJson )
		{
			if(currActivity!=null)
			{
				currActivity.Call("wxPay",orderJson);
			}
		}
		
		//判断微信是否已安装
		public override bool WechatIsInstall()
		{
			if (currActivity != null)
			{
				bool result = currActivity.Call<bool>("isWechatInstall");
				Debug.Log("Unity ----isWechatInstall=="+result);
				return result;
			}
			
			return false;
		}
		
		public override void ShareContent(int reqID,PlatformType type,ShareContent content)
		{
			if(currActivity!=null)
			{
				// The platform enum is sent as its int value, and the content is turned into one
				// parameter string before crossing to Java.
				currActivity.Call("shareContent",reqID, (int)type, content.GetShareParamsStr());
			}
		}

		public override void ThirdPay(string tokenId,string services) {
			if(currActivity != null) {
				currActivity.Call("thirdPay", tokenId, services);
			}
		}
	}


}
