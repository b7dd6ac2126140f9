// Stand-in for UnityEngine.Networking (UnityWebRequest, its AsyncOperation, upload and download handlers; Unity
// engine; Unity can't run here): real HTTP through System.Net.Http on a worker; a hidden behaviour completes the
// operation from the frame loop, so a coroutine that yields SendWebRequest() resumes when the response is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        internal Task<HttpTransport.Response> task;
        internal UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }

        /// <summary>
        /// Calling this again sends the request again with a new operation; Unity throws
        /// InvalidOperationException for a request that was already sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            HttpContent content = null;
            if (uploadHandler != null)
            {
                try
                {
                    content = uploadHandler.CreateContent();
                }
                catch (Exception e)
                {
                    Finish(new HttpTransport.Response { error = e.Message }, Result.DataProcessingError);
                    return operation;
                }
            }
            task = HttpTransport.Send(new HttpMethod(method), url, content, headers, cancel.Token);
            WebRequestPump.Add(this);
            return operation;
        }

        internal void Finish(HttpTransport.Response response, Result outcome)
        {
            responseCode = response.code;
            error = response.error;
            result = outcome;
            downloadHandler?.Receive(response.body);
            operation.Complete();
        }

        /// <summary>
        /// Only cancels an unfinished exchange, which then ends as a ConnectionError with the error
        /// "Request aborted"; Unity's Dispose also disposes the upload and download handlers by
        /// default.
        /// </summary>
        public void Dispose()
        {
            if (operation != null && !operation.isDone)
                cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class UploadHandler : IDisposable
    {
        public string contentType { get; set; } = "application/octet-stream";

        internal abstract HttpContent CreateContent();

        /// <summary>
        /// Empty in this stub; Unity's handler frees its native buffer here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Sends the file's content as the request body (read when the request is sent).</summary>
    public sealed class UploadHandlerFile : UploadHandler
    {
        private readonly string filePath;

        public UploadHandlerFile(string filePath) => this.filePath = filePath;

        internal override HttpContent CreateContent()
        {
            // Reads the whole file into memory when the request is sent, where Unity streams it
            // from disk.
            ByteArrayContent content = new ByteArrayContent(File.ReadAllBytes(filePath));
            content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            return content;
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }

        internal void Receive(byte[] body) => data = body;

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>The HTTP exchange itself, on a worker thread.</summary>
    internal static class HttpTransport
    {
        internal struct Response
        {
            public long code;
            public byte[] body;
            public string error;
            public bool failedBeforeResponse;
        }

        /// <summary>
        /// Every request here times out after 60 seconds; Unity's timeout defaults to 0, which
        /// means no timeout.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        internal static async Task<Response> Send(HttpMethod method, string url, HttpContent content, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage response = await client.SendAsync(request, token).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                int code = (int)response.StatusCode;
                return new Response { code = code, body = body, error = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null };
            }
            catch (Exception e)
            {
                return new Response { error = e is OperationCanceledException ? "Request aborted" : e.Message, failedBeforeResponse = true };
            }
        }
    }

    /// <summary>Hidden behaviour that completes finished requests from the frame loop's thread.</summary>
    internal sealed class WebRequestPump : MonoBehaviour
    {
        private static WebRequestPump instance;
        private static readonly List<UnityWebRequest> pending = new List<UnityWebRequest>();

        internal static void Add(UnityWebRequest request)
        {
            pending.Add(request);
            if (instance != null)
                return;
            GameObject go = new GameObject("~WebRequests");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            instance = go.AddComponent<WebRequestPump>();
        }

        private void Update()
        {
            foreach (UnityWebRequest request in pending.ToArray())
                if (request.task.IsCompleted)
                {
                    pending.Remove(request);
                    HttpTransport.Response r = request.task.Result;
                    request.Finish(r, r.failedBeforeResponse ? UnityWebRequest.Result.ConnectionError : r.error != null ? UnityWebRequest.Result.ProtocolError : UnityWebRequest.Result.Success);
                }
        }
    }
}
