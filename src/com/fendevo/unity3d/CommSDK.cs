using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 调用方法自动生成唯一ReqID，用于在回调时判断是哪个请求
/// 返回状态值在 WeRespState 枚举中定义
/// </summary>
namespace com.fendevo.unity3d
{
    public class CommSDK : MonoBehaviour
    {
        private int WeReqID = 0;//Request对应的标识
        private CommSDKImpl commSdkUtils;

        public EventWechatHandler responseHandler;

        public delegate void EventWechatHandler(int reqID, WeActionType type,
            WeRespState state, Hashtable data);

        public CommSDK()
        {

        }

        public void Init()
        {
            #if UNITY_ANDROID && !UNITY_EDITOR
            commSdkUtils = new AndroidImpl(this.gameObject.name, "_Callback");
            #endif
        }

        /// <summary>
        /// 	<para>状态通用回调:注意不要重写该方法</para>
        /// </summary>
        /// <param name="data">json数据</param>
        private void _Callback(string data)
        {
            if (data == null)
            {
                return;
            }
            Hashtable arg_hashtable = (Hashtable)MiniJSON.jsonDecode(data);
            if (arg_hashtable == null || arg_hashtable.Count <= 0)
            {
                return;
            }
            int status = Convert.ToInt32(arg_hashtable["status"]);
            int reqID = Convert.ToInt32(arg_hashtable["reqID"]);
            int action = Convert.ToInt32(arg_hashtable["action"]);

            Hashtable resData = null;
            WeRespState state = (WeRespState)status;
            switch (state)
            {
                case WeRespState.Success:
                case WeRespState.Fail:
                    resData = (Hashtable)arg_hashtable["res"];
                    break;
                case WeRespState.Cancel:
                    break;
            }
            if (responseHandler != null)
            {
                responseHandler((int)reqID, (WeActionType)action, state, resData);
            }
        }

        /// <summary>
        /// 第三方授权登录
        /// </summary>
        /// <returns>请求ID</returns>
        public int Authorize()
        {
            WeReqID++;
            commSdkUtils.Authorize(WeReqID);
            return WeReqID;
        }

        /// <summary>
        /// 第三方分享
        /// </summary>
        /// <param name="type">服务类型</param>
        /// <param name="content">分享内容</param>
        /// <returns>请求ID</returns>
        public int ShareContent(PlatformType type, ShareContent content)
        {
            WeReqID++;
            commSdkUtils.ShareContent(WeReqID, type, content);
            return WeReqID;
        }

        /// <summary>
        /// 微信支付
        /// </summary>
        /// <param name="orderJson">订单JSON</param>
        public void WxPay(string orderJson)
        {
            commSdkUtils.WxPay(orderJson);
        }

        /// <summary>
        /// 查找是否安装微信
        /// </summary>
        public bool WeChatIsInstalled()
        {
            return commSdkUtils.WechatIsInstall();
        }

        /// <summary>
        /// 第三方支付
        /// </summary>
        /// <param name="tokenId">支付时获取的TokenId</param>
        /// <param name="services">支付服务，即支付方式的名称。</param>
        public void ThirdPay(string tokenId, string services)
        {
            commSdkUtils.ThirdPay(tokenId, services);
        }

    }
}
