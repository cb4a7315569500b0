// Stand-in for the YunVa IM voice SDK (namespace YunvaIM, the parts UIVoice and UIPlayerInfo call):
// login, recording to a file (an AMR file of silent 20 ms frames as long as the press lasted; there
// is no microphone), upload (answers the file's local URL), download (copies from such a URL) and
// playback (finishes after the clip's length). Answers come on the main thread in a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

namespace YunvaIM
{
    public enum CmdChannel
    {
    }

    public enum ProtocolEnum
    {
        IM_NET_STATE_NOTIFY,
        IM_RECONNECTION_NOTIFY,
        IM_RECORD_VOLUME_NOTIFY,
    }

    public enum YvNetStatus
    {
        YvNetStatusDisconnect = 0,
        YvNetStatusConnect = 1,
    }

    public class ImThirdLoginResp
    {
        public int result;
        public string msg;
        public string thirdUserId;
    }

    public class ImRecordStopResp
    {
        public string strfilepath;
        /// <summary>Length of the recording in milliseconds.</summary>
        public uint time;
    }

    public class ImUploadFileResp
    {
        public int result;
        public string msg;
        public string fileurl;
    }

    public class ImDownLoadFileResp
    {
        public int result;
        public string msg;
    }

    public class ImRecordFinishPlayResp
    {
        public int result;
        public string describe;
        public string ext;
    }

    public class ImNetStateNotify
    {
        public YvNetStatus netState;
    }

    public class ImReconnectionNotify
    {
    }

    public class ImRecordVolumeNotify
    {
        public int v_volume;
    }

    public static class EventListenerManager
    {
        public delegate void EventCallback(object data);

        static readonly Dictionary<ProtocolEnum, EventCallback> listeners = new Dictionary<ProtocolEnum, EventCallback>();

        public static void AddListener(ProtocolEnum protocol, EventCallback callback)
        {
            EventCallback old;
            listeners.TryGetValue(protocol, out old);
            listeners[protocol] = old + callback;
        }

        internal static void Notify(ProtocolEnum protocol, object data)
        {
            EngineHost.Post(() =>
            {
                EventCallback cb;
                if (listeners.TryGetValue(protocol, out cb) && cb != null) cb(data);
            });
        }
    }

    public class YunVaImSDK
    {
        /// <summary>Result codes as UIVoice reads them: 0 success, 1002 not connected.</summary>
        const int Ok = 0, Failed = 1, NotConnected = 1002;
        const int FrameMs = 20;
        static readonly byte[] AmrHeader = { (byte)'#', (byte)'!', (byte)'A', (byte)'M', (byte)'R', (byte)'\n' };
        const byte SilentFrame = 0x7C;

        public static YunVaImSDK instance = new YunVaImSDK();

        int logLevel;
        bool initialised;
        bool loggedIn;
        bool volumeNotify;
        string recordPath;
        DateTime recordStart;
        int playId;

        public void YvLog_setLogLevel(int level)
        {
            logLevel = level;
        }

        public int YunVa_Init(uint context, uint appId, string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                initialised = true;
                return Ok;
            }
            catch (Exception e)
            {
                Log("init failed: " + e.Message);
                return Failed;
            }
        }

        /// <summary>Whether recording also sends IM_RECORD_VOLUME_NOTIFY.</summary>
        public int RecordSetInfoReq(bool isGetVolume)
        {
            volumeNotify = isGetVolume;
            return Ok;
        }

        /// <summary>userJson is {"uid":...,"nickname":...}; the answer carries the uid.</summary>
        public void YunVaOnLogin(string userJson, string gameServiceId, string[] wildCard, int readStatus,
            Action<ImThirdLoginResp> callback)
        {
            ImThirdLoginResp resp = new ImThirdLoginResp { result = Failed, msg = "not initialised", thirdUserId = "" };
            if (initialised)
            {
                try
                {
                    JsonData user = JsonMapper.ToObject(userJson);
                    resp.thirdUserId = user.ContainsKey("uid") ? user["uid"].ToString() : "";
                    resp.result = Ok;
                    resp.msg = "";
                    loggedIn = true;
                }
                catch (Exception e)
                {
                    resp.msg = "bad user: " + e.Message;
                }
            }
            Log("login " + resp.thirdUserId + " result " + resp.result);
            Answer(callback, resp);
        }

