// Stand-in for the Unity engine: WWW and WWWForm. A request is made at once, in the constructor:
// file:// reads the file, http(s):// makes a real request (GET, or a multipart POST of the form).
// The setting UNITY_HOSTS (environment, "host=http://127.0.0.1:PORT,...") sends requests for a
// named host to that address instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone => true;
        public float progress => 1f;
        public override bool keepWaiting => false;
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        string file;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    file = url.Substring(7);
                    if (File.Exists(file)) bytes = File.ReadAllBytes(file);
                    else error = "Couldn't open file " + file;
                }
                else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    Request(Redirect(url), form);
                else error = "<url> malformed";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>The address with its scheme and host replaced as UNITY_HOSTS says.</summary>
        public static string Redirect(string url)
        {
            var uri = new Uri(url);
            foreach (var entry in (Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? string.Empty).Split(','))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0 && entry.Substring(0, eq).Trim().Equals(uri.Host, StringComparison.OrdinalIgnoreCase))
                    return entry.Substring(eq + 1).Trim().TrimEnd('/') + uri.PathAndQuery;
            }
            return url;
        }

        void Request(string address, WWWForm form)
        {
            var request = (HttpWebRequest)WebRequest.Create(address);
            request.Timeout = 15000;
            request.Proxy = null;
            if (form != null)
            {
                request.Method = "POST";
                byte[] body = form.data;
                request.ContentType = form.headers["Content-Type"];
                request.ContentLength = body.Length;
                using (var s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                response = r;
                error = (int)r.StatusCode + " " + r.StatusDescription;
            }
            using (response)
            using (var s = response.GetResponseStream())
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                bytes = m.ToArray();
            }
        }

        /// <summary>A texture of the image's size (an 8×8 one when the data is not PNG or JPEG).</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file ?? url.Split('?')[0]) };
                t.LoadImage(bytes);
                return t;
            }
        }

        public AssetBundle assetBundle => file != null && error == null ? new AssetBundle(file) : null;

        /// <summary>
        /// Does nothing here; in Unity it aborts a running download and frees its data.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Form fields and files, sent as multipart/form-data.</summary>
    public class WWWForm
    {
        readonly string boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
        readonly MemoryStream body = new MemoryStream();

        public void AddField(string fieldName, string value) =>
            Part("Content-Disposition: form-data; name=\"" + fieldName + "\"\r\nContent-Type: text/plain; charset=utf-8", Encoding.UTF8.GetBytes(value ?? string.Empty));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat", string mimeType = "application/octet-stream") =>
            Part("Content-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + mimeType, contents ?? new byte[0]);

        void Part(string head, byte[] content)
        {
            var h = Encoding.UTF8.GetBytes("--" + boundary + "\r\n" + head + "\r\n\r\n");
            body.Write(h, 0, h.Length);
            body.Write(content, 0, content.Length);
            body.Write(new byte[] { 13, 10 }, 0, 2);
        }

        /// <summary>
        /// Always multipart here; Unity sends application/x-www-form-urlencoded when the form holds
        /// only plain fields and no binary data.
        /// </summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=" + boundary } };

        public byte[] data
        {
            get
            {
                var end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                return body.ToArray().Concat(end).ToArray();
            }
        }
    }
}
