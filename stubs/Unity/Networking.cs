// Stand-in for UnityEngine.WWWForm and UnityEngine.Networking (UnityWebRequest and its handlers):
// real HTTP through HttpClient on the thread pool, completed on the main thread at the next frame.
// The environment variable UNITY_WEB_BASE, when set, sends every request to that base address,
// keeping the request's path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? "" : System.Text.Encoding.UTF8.GetString(m_Data); } }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Done() { Finish(); }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        WWWForm m_Form;
        UnityWebRequestAsyncOperation m_Op;

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), m_Form = formData };
        }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this a second time starts another request in this stub, while Unity throws
            // InvalidOperationException once a request has been sent.
            m_Op = new UnityWebRequestAsyncOperation();
            Task.Run(() => Run(timeout));
            return m_Op;
        }

        async Task Run(int seconds)
        {
            using (CancellationTokenSource cts = seconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(seconds)) : new CancellationTokenSource())
            {
                try
                {
                    if (new Uri(url).IsFile)
                    {
                        // A file:// URL is read from this machine, as Unity reads it from the device.
                        byte[] file = await System.IO.File.ReadAllBytesAsync(new Uri(url).LocalPath, cts.Token);
                        if (downloadHandler != null) downloadHandler.m_Data = file;
                        result = Result.Success;
                    }
                    else using (HttpRequestMessage msg = Message())
                    using (HttpResponseMessage res = await s_Client.SendAsync(msg, cts.Token))
                    {
                        byte[] body = await res.Content.ReadAsByteArrayAsync(cts.Token);
                        if (downloadHandler != null) downloadHandler.m_Data = body;
                        responseCode = (long)res.StatusCode;
                        if (responseCode >= 400)
                        {
                            error = "HTTP/1.1 " + responseCode + " " + res.ReasonPhrase;
                            result = Result.ProtocolError;
                        }
                        else result = Result.Success;
                    }
                }
                catch (OperationCanceledException)
                {
                    error = "Request timeout";
                    result = Result.ConnectionError;
                }
                catch (Exception e)
                {
                    error = "Cannot connect to destination host (" + e.Message + ")";
                    result = Result.ConnectionError;
                }
            }
            m_Op.Done();
        }

        HttpRequestMessage Message()
        {
            HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), Target(url));
            if (m_Form != null) msg.Content = new FormUrlEncodedContent(m_Form.m_Fields);
            else if (uploadHandler != null && uploadHandler.data != null) msg.Content = new ByteArrayContent(uploadHandler.data);
            foreach (KeyValuePair<string, string> h in m_Headers)
            {
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                {
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return msg;
        }

        /// <summary>With UNITY_WEB_BASE set, the base replaces scheme, host and port.</summary>
        static Uri Target(string url)
        {
            string web = Environment.GetEnvironmentVariable("UNITY_WEB_BASE");
            Uri uri = new Uri(url);
            if (string.IsNullOrEmpty(web)) return uri;
            return new Uri(web.TrimEnd('/') + uri.PathAndQuery);
        }

        public void Dispose()
        {
            if (uploadHandler != null) uploadHandler.Dispose();
            if (downloadHandler != null) downloadHandler.Dispose();
        }
    }
}
