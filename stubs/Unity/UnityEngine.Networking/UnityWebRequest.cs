// Stand-in for Unity's UnityWebRequest and UnityWebRequestAsyncOperation: real HTTP through one HttpClient, finished on the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityHost;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    /// <summary>
    /// The transfer runs on a background task; its outcome is applied on the player loop (Player.WaitFor), where the
    /// operation completes. Player.RequestsInFlight counts the transfers. Hosts named in the UNITY_HOSTS setting
    /// (Player.Hosts) are sent to their loopback address over plain http; file:// URLs read the local file.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        /// <summary>
        /// Unity's Result also has DataProcessingError; this stub has no such member, so handler
        /// failures land in ConnectionError instead.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            AllowAutoRedirect = true,
            ConnectTimeout = TimeSpan.FromSeconds(30),
            // Unity sends header values as they are; HttpClient would refuse non-ASCII ones.
            RequestHeaderEncodingSelector = (_, _) => Encoding.UTF8,
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        readonly string url;
        readonly string method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;
        CancellationTokenSource abort;
        bool disposed;

        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = string.IsNullOrEmpty(method) ? kHttpVerbGET : method;
        }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>As Unity: the form's bytes (none for an empty form) and its Content-Type header.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            if (formData == null) return request;
            byte[] data = formData.data;
            if (data.Length > 0) request.uploadHandler = new UploadHandlerRaw(data) { contentType = formData.ContentType };
            request.SetRequestHeader("Content-Type", formData.ContentType);
            return request;
        }

        /// <summary>As Unity's: spaces become '+', everything but unreserved ASCII becomes %xx (UTF-8).</summary>
        public static string EscapeURL(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return Encoding.ASCII.GetString(WWWForm.Encode(Encoding.UTF8.GetBytes(s), "+"));
        }

        /// <summary>Seconds; 0 is no timeout.</summary>
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; } = -1;
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            operation = new UnityWebRequestAsyncOperation(this);
            abort = new CancellationTokenSource();

            var transfer = new Transfer
            {
                uri = Route(url),
                method = method,
                headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase),
                body = uploadHandler?.data,
                contentType = uploadHandler?.contentType,
                timeout = timeout,
                abort = abort.Token,
            };
            var handler = downloadHandler;
            Player.RequestsInFlight++;
            Interlocked.Increment(ref Player.TransfersRunning);
            Task.Run(transfer.Run);
            Player.WaitFor(() => Volatile.Read(ref transfer.done), () => Finish(transfer, handler));
            return operation;
        }

        void Finish(Transfer t, DownloadHandler handler)
        {
            Player.RequestsInFlight--;
            try
            {
                if (t.networkError != null)
                {
                    result = Result.ConnectionError;
                    error = t.networkError;
                    responseCode = 0;
                }
                else
                {
                    responseCode = t.status;
                    if (t.status >= 400)
                    {
                        result = Result.ProtocolError;
                        error = $"HTTP/1.1 {t.status} {t.reason}".TrimEnd();
                    }
                    else result = Result.Success;
                }
                try { handler?.Receive(t.networkError == null ? t.response ?? Array.Empty<byte>() : null); }
                catch (Exception e)
                {
                    // Where Unity would report DataProcessingError, here a download handler that
                    // throws (such as a DownloadHandlerFile that cannot write its file) turns the
                    // outcome into ConnectionError with the exception's message, replacing any
                    // status result set above.
                    result = Result.ConnectionError;
                    error = e.Message;
                }
            }
            finally { operation.Complete(); }
        }

        /// <summary>
        /// Unlike Unity, whose Dispose by default also disposes the upload and download handlers,
        /// this leaves the handlers alone and only cancels a transfer still in flight; the
        /// operation then still completes on the player loop with "Request aborted" and the handler
        /// is given Receive(null).
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (operation != null && !operation.isDone) abort?.Cancel();
        }

        /// <summary>The URL as sent: a host named in Player.Hosts goes to its address over plain http.</summary>
        static Uri Route(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) && !Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
                return null;
            if (uri.IsFile) return uri;
            foreach (string entry in (Player.Hosts ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0 || !string.Equals(entry.Substring(0, eq).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
                string address = entry.Substring(eq + 1).Trim();
                int colon = address.LastIndexOf(':');
                if (colon <= 0 || !int.TryParse(address.Substring(colon + 1), out int port)) continue;
                return new UriBuilder(uri) { Scheme = "http", Host = address.Substring(0, colon), Port = port }.Uri;
            }
            return uri;
        }

        /// <summary>One transfer's inputs and outcome; Run is the only code off the player loop.</summary>
        sealed class Transfer
        {
            public Uri uri;
            public string method, contentType;
            public Dictionary<string, string> headers;
            public byte[] body;
            public int timeout;
            public CancellationToken abort;

            public bool done;
            public string networkError, reason;
            public int status;
            public byte[] response;

            public async Task Run()
            {
                try
                {
                    if (uri == null) networkError = "Malformed URL";
                    else if (uri.IsFile) ReadFile();
                    else if (uri.Scheme != "http" && uri.Scheme != "https") networkError = "Unsupported Protocol";
                    else await Send();
                }
                catch (Exception e) { networkError = Describe(e); }
                finally { Volatile.Write(ref done, true); Interlocked.Decrement(ref Player.TransfersRunning); }
            }

            void ReadFile()
            {
                string path = uri.LocalPath;
                if (!File.Exists(path)) { networkError = "Cannot connect to destination host"; return; }
                response = File.ReadAllBytes(path);
                status = 200;
            }

            async Task Send()
            {
                using var cancel = CancellationTokenSource.CreateLinkedTokenSource(abort);
                if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                {
                    if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    if (message.Content == null) continue;
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                try
                {
                    using var reply = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, cancel.Token);
                    status = (int)reply.StatusCode;
                    reason = reply.ReasonPhrase;
                    response = await reply.Content.ReadAsByteArrayAsync(cancel.Token);
                }
                catch (OperationCanceledException) when (cancel.IsCancellationRequested)
                {
                    networkError = abort.IsCancellationRequested ? "Request aborted" : "Request timeout";
                }
            }

            static string Describe(Exception e)
            {
                for (var inner = e; inner != null; inner = inner.InnerException)
                    if (inner is SocketException s && (s.SocketErrorCode == SocketError.HostNotFound
                        || s.SocketErrorCode == SocketError.TryAgain || s.SocketErrorCode == SocketError.NoData))
                        return "Cannot resolve destination host";
                return "Cannot connect to destination host";
            }
        }
    }
}
