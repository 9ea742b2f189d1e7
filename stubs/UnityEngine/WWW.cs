// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm (Unity engine): file:// URLs are read at once; http(s):// URLs are
// fetched asynchronously with HttpClient (isDone turns true when the answer is in). assetBundle opens a bundle folder for a
// file:// URL, or the body as a zip of a bundle folder; texture / audioClip are blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();

        readonly string m_Url;
        volatile bool m_IsDone;
        byte[] m_Bytes;
        string m_Error;
        string m_Text;
        string m_LocalPath;
        AssetBundle m_Bundle;
        Texture2D m_Texture;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }

        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }

        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }

        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDict(headers)) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) LoadFile(url);
            else if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                Task.Run(() => Fetch(url, postData, headers));
            else if (url != null && (File.Exists(url) || Directory.Exists(url))) LoadPath(url);
            else
            {
                m_Error = "<url> malformed";
                m_IsDone = true;
            }
        }

        static Dictionary<string, string> ToDict(Hashtable h)
        {
            if (h == null) return null;
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (DictionaryEntry e in h) d[e.Key.ToString()] = e.Value != null ? e.Value.ToString() : "";
            return d;
        }

        static string LocalPathOf(string url)
        {
            try
            {
                Uri u = new Uri(url);
                if (u.IsFile) return Uri.UnescapeDataString(u.LocalPath);
            }
            catch (UriFormatException) { }
            string p = url.Substring(5);
            while (p.StartsWith("//")) p = p.Substring(1);
            return p;
        }

        void LoadFile(string url) { LoadPath(LocalPathOf(url)); }

        void LoadPath(string path)
        {
            m_LocalPath = path;
            try
            {
                if (Directory.Exists(path)) m_Bytes = new byte[0];
                else m_Bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                m_Error = "Couldn't open file " + path + " (" + e.Message + ")";
            }
            m_IsDone = true;
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                string contentType = null;
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage resp = await s_Http.SendAsync(req).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> rh = new Dictionary<string, string>();
                    rh["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_ResponseHeaders = rh;
                    m_Bytes = body;
                    if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            m_IsDone = true;
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// progress and uploadProgress only jump from 0 to 1 when the request finishes. Unity
        /// reports the fraction transferred so far.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0f; } }
        public float uploadProgress { get { return m_IsDone ? 1f : 0f; } }
        public string error { get { return m_IsDone ? m_Error : null; } }
        public byte[] bytes { get { return m_IsDone ? (m_Bytes ?? new byte[0]) : new byte[0]; } }
        public int bytesDownloaded { get { return m_IsDone && m_Bytes != null ? m_Bytes.Length : 0; } }
        public int size { get { return bytesDownloaded; } }
        public string text
        {
            get
            {
                if (!m_IsDone) return "";
                if (m_Text == null) m_Text = AssetFiles.DecodeText(m_Bytes);
                return m_Text;
            }
        }
        public Dictionary<string, string> responseHeaders { get { return m_ResponseHeaders; } }
        /// <summary>
        /// threadPriority is only stored and has no effect in this stub. In Unity it sets the
        /// priority of asset bundle decompression.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_IsDone || m_Error != null) return null;
                if (m_Bundle == null)
                {
                    if (m_LocalPath != null && Directory.Exists(m_LocalPath)) m_Bundle = AssetBundle.FromFolder(m_LocalPath);
                    else if (m_Bytes != null && m_Bytes.Length > 0) m_Bundle = AssetBundle.FromZip(m_Bytes, Path.GetFileName(m_LocalPath ?? m_Url));
                }
                return m_Bundle;
            }
        }

        /// <summary>
        /// texture gives a blank 2-by-2 Texture2D named after the file and never decodes the
        /// downloaded bytes. Unity decodes the PNG or JPG data into the texture.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.name = Path.GetFileNameWithoutExtension(m_LocalPath ?? m_Url ?? "");
                }
                return m_Texture;
            }
        }
        public Texture2D textureNonReadable { get { return texture; } }

        /// <summary>
        /// Each audio clip here is an empty AudioClip named after the file. threeD, stream and
        /// audioType are ignored and the bytes are never decoded, while Unity builds the clip from
        /// the downloaded audio.
        /// </summary>
        public AudioClip audioClip { get { return GetAudioClip(true); } }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            AudioClip c = new AudioClip();
            c.name = Path.GetFileNameWithoutExtension(m_LocalPath ?? m_Url ?? "");
            return c;
        }

        /// <summary>
        /// LoadImageIntoTexture does nothing here. Unity replaces the given texture's contents with
        /// the downloaded image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex) { }

        /// <summary>
        /// Dispose does nothing here, so an HTTP fetch already started keeps running. Unity's
        /// Dispose aborts the download and frees its data.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Both overloads ignore version and crc and always start a fresh request. Unity keeps a
        /// versioned cache of asset bundles and checks the CRC.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            StringBuilder b = new StringBuilder();
            foreach (byte c in e.GetBytes(s))
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
                    b.Append((char)c);
                else if (c == ' ') b.Append('+');
                else b.Append('%').Append(c.ToString("x2"));
            }
            return b.ToString();
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
                else bytes.AddRange(e.GetBytes(c.ToString()));
            }
            return e.GetString(bytes.ToArray());
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string[]> m_Files = new List<string[]>();
        readonly List<byte[]> m_FileData = new List<byte[]>();
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        readonly string m_Boundary = "----headless" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add(new string[] { fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream" });
            m_FileData.Add(contents ?? new byte[0]);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>(m_Headers);
                h["Content-Type"] = m_Files.Count > 0 ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                if (m_Files.Count == 0)
                {
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        if (i > 0) ms.WriteByte((byte)'&');
                        Write(ms, WWW.EscapeURL(m_Fields[i].Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Fields[i].Value)));
                    }
                    return ms.ToArray();
                }
                foreach (KeyValuePair<string, byte[]> f in m_Fields)
                {
                    Write(ms, "--" + m_Boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n");
                    ms.Write(f.Value, 0, f.Value.Length);
                    Write(ms, "\r\n");
                }
                for (int i = 0; i < m_Files.Count; i++)
                {
                    Write(ms, "--" + m_Boundary + "\r\nContent-Type: " + m_Files[i][2] + "\r\nContent-disposition: form-data; name=\"" + m_Files[i][0] + "\"; filename=\"" + m_Files[i][1] + "\"\r\n\r\n");
                    ms.Write(m_FileData[i], 0, m_FileData[i].Length);
                    Write(ms, "\r\n");
                }
                Write(ms, "--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
    }
}
