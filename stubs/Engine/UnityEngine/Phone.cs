// Stand-in for the Android bridge (AndroidJavaClass/AndroidJavaObject/AndroidJNI) and the phone
// behind it: UnityPlayer.currentActivity with the WeChat SDK calls the game makes (initSdk,
// authorize, shareContent, isWechatInstall, wxPay, thirdPay) and the device calls of the game's
// GameBridge (getAudioAuth, getWiFiSignal, getGprsSignal). Answers arrive in a later frame
// through UnitySendMessage (EngineHost.SendMessage), as the Java side's would.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class PhoneStandIn
    {
        // Only a test's own call may make a pay succeed.
        public static bool PayAnswersPaid;
    }

    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public virtual void Call(string methodName, params object[] args)
        {
            Debug.LogError("AndroidJavaObject " + className + "." + methodName + ": no such Java method here");
        }

        public virtual T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        public virtual T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)Phone.Activity;
            }
            // Only UnityPlayer.currentActivity is answered, with the Phone singleton; every other
            // static field gives default(T), where Unity reads the Java field.
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }
    }

    sealed class Phone : AndroidJavaObject
    {
        internal static readonly Phone Activity = new Phone();

        string callbackObject;
        string callbackMethod;

        Phone() : base("com.unity3d.player.UnityActivity")
        {
        }

        public override void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "initSdk":
                    callbackObject = (string)args[0];
                    callbackMethod = (string)args[1];
                    break;
                case "authorize":
                    Answer(1, Convert.ToInt32(args[0]), 1, Profile());
                    break;
                case "shareContent":
                    EngineHost.Report("phone: share " + args[1] + " " + Regex.Unescape((string)args[2]));
                    Answer(1, Convert.ToInt32(args[0]), 2, new Dictionary<string, object>());
                    break;
                case "wxPay":
                    Pay("pay " + args[0]);
                    break;
                case "thirdPay":
                    Pay("pay " + args[0] + " " + args[1]);
                    break;
                case "getAudioAuth":
                    // The microphone is granted.
                    break;
                case "getWiFiSignal":
                    Send((string)args[0], (string)args[1], "-55");
                    break;
                case "getGprsSignal":
                    Send((string)args[0], (string)args[1], "3");
                    break;
                default:
                    base.Call(methodName, args);
                    break;
            }
        }

        public override T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "isWechatInstall" && typeof(T) == typeof(bool))
            {
                return (T)(object)true;
            }
            return base.Call<T>(methodName, args);
        }

        void Pay(string what)
        {
            bool paid = PhoneStandIn.PayAnswersPaid;
            EngineHost.Report("phone: " + what + (paid ? " paid" : " not paid"));
            Dictionary<string, object> res = new Dictionary<string, object>();
            if (!paid)
            {
                res["error_msg"] = "not paid";
                res["stack"] = "";
            }
            Answer(paid ? 1 : 2, 0, 3, res);
        }

        // The WeChat user of this data folder: an openid made at first use and kept.
        static Dictionary<string, object> Profile()
        {
            string openid = SystemInfo.KeptValue("phone_openid", () => "o" + Guid.NewGuid().ToString("N").Substring(0, 27));
            return new Dictionary<string, object>
            {
                { "openid", openid },
                { "nickname", "wx_" + openid.Substring(1, 6) },
                { "sex", 1 },
                { "headimgurl", "" },
                { "unionid", "u" + openid.Substring(1) },
                { "country", "CN" },
                { "province", "" },
                { "city", "" },
                { "language", "zh_CN" }
            };
        }

        void Answer(int status, int reqID, int action, Dictionary<string, object> res)
        {
            string json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "status", status }, { "reqID", reqID }, { "action", action }, { "res", res }
            });
            if (callbackObject != null)
            {
                Send(callbackObject, callbackMethod, json);
            }
        }

        static void Send(string obj, string method, string arg)
        {
            // Posted twice so that the answer comes in a later frame than the call.
            EngineHost.Post(() => EngineHost.Post(() => EngineHost.SendMessage(obj, method, arg)));
        }
    }
}
