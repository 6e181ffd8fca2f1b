// Stand-in for the Unity engine's WWW and WWWForm (not the real engine): the request is done at construction so runs repeat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    // http(s) URLs go to Engine.serverUrl (same path and query); with no server or offline they fail as offline requests do.
    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public byte[] bytes { get; private set; }
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            bytes = new byte[0];
            try { Fetch(url, form); }
            catch (Exception e) { error = e.Message; }
            text = error != null && bytes.Length == 0 ? "" : new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        }

        void Fetch(string url, WWWForm form)
        {
            var uri = new Uri(url);
            if (uri.IsFile) { bytes = File.ReadAllBytes(uri.LocalPath); return; }
            if (uri.Scheme != "http" && uri.Scheme != "https") { error = "Unsupported URL"; return; }
            if (Engine.offline || string.IsNullOrEmpty(Engine.serverUrl)) { error = "Cannot resolve destination host"; return; }
            var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Engine.serverUrl.TrimEnd('/') + uri.PathAndQuery);
            if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
            using (var resp = http.Send(req))
            {
                var ms = new MemoryStream();
                resp.Content.ReadAsStream().CopyTo(ms);
                bytes = ms.ToArray();
                if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
        }

        // Keeps the bytes in the texture; its size stays as it is.
        public void LoadImageIntoTexture(Texture2D tex) { tex.data = bytes; }
    }
}
