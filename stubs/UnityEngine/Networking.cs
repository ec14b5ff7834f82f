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

        /// <summary>40 random letters and digits, as Unity's boundaries are.</summary>
        public static byte[] GenerateBoundary()
        {
            const string characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var random = new System.Random();
            return Enumerable.Range(0, 40).Select(_ => (byte)characters[random.Next(characters.Length)]).ToArray();
        }

        /// <summary>A multipart/form-data body (RFC 7578) of the sections, in Unity's layout.</summary>
        public static byte[] SerializeFormSections(List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var body = new System.IO.MemoryStream();
            void Write(string text)
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
                body.Write(bytes, 0, bytes.Length);
            }
            string delimiter = System.Text.Encoding.ASCII.GetString(boundary);
            foreach (IMultipartFormSection section in multipartFormSections)
            {
                Write($"\r\n--{delimiter}\r\n");
                Write($"Content-Type: {section.contentType ?? "text/plain; encoding=utf-8"}\r\n");
                Write($"Content-disposition: form-data; name=\"{section.sectionName}\"");
                if (!string.IsNullOrEmpty(section.fileName)) Write($"; filename=\"{section.fileName}\"");
                Write("\r\n\r\n");
                body.Write(section.sectionData, 0, section.sectionData.Length);
            }
            Write($"\r\n--{delimiter}--");
            return body.ToArray();
        }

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
                    // A content header set on the request (Content-Type) wins over the upload handler's, as in Unity.
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content?.Headers.Remove(header.Key) != null) message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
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

        /// <summary>
        /// Only the cancellation source is disposed here, whereas Unity also disposes the download
        /// and upload handlers on Dispose by default.
        /// </summary>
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

        public DownloadHandlerAudioClip(string url, AudioType audioType) { }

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

namespace UnityEngine.Networking
{
    /// <summary>Writes what it receives to a file.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;

        public DownloadHandlerFile(string path) => this.path = path;

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            // The whole body is written in one call, after the response has fully arrived, whereas
            // Unity writes to the file as the data comes in.
            System.IO.File.WriteAllBytes(path, data);
            return true;
        }
    }

    /// <summary>A blank texture of the image's size (read from a PNG's header); nothing is decoded.</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }

        public DownloadHandlerTexture(bool readable) { }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            byte[] png = www.downloadHandler?.data;
            // Only data whose signature letters read PNG is accepted; JPEG data, which Unity also
            // decodes, throws here.
            if (png == null || png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') throw new InvalidOperationException("The data is not an image");
            static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
            return new Texture2D { width = BigEndian(png, 16), height = BigEndian(png, 20) };
        }
    }

    /// <summary>Receives an asset bundle's data; no bundle is loaded from it.</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        /// <summary>
        /// Every constructor drops its URL, version, hash and CRC, so no CRC check is made, whereas
        /// Unity fails the request when a given CRC does not match.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { }

        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { }

        public DownloadHandlerAssetBundle(string url, CachedAssetBundle cachedBundle, uint crc) { }

        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { }
    }

    /// <summary>The base of a handler that gets the data as it arrives (here, all at once).</summary>
    public abstract class DownloadHandlerScript : DownloadHandler
    {
        protected DownloadHandlerScript() { }

        protected DownloadHandlerScript(byte[] preallocatedBuffer) { }
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = System.Text.Encoding.UTF8.GetBytes(data ?? "");
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => null;
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name;
            sectionData = data;
            this.fileName = fileName;
            this.contentType = contentType;
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    /// <summary>Sends a file's content.</summary>
    public sealed class UploadHandlerFile : UploadHandler
    {
        public UploadHandlerFile(string filePath) => data = System.IO.File.ReadAllBytes(filePath);
    }
}

namespace UnityEngine
{
    /// <summary>Form fields, URL-encoded as Unity sends a form without files.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new();

        public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value ?? ""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => $"{Uri.EscapeDataString(f.Key)}={Uri.EscapeDataString(f.Value)}")));
    }

    public struct Hash128
    {
        readonly string hash;

        Hash128(string hash) => this.hash = hash;

        public bool isValid => !string.IsNullOrEmpty(hash);

        /// <summary>
        /// The string is stored as given, with no check that it is hexadecimal, so any non-empty
        /// text makes isValid true and ToString returns it unchanged; Unity parses it into a
        /// 128-bit value.
        /// </summary>
        public static Hash128 Parse(string hashString) => new(hashString);

        public override string ToString() => hash ?? "00000000000000000000000000000000";
    }

    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash)
        {
            this.name = name;
            this.hash = hash;
        }

        public string name { get; set; }
        public Hash128 hash { get; set; }
    }
}
