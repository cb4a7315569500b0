// Stand-in for UnityEngine.WWW and WWWForm: real HTTP with HttpClient (GET, or POST
// form-urlencoded). GAME_HTTP (e.g. http://127.0.0.1:8480) sends every request there, keeping
// path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string m_Url;
        volatile bool done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Texture2D m_Texture;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            Task.Run(() => Fetch(form));
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                Uri target = Target(m_Url);
                HttpResponseMessage r = form == null
                    ? await client.GetAsync(target)
                    : await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
                m_Bytes = await r.Content.ReadAsByteArrayAsync();
                if (!r.IsSuccessStatusCode)
                {
                    m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                else if (IsImage(m_Bytes))
                {
                    // Any PNG or JPEG response gives a blank 2 by 2 texture, unlike Unity's WWW,
                    // which decodes the image at its own size.
                    m_Texture = new Texture2D(2, 2) { name = target.AbsolutePath };
                }
            }
            catch (HttpRequestException e)
            {
                m_Error = e.HttpRequestError == HttpRequestError.NameResolutionError
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (TaskCanceledException)
            {
                m_Error = "Request timeout";
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            done = true;
        }

        static Uri Target(string url)
        {
            Uri u = new Uri(url);
            string over = Environment.GetEnvironmentVariable("GAME_HTTP");
            if (string.IsNullOrEmpty(over))
            {
                return u;
            }
            return new Uri(new Uri(over), u.PathAndQuery);
        }

        static bool IsImage(byte[] b)
        {
            return b.Length > 3 && (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' || b[0] == 0xFF && b[1] == 0xD8);
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return done; } }
        public string error { get { return done ? m_Error : null; } }
        public byte[] bytes { get { return done ? m_Bytes : new byte[0]; } }
        public string text { get { return done ? System.Text.Encoding.UTF8.GetString(m_Bytes) : ""; } }
        public Texture2D texture { get { return done ? m_Texture : null; } }
        /// <summary>
        /// Always null in this stub, where Unity's WWW builds an asset bundle from the downloaded
        /// data.
        /// </summary>
        public AssetBundle assetBundle { get { return null; } }
    }
}
