// Stand-in for Unity's UnityWebRequest (part of the Unity engine stand-in): real HTTP through HttpClient,
// completed on the main thread like Unity's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client = new();

        readonly Dictionary<string, string> requestHeaders = new();
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource abort;
        bool aborted;

        public UnityWebRequest() { }

        public UnityWebRequest(string url) => this.url = url;

        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }

        public UnityWebRequest(string url, string method) : this(url) => this.method = method;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri) => new(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out string value) ? value : null;

        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public string GetResponseHeader(string name) =>
            responseHeaders?.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            SynchronizationContext mainThread = SynchronizationContext.Current;
            abort = new CancellationTokenSource();
            if (timeout > 0) abort.CancelAfter(TimeSpan.FromSeconds(timeout));
            Host.BeginWork();
            Task.Run(async () =>
            {
                Action complete = await Send(abort.Token);
                Host.EndWork();
                void Finish(object _)
                {
                    complete();
                    isDone = true;
                    operation.Complete();
                }
                if (mainThread != null) mainThread.Post(Finish, null);
                else Finish(null);
            });
            return operation;
        }

        async Task<Action> Send(CancellationToken cancellationToken)
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), Host.Resolve(url));
                if (uploadHandler?.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var header in requestHeaders)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value)) message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using HttpResponseMessage response = await client.SendAsync(message, cancellationToken);
                byte[] body = await response.Content.ReadAsByteArrayAsync(cancellationToken);
                var headers = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value));
                return () =>
                {
                    responseCode = (long)response.StatusCode;
                    responseHeaders = headers;
                    downloadHandler?.Receive(body);
                    result = responseCode >= 400 ? Result.ProtocolError : Result.Success;
                    if (result == Result.ProtocolError) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                };
            }
            catch (Exception e)
            {
                string message = cancellationToken.IsCancellationRequested ? (timeout > 0 && !aborted ? "Request timeout" : "Request aborted") : e.InnerException?.Message ?? e.Message;
                return () =>
                {
                    result = Result.ConnectionError;
                    error = message;
                };
            }
        }

        public void Abort()
        {
            aborted = true;
            abort?.Cancel();
        }

        public void Dispose() => abort?.Dispose();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] received;

        public bool isDone => received != null;
        public byte[] data => GetData();
        public string text => GetText();

        internal void Receive(byte[] body)
        {
            received = body;
            ReceiveData(body, body.Length);
            CompleteContent();
        }

        protected virtual byte[] GetData() => received;
        protected virtual string GetText() => received == null ? null : System.Text.Encoding.UTF8.GetString(received);
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>The stand-in's audio is WAV data, whatever the type named.</summary>
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) { }

        public static AudioClip GetContent(UnityWebRequest www) => www.downloadHandler.data is byte[] wav ? AudioClip.FromWav(wav) : null;
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }
}
