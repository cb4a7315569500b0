// Stand-in for UnityEngine's platform side: Debug/ILogger, Application, Screen, SystemInfo,
// PlayerPrefs (a file in persistentDataPath), Resources (files beside the game's assembly),
// TextAsset, Texture/Texture2D, Material, AssetBundle and the enums the game reads.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; }
        }

        static readonly Logger theLogger = new Logger { logEnabled = true };
        static StreamWriter logFile;

        public static ILogger logger { get { return theLogger; } }

        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        static void Write(object message, LogType type)
        {
            if (!theLogger.logEnabled)
            {
                return;
            }
            string text = message == null ? "Null" : message.ToString();
            // As on the phone, the log goes to a file (Player.log in persistentDataPath), not to
            // the screen.
            lock (theLogger)
            {
                if (logFile == null)
                {
                    logFile = new StreamWriter(Path.Combine(Application.persistentDataPath, "Player.log"), true);
                    logFile.AutoFlush = true;
                }
                logFile.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
            Raise(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            Application.LogCallback handler = Application.logHandlers;
            if (handler != null && theLogger.logEnabled)
            {
                handler(condition, stackTrace ?? "", type);
            }
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logHandlers;
        static string dataPath;

        public static event LogCallback logMessageReceived
        {
            add { logHandlers += value; }
            remove { logHandlers -= value; }
        }

        public static int targetFrameRate = 30;

        /// <summary>
        /// Always Android here, whatever machine runs the game, unlike Unity, which reports the
        /// real platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static NetworkReachability internetReachability
        {
            // Fixed at local-network reachability, so this stub never reports NotReachable or
            // carrier data as Unity can.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // $GAME_DATA, else data/ under the working folder; created.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA");
                    string path = Path.GetFullPath(string.IsNullOrEmpty(env) ? "data" : env);
                    Directory.CreateDirectory(path);
                    dataPath = path;
                }
                return dataPath;
            }
        }

        public static void OpenURL(string url)
        {
            // The URL is only reported to EngineHost and nothing is opened, unlike Unity, which
            // hands it to the system.
            EngineHost.Report("open url: " + url);
        }

        public static void Quit()
        {
            // Only sets EngineHost.QuitRequested and does not stop the process itself, unlike
            // Unity's Quit.
            EngineHost.QuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1280 by 720, and resolutions lists only that size, unlike Unity,
        /// which reports the device's display.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout;

        public static Resolution[] resolutions
        {
            get { return new[] { new Resolution { width = width, height = height } }; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        static string id;

        // Made at first use and kept in persistentDataPath, so each data folder is one device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    id = KeptValue("device_id", () => Guid.NewGuid().ToString("N"));
                }
                return id;
            }
        }

        internal static string KeptValue(string file, Func<string> make)
        {
            string path = Path.Combine(Application.persistentDataPath, file);
            if (File.Exists(path))
            {
                return File.ReadAllText(path).Trim();
            }
            string v = make();
            File.WriteAllText(path, v);
            return v;
        }
    }

    // Kept as JSON in persistentDataPath/playerprefs.json, written on every change.
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        static void Set<T>(Dictionary<string, T> target, string key, T value)
        {
            lock (typeof(PlayerPrefs))
            {
                Store d = Data;
                d.Ints.Remove(key);
                d.Floats.Remove(key);
                d.Strings.Remove(key);
                target[key] = value;
                Save();
            }
        }

        static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T defaultValue)
        {
            lock (typeof(PlayerPrefs))
            {
                T v;
                return pick(Data).TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(Data.Ints, key, value); }
        public static void SetFloat(string key, float value) { Set(Data.Floats, key, value); }
        public static void SetString(string key, string value) { Set(Data.Strings, key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(d => d.Ints, key, defaultValue); }
        public static float GetFloat(string key) { return GetFloat(key, 0); }
        public static float GetFloat(string key, float defaultValue) { return Get(d => d.Floats, key, defaultValue); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(d => d.Strings, key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (typeof(PlayerPrefs))
            {
                Store d = Data;
                return d.Ints.ContainsKey(key) || d.Floats.ContainsKey(key) || d.Strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (typeof(PlayerPrefs))
            {
                Store d = Data;
                if (d.Ints.Remove(key) | d.Floats.Remove(key) | d.Strings.Remove(key))
                {
                    Save();
                }
            }
        }

        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(Data));
                File.Move(tmp, FilePath, true);
            }
        }
    }

    public static class Resources
    {
        static readonly string[] images = { ".png", ".jpg", ".jpeg" };
        static readonly string[] sounds = { ".mp3", ".wav", ".ogg" };

        // Resources/<path>.* beside the game's assembly: TextAsset for text, a blank Texture2D for
        // images, an AudioClip for sounds; null when there is no such file.
        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
            if (file == null)
            {
                return null;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (images.Contains(ext))
            {
                // Any image gives a 2 by 2 texture whatever the file's pixel size, unlike Unity,
                // which loads the image at its own size.
                return new Texture2D(2, 2) { name = name };
            }
            if (sounds.Contains(ext))
            {
                return new AudioClip { name = name };
            }
            return new TextAsset(File.ReadAllBytes(file)) { name = name };
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes { get { return data; } }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    // Blank: there is no screen or image decoder, so every pixel is opaque black.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Empty, so nothing is copied into the texture, unlike Unity, which reads pixels from the
        /// active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Empty, where Unity uploads the texture's pixel changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        // A real PNG (8-bit RGB) of the texture's size.
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] buf = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
            s.Write(buf, 0, 4);
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            BinaryPrimitives.WriteUInt32BigEndian(buf, ~crc);
            s.Write(buf, 0, 4);
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;

        public Material(string name)
        {
            this.name = name;
        }
    }

    public class AssetBundle : Object
    {
        public Object LoadAsset(string name, Type type)
        {
            // Always null in this stub, where Unity returns the named asset of the bundle.
            return null;
        }
    }
}
