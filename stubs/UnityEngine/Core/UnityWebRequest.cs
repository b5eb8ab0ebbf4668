// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its handlers: real HTTP through HttpClient, finishing on a later frame; hosts remapped by UNITY_HOST_MAP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        /// <summary>
        /// Every request times out after 100 seconds here, while Unity's default timeout is 0,
        /// which means none, and it can be set per request.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task<Outcome> m_Task;
        sealed class Outcome { public long code; public byte[] body; public string error; public Result result; }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        // Starts the HTTP call at once; the operation (and this request) finish at the end of a later frame once the call is over.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be reused.");
            var msg = BuildMessage();
            m_Task = msg == null ? Task.FromResult(new Outcome { error = "Malformed URL", result = Result.ConnectionError }) : Task.Run(() => Execute(msg));
            var op = new UnityWebRequestAsyncOperation();
            op.m_Poll = () => { if (!m_Task.IsCompleted) return false; Finish(m_Task.Result); return true; };
            Engine.AddOperation(op);
            return op;
        }

        HttpRequestMessage BuildMessage()
        {
            if (!Uri.TryCreate(MapUrl(url), UriKind.Absolute, out var target) || (target.Scheme != "http" && target.Scheme != "https")) return null;
            var msg = new HttpRequestMessage(new HttpMethod(method ?? "GET"), target);
            if (uploadHandler?.m_Data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.m_Data);
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", m_Headers.TryGetValue("Content-Type", out var h) ? h : uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (var kv in m_Headers)
                if (!kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && !msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                    msg.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            return msg;
        }

        static async Task<Outcome> Execute(HttpRequestMessage msg)
        {
            try
            {
                using (var resp = await s_Client.SendAsync(msg).ConfigureAwait(false))
                {
                    var o = new Outcome { code = (long)resp.StatusCode, body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false), result = Result.Success };
                    if (o.code >= 400) { o.result = Result.ProtocolError; o.error = "HTTP/1.1 " + o.code + " " + resp.ReasonPhrase; }
                    return o;
                }
            }
            catch (OperationCanceledException) { return new Outcome { result = Result.ConnectionError, error = "Request timeout" }; }
            catch (HttpRequestException e) { return new Outcome { result = Result.ConnectionError, error = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message }; }
            catch (Exception e) { return new Outcome { result = Result.ConnectionError, error = e.Message }; }
        }

        void Finish(Outcome o)
        {
            responseCode = o.code; error = o.error; result = o.result;
            if (downloadHandler != null) downloadHandler.m_Data = o.body ?? new byte[0];
            isDone = true;
        }

        /// <summary>
        /// Dispose does nothing here: an unfinished request still completes and its handlers stay
        /// readable, while Unity aborts the request and by default disposes its handlers.
        /// </summary>
        public void Dispose() { }

        // Env UNITY_HOST_MAP="analytics.example=127.0.0.1:5123;other=https://10.0.0.2:8443": a request to a listed host
        // goes to the given address instead (http unless the address names a scheme); path and query stay.
        internal static string MapUrl(string url)
        {
            var map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out var u)) return url;
            foreach (var entry in map.Split(',', ';'))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                var key = entry.Substring(0, eq).Trim();
                if (!key.Equals(u.Host, StringComparison.OrdinalIgnoreCase) && !key.Equals(u.Authority, StringComparison.OrdinalIgnoreCase)) continue;
                var value = entry.Substring(eq + 1).Trim();
                if (!Uri.TryCreate(value.Contains("://") ? value : "http://" + value, UriKind.Absolute, out var t)) return url;
                return new UriBuilder(u) { Scheme = t.Scheme, Host = t.Host, Port = t.Port }.Uri.AbsoluteUri;
            }
            return url;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        internal byte[] m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] m_Data;
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }
}