        public int RecordStartRequest(string filePath, int ext = 0)
        {
            if (!loggedIn)
            {
                return NotConnected;
            }
            if (string.IsNullOrEmpty(filePath))
            {
                return Failed;
            }
            recordPath = filePath;
            recordStart = DateTime.UtcNow;
            if (volumeNotify)
            {
                EventListenerManager.Notify(ProtocolEnum.IM_RECORD_VOLUME_NOTIFY, new ImRecordVolumeNotify { v_volume = 0 });
            }
            return Ok;
        }

        /// <summary>Writes the recording and answers its path and length (empty path when none).</summary>
        public void RecordStopRequest(Action<ImRecordStopResp> callback)
        {
            ImRecordStopResp resp = new ImRecordStopResp { strfilepath = "", time = 0 };
            if (recordPath != null)
            {
                uint ms = (uint)(DateTime.UtcNow - recordStart).TotalMilliseconds;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(recordPath)));
                    // Unlike the real SDK, which records from the microphone, the file holds only
                    // the AMR header and one silent byte per whole 20 ms of the press, so a 1500
                    // ms press gives 6 + 75 = 81 bytes and a press under 20 ms gives the header
                    // alone.
                    byte[] data = new byte[AmrHeader.Length + ms / FrameMs];
                    AmrHeader.CopyTo(data, 0);
                    for (int i = AmrHeader.Length; i < data.Length; i++) data[i] = SilentFrame;
                    File.WriteAllBytes(recordPath, data);
                    resp.strfilepath = recordPath;
                    resp.time = ms;
                }
                catch (Exception e)
                {
                    Log("record failed: " + e.Message);
                }
                recordPath = null;
            }
            Answer(callback, resp);
        }

        public void UploadFileRequest(string filePath, string fileId, Action<ImUploadFileResp> callback)
        {
            ImUploadFileResp resp = new ImUploadFileResp { result = Ok, msg = "", fileurl = "" };
            if (!loggedIn)
            {
                resp.result = NotConnected;
                resp.msg = "not logged in";
            }
            else if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                resp.result = Failed;
                resp.msg = "no file " + filePath;
            }
            else
            {
                // Nothing is sent over the network, unlike the real SDK's upload to its servers;
                // the answer is the local file's own file URI, which LocalPath turns back into a
                // path for DownLoadFileRequest and RecordStartPlayRequest.
                resp.fileurl = new Uri(Path.GetFullPath(filePath)).AbsoluteUri;
            }
            Answer(callback, resp);
        }

        public void DownLoadFileRequest(string url, string filePath, string fileId, Action<ImDownLoadFileResp> callback)
        {
            ImDownLoadFileResp resp = new ImDownLoadFileResp { result = Ok, msg = "" };
            try
            {
                File.Copy(LocalPath(url), filePath, true);
            }
            catch (Exception e)
            {
                resp.result = Failed;
                resp.msg = e.Message;
            }
            Answer(callback, resp);
        }

        /// <summary>Plays filePath, or the clip at url when that file is missing; answers when it ends.</summary>
        public void RecordStartPlayRequest(string filePath, string url = "", string value = "",
            Action<ImRecordFinishPlayResp> callback = null)
        {
            int id = ++playId;
            string source = !string.IsNullOrEmpty(filePath) && File.Exists(filePath) ? filePath : LocalPath(url);
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
            {
                Answer(callback, new ImRecordFinishPlayResp { result = Failed, describe = "no file to play", ext = value });
                return;
            }
            long frames = Math.Max(0, new FileInfo(source).Length - AmrHeader.Length);
            int ms = (int)Math.Min(int.MaxValue, frames * FrameMs);
            EngineHost.Report("voice: playing " + Path.GetFileName(source) + " (" + (ms / 1000f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " s)");
            // No sound is played, unlike the real SDK; the finish answer comes after one 20 ms
            // frame per byte past the header, so an 81-byte file finishes after 75 × 20 = 1500 ms,
            // and only if no later play or stop has changed playId meanwhile.
            Task.Delay(ms).ContinueWith(t => EngineHost.Post(() =>
            {
                if (id == playId && callback != null)
                {
                    callback(new ImRecordFinishPlayResp { result = Ok, describe = "", ext = value });
                }
            }));
        }

        /// <summary>Stops the clip playing now; its finish callback is not sent.</summary>
        public void RecordStopPlayRequest()
        {
            playId++;
        }

        static string LocalPath(string url)
        {
            Uri uri;
            if (!string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
            {
                return uri.LocalPath;
            }
            return url;
        }

        static void Answer<T>(Action<T> callback, T resp)
        {
            if (callback != null)
            {
                EngineHost.Post(() => callback(resp));
            }
        }

        void Log(string line)
        {
            if (logLevel > 0)
            {
                Debug.Log("YunVa: " + line);
            }
        }
    }
}
