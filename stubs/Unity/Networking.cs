// Stand-in for Unity's web access (UnityEngine.Networking UnityWebRequest, UnityWebRequestTexture, and the
// old WWW/WWWForm): real HTTP through HttpClient, file:// read from disk. The environment variable
// UNITY_WEB_HOST (e.g. http://127.0.0.1:5080) points every https://*.example host at the local stand-in server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>The old download class; its isDone turns true without the frame loop, so a busy-wait ends.</summary>
    public class WWW : CustomYieldInstruction
    {
        readonly WebTransfer transfer;

        public WWW(string url) => transfer = WebTransfer.Start(HttpMethod.Get, url, null, null);
        public WWW(string url, WWWForm form) => transfer = WebTransfer.Start(HttpMethod.Post, url, form, null);

        public bool isDone => transfer.task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public float progress => transfer.Progress;
        public string error => isDone ? transfer.error : null;
        public byte[] bytes => transfer.Data;
        public string text => Encoding.UTF8.GetString(bytes ?? new byte[0]);
        public Texture2D texture => Texture2D.FromBytes("texture", bytes ?? new byte[0]);
    }

    /// <summary>One HTTP exchange running in the background; the data grows as it arrives.</summary>
    internal class WebTransfer
    {
        static readonly HttpClient client = new HttpClient();
        readonly MemoryStream received = new MemoryStream();
        internal Task task;
        internal string error;
        internal long total = -1;
        internal long responseCode;
        internal Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Maps the product's hosts (*.example) onto UNITY_WEB_HOST.</summary>
        internal static string Map(string url)
        {
            string host = Environment.GetEnvironmentVariable("UNITY_WEB_HOST");
            if (host != null && Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.Host.EndsWith(".example"))
            {
                return host.TrimEnd('/') + uri.PathAndQuery;
            }
            return url;
        }

        internal byte[] Data
        {
            get
            {
                lock (received)
                {
                    return received.Length == 0 && !task.IsCompleted ? null : received.ToArray();
                }
            }
        }

        internal float Progress
        {
            get
            {
                lock (received)
                {
                    return task.IsCompleted ? 1f : (total > 0 ? (float)received.Length / total : 0f);
                }
            }
        }

        /// <summary>A timeout of 0 seconds waits without limit.</summary>
        internal static WebTransfer Start(HttpMethod method, string url, WWWForm form, Dictionary<string, string> requestHeaders, int timeout = 0)
        {
            var transfer = new WebTransfer();
            var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            transfer.task = Task.Run(() => transfer.Run(method, url, form, requestHeaders, cancel.Token));
            return transfer;
        }

        async Task Run(HttpMethod method, string url, WWWForm form, Dictionary<string, string> requestHeaders, CancellationToken cancel)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    byte[] file = File.ReadAllBytes(url.Substring(7));
                    total = file.Length;
                    Append(file, file.Length);
                    responseCode = 200;
                    return;
                }
                var request = new HttpRequestMessage(method, Map(url));
                if (form != null)
                {
                    request.Content = new FormUrlEncodedContent(form.fields);
                }
                foreach (var header in requestHeaders ?? new Dictionary<string, string>())
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel);
                responseCode = (long)response.StatusCode;
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                {
                    headers[header.Key] = string.Join(",", header.Value);
                }
                total = response.Content.Headers.ContentLength ?? -1;
                using Stream stream = await response.Content.ReadAsStreamAsync(cancel);
                var buffer = new byte[16384];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel)) > 0)
                {
                    Append(buffer, read);
                }
                if (!response.IsSuccessStatusCode)
                {
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is OperationCanceledException || e is UnauthorizedAccessException)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
        }

        void Append(byte[] buffer, int count)
        {
            lock (received)
            {
                received.Write(buffer, 0, count);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal WebTransfer transfer;

        public byte[] data => transfer?.Data;
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www) => Texture2D.FromBytes(www.url, www.downloadHandler.data ?? new byte[0]);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        readonly HttpMethod method;
        readonly WWWForm form;
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        WebTransfer transfer;
        int completedFrame = -1;

        public string url { get; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public UnityWebRequest(string url, string method, WWWForm form = null)
        {
            this.url = url;
            this.method = new HttpMethod(method);
            this.form = form;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData);

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            transfer = WebTransfer.Start(method, url, form, requestHeaders, timeout);
            downloadHandler.transfer = transfer;
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        /// <summary>True from the frame after the transfer was seen complete, so a reader of partial data sees the last bytes first.</summary>
        public bool isDone
        {
            get
            {
                if (transfer == null || !transfer.task.IsCompleted)
                {
                    return false;
                }
                if (completedFrame < 0)
                {
                    completedFrame = Time.frameCount;
                }
                return Time.frameCount > completedFrame;
            }
        }

        public string error => transfer != null && transfer.task.IsCompleted ? transfer.error : null;
        public long responseCode => transfer?.responseCode ?? 0;
        public float downloadProgress => transfer?.Progress ?? 0f;

        public string GetResponseHeader(string name) => transfer != null && transfer.headers.TryGetValue(name, out string v) ? v : null;

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
