// Stand-in for UnityEngine's WWW, WWWForm, AssetBundle and Caching. Requests go to the in-process web
// services the host registers (EngineHost.Web); a download takes frames in proportion to its size, so
// progress moves from 0 to 1. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>Not Unity API: what a WWW sends to the host's web services.</summary>
    public class WebRequest
    {
        public string url, method = "GET";
        public byte[] body;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        public Dictionary<string, string> form = new Dictionary<string, string>();
        public Dictionary<string, string> query = new Dictionary<string, string>();

        public string path { get { return new Uri(url).AbsolutePath; } }
        public string host { get { return new Uri(url).Host; } }
        /// <summary>A form field, else a query parameter, else null.</summary>
        public string Field(string name)
        {
            string v;
            return form.TryGetValue(name, out v) || query.TryGetValue(name, out v) ? v : null;
        }

        internal static Dictionary<string, string> ParseQuery(string text)
        {
            var result = new Dictionary<string, string>();
            foreach (string pair in text.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                result[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return result;
        }
    }

    /// <summary>Not Unity API: the web services' answer to a WWW.</summary>
    public class WebReply
    {
        public string error;
        public byte[] bytes = new byte[0];
        public Texture2D texture;
        public AssetBundle assetBundle;

        public static WebReply Text(string text) { return new WebReply { bytes = Encoding.UTF8.GetBytes(text) }; }
        public static WebReply Fail(string error) { return new WebReply { error = error }; }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public WWWForm() { headers = new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        public Hashtable headers { get; private set; }
        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data
        {
            get
            {
                return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        /// <summary>Not Unity API: how many bytes one frame of the stand-in delivers.</summary>
        public static int bytesPerFrame = 16 * 1024;

        readonly WebRequest m_request;
        WebReply m_reply;
        int m_delivered;
        string m_cacheKey;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url;
            m_request = new WebRequest { url = url, method = postData == null ? "GET" : "POST", body = postData };
            int q = url.IndexOf('?');
            if (q >= 0) m_request.query = WebRequest.ParseQuery(url.Substring(q + 1));
            if (headers != null) foreach (DictionaryEntry h in headers) m_request.headers[h.Key.ToString()] = h.Value.ToString();
            if (postData != null) m_request.form = WebRequest.ParseQuery(Encoding.UTF8.GetString(postData));
            EngineHost.downloads.Add(this);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string key = url + "#" + version;
            AssetBundle cached;
            if (Caching.s_bundles.TryGetValue(key, out cached))
            {
                var hit = new WWW(url);
                EngineHost.downloads.Remove(hit);
                hit.m_reply = new WebReply { assetBundle = cached.Reload() };
                hit.isDone = true;
                return hit;
            }
            var www = new WWW(url);
            www.m_cacheKey = key;
            return www;
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public float progress
        {
            get { return isDone ? 1f : m_reply == null ? 0f : (float)m_delivered / Math.Max(1, m_reply.bytes.Length); }
        }
        public string error { get { return isDone ? m_reply.error : null; } }
        public byte[] bytes { get { return isDone ? m_reply.bytes : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(m_reply.bytes) : ""; } }
        public int size { get { return bytes.Length; } }
        public Texture2D texture { get { return isDone && m_reply.texture != null ? m_reply.texture : new Texture2D(2, 2); } }
        public AssetBundle assetBundle { get { return isDone ? m_reply.assetBundle : null; } }

        // One frame of the download: the request is answered at once, the bytes arrive over frames.
        internal void Advance()
        {
            if (m_reply == null)
            {
                m_reply = EngineHost.Web == null ? WebReply.Fail("Couldn't resolve host name")
                          : (EngineHost.Guard(() => EngineHost.Web(m_request)) as WebReply ?? WebReply.Fail("500 Internal Server Error"));
                if (m_reply.bytes == null) m_reply.bytes = new byte[0];
            }
            m_delivered = Math.Min(m_reply.bytes.Length, m_delivered + bytesPerFrame);
            if (m_delivered < m_reply.bytes.Length) return;
            isDone = true;
            if (m_cacheKey != null && m_reply.error == null && m_reply.assetBundle != null) Caching.s_bundles[m_cacheKey] = m_reply.assetBundle;
        }

        /// <summary>
        /// This stub only resizes tex to the reply's texture size, copies no pixels into it, and
        /// leaves tex untouched when the reply has no texture; Unity's LoadImageIntoTexture
        /// replaces the texture's contents with the downloaded image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (isDone && m_reply.texture != null) tex.Resize(m_reply.texture.width, m_reply.texture.height);
        }

        public void Dispose() { EngineHost.downloads.Remove(this); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }

    public sealed class AssetBundle : Object
    {
        readonly Object[] m_assets;
        public AssetBundle(Object mainAsset, params Object[] assets)
        {
            this.mainAsset = mainAsset;
            m_assets = assets;
        }
        public Object mainAsset { get; private set; }
        public Object Load(string name) { return m_assets.Concat(new[] { mainAsset }).FirstOrDefault(a => a != null && a.name == name); }
        /// <summary>
        /// The argument is ignored here and the bundle is only marked destroyed, whereas Unity,
        /// given true, also destroys the objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
        // Loading a cached bundle again makes a new bundle object of the same contents.
        internal AssetBundle Reload() { return new AssetBundle(mainAsset, m_assets); }
    }

    public static class Caching
    {
        internal static readonly Dictionary<string, AssetBundle> s_bundles = new Dictionary<string, AssetBundle>();

        /// <summary>A web-player caching licence: refused once its expiry (Unix seconds) has passed.</summary>
        public static bool Authorize(string name, string domain, long size, int expiration, string signature)
        {
            // Name, domain, size and signature are ignored, so only the expiry decides the answer,
            // unlike Unity, which checks the signature against the domain.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() < expiration;
        }
        public static bool CleanCache() { s_bundles.Clear(); return true; }
        public static bool IsVersionCached(string url, int version) { return s_bundles.ContainsKey(url + "#" + version); }
    }
}
