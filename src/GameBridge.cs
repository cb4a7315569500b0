using UnityEngine;

/// <summary>
/// 平台桥接: WeChat, share and pay go through NativeBridgeUtil; microphone and signal strength
/// are asked of the phone, which answers through UnitySendMessage.
/// </summary>
public class GameBridge
{
    public static GameBridge Instance = new GameBridge();

    /// <summary>
    /// 正在拉起第三方支付
    /// </summary>
    public bool IsLoadThirdCode;

    AndroidJavaObject Activity
    {
        get { return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"); }
    }

    /// <summary>
    /// 取消微信授权: the next WeChat login asks the phone again.
    /// </summary>
    public void CancelAuthorize()
    {
        PlayerPrefs.DeleteKey("WeChatToken");
        PlayerPrefs.DeleteKey("LoginOpenId");
    }

    /// <summary>
    /// 申请麦克风权限
    /// </summary>
    public void GetAudioAuth()
    {
        Activity.Call("getAudioAuth");
    }

    /// <summary>
    /// The answer comes to UITopInfo.SetWiFiSignal(dBm).
    /// </summary>
    public void GetWiFiSignal()
    {
        Activity.Call("getWiFiSignal", UITopInfo.Self.gameObject.name, "SetWiFiSignal");
    }

    /// <summary>
    /// The answer comes to UITopInfo.SetGprsSignal(level).
    /// </summary>
    public void GetGprsSignal()
    {
        Activity.Call("getGprsSignal", UITopInfo.Self.gameObject.name, "SetGprsSignal");
    }

    public void InviteWeChatFriends(string text, string tableKey)
    {
        NativeBridgeUtil.Self.InviteWxFriends(text, tableKey);
    }

    public void ShareToWeChatFriends()
    {
        NativeBridgeUtil.Self.ShareAdToWx(com.fendevo.unity3d.PlatformType.WeChat);
    }

    public void ShareToWeChatMoments()
    {
        NativeBridgeUtil.Self.ShareAdToWx(com.fendevo.unity3d.PlatformType.WeChatMoments);
    }

    public void Pay(int itemId, string productId)
    {
        NativeBridgeUtil.Self.ShoppingWxPay(itemId, productId);
    }

    /// <summary>
    /// 支付结果返回: the wait is over and the balance is asked again, paid or not.
    /// </summary>
    public void OnWeChatPayResult()
    {
        IsLoadThirdCode = false;
        UILoading.Hide();
        MessageLogic.SendMsg_2_109();
    }
}
