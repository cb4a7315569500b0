using UnityEngine;

namespace com.fendevo.unity3d
{
    /// <summary>
    ///  调用方法自动生成唯一ReqID，用于在回调时判断是哪个请求
    ///  返回状态值在 WeRespState 枚举中定义
    /// </summary>
    public abstract class CommSDKImpl
    {
        /// <summary>
        /// 初始化SDK
        /// </summary>
        /// <param name="objName">安卓Unity3D父类</param>
        /// <param name="methodName">安卓父类方法名</param>
        public abstract void InitSDK(string objName, string methodName);

        /// <summary>
        /// 登录授权
        /// </summary>
        public abstract void Authorize(int reqID);

        /// <summary>
        /// 分享
        /// </summary>
        public abstract void ShareContent(int reqID, PlatformType type, ShareContent content);

        /// <summary>
        /// 微信支付
        /// </summary>
        /// <param name="orderJson">订单JSON</param>
        public abstract void WxPay(string orderJson);

        /// <summary>
        /// 查找是否安装微信
        /// </summary>
        public abstract bool WechatIsInstall();

        /// <summary>
        /// 第三方支付
        /// </summary>
        /// <param name="tokenId">支付时获取的TokenId</param>
        /// <param name="services">支付服务，即支付方式的名称。</param>
        public abstract void ThirdPay(string tokenId, string services);

        /// <summary>
        /// Protected, so only subclasses build an instance. CommSDK.Init creates one only in
        /// Android player builds, so in the editor and on other platforms CommSDK holds no
        /// implementation and every call it forwards has no target.
        /// </summary>
        protected CommSDKImpl()
        {
        }
    }
}
