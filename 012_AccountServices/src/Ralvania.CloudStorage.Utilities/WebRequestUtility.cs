/*
 * Wraps UnityWebRequest for every storage call. It builds the request with a buffered download, an
 * optional raw upload, the timeout and the headers. It awaits the request through UniTask with
 * progress and cancellation, then returns the status, body and response headers. An HTTP error
 * status becomes CloudStorageException carrying the status code, and any other failure, such as a
 * connection error, becomes CloudStorageNetworkException. The JSON helpers share one camelCase
 * setting that omits nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ralvania.CloudStorage.Models;
using UnityEngine.Networking;

namespace Ralvania.CloudStorage.Utilities
{
    /// <summary>Sends the cloud storage's HTTP requests; an error status throws CloudStorageException, no answer CloudStorageNetworkException.</summary>
    internal static class WebRequestUtility
    {
        public class Response
        {
            public long StatusCode { get; set; }

            public byte[] Data { get; set; }

            public Dictionary<string, string> Headers { get; set; }

            public string GetHeader(string name)
            {
                // The lookup ignores case. A missing header or null Headers gives null, because
                // the default pair has a null Value.
                return Headers?.FirstOrDefault(header => string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
            }
        }

        /// <summary>
        /// Omitting nulls means unset properties, such as a null Md5Hash, are left out of the JSON
        /// entirely.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore
        };

        public static byte[] ToJson(object value)
        {
            return EncodingUtility.GetBytes(JsonConvert.SerializeObject(value, jsonSettings));
        }

        public static T FromJson<T>(byte[] json)
        {
            return JsonConvert.DeserializeObject<T>(EncodingUtility.GetString(json), jsonSettings);
        }

        public static string EscapePath(string resourcePath)
        {
            return string.Join("/", resourcePath.Split('/').Select(Uri.EscapeDataString));
        }

        public static async UniTask<Response> Send(string method, string url, byte[] body, string contentType, IEnumerable<KeyValuePair<string, string>> headers, int timeout, IProgress<float> progress, CancellationToken cancellationToken)
        {
            // Without a body there is no upload handler, so GET, HEAD and DELETE send no content
            // type.
            var upload = body == null ? null : new UploadHandlerRaw(body) { contentType = contentType };
            using (var request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), upload))
            {
                request.timeout = timeout;
                foreach (var header in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }

                try
                {
                    // Error results arrive as UnityWebRequestException, which is sorted below.
                    // Cancellation is not caught and propagates to the caller.
                    await request.SendWebRequest().ToUniTask(progress, cancellationToken: cancellationToken);
                }
                catch (UnityWebRequestException exception)
                {
                    // ProtocolError means the server answered with an error status, such as 412,
                    // which callers can react to by its code.
                    if (exception.Result == UnityWebRequest.Result.ProtocolError)
                    {
                        throw new CloudStorageException(exception.ResponseCode, $"{method} {url}: {exception.Error} {exception.Text}");
                    }

                    throw new CloudStorageNetworkException($"{method} {url}: {exception.Error}", exception);
                }

                return new Response
                {
                    StatusCode = request.responseCode,
                    Data = request.downloadHandler.data,
                    Headers = request.GetResponseHeaders()
                };
            }
        }
    }
}
