/*
 * Implements the cloud storage contract by turning each operation into one HTTP call to a
 * front-end proxy. Create and Update send the JSON-serialized request to the blob URL with POST
 * and PUT. Read and Delete use the same URL with GET and DELETE, and the metadata calls GET under
 * /metadata. Every call goes through Send, which asks the subclass for headers on each request and
 * applies the shared timeout. Replies are read from JSON with the same settings used to write the
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;

namespace Ralvania.CloudStorage.FrontEndProxy
{
    /// <summary>
    /// The cloud storage behind the front-end proxy at the URI: blobs at /blobs/{resource path}, their metadata at
    /// /metadata/{resource path}, the list at /metadata, as JSON. Subclasses give the request headers (authorization).
    /// </summary>
    public abstract class CloudStorageFrontEndProxyServiceBase : ICloudStorageService
    {
        private const string JsonContentType = "application/json";

        private readonly string uri;
        private readonly int timeout;

        protected CloudStorageFrontEndProxyServiceBase(string uri, int timeout)
        {
            // Trailing slashes are trimmed so the paths appended below never get a double slash;
            // for example "base/" becomes "base" and blobs go to "base/blobs/...". A null uri
            // stays null.
            this.uri = uri?.TrimEnd('/');
            this.timeout = timeout;
        }

        /// <summary>
        /// Called once per request inside Send, so the headers it returns may differ from one call
        /// to the next.
        /// </summary>
        protected abstract IEnumerable<KeyValuePair<string, string>> GetHeaders();

        public async UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var response = await Send("POST", BlobUrl(resourcePath), WebRequestUtility.ToJson(create), progress, cancellationToken);
            return WebRequestUtility.FromJson<UpdateResult>(response.Data);
        }

        public async UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var response = await Send("GET", BlobUrl(resourcePath), null, progress, cancellationToken);
            return WebRequestUtility.FromJson<ReadResult>(response.Data);
        }

        public async UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var response = await Send("PUT", BlobUrl(resourcePath), WebRequestUtility.ToJson(update), progress, cancellationToken);
            return WebRequestUtility.FromJson<UpdateResult>(response.Data);
        }

        public async UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var response = await Send("GET", $"{uri}/metadata/{WebRequestUtility.EscapePath(resourcePath)}", null, progress, cancellationToken);
            return WebRequestUtility.FromJson<MetadataResult>(response.Data);
        }

        public async UniTask Delete(string resourcePath, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            // The expected version travels as a query parameter. A null hash is sent as an empty
            // value, not left out.
            await Send("DELETE", $"{BlobUrl(resourcePath)}?md5Hash={Uri.EscapeDataString(md5Hash ?? string.Empty)}", null, progress, cancellationToken);
        }

        public async UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var response = await Send("GET", $"{uri}/metadata", null, progress, cancellationToken);
            return WebRequestUtility.FromJson<MetadataListResult>(response.Data);
        }

        private string BlobUrl(string resourcePath)
        {
            // Each path segment is escaped on its own so slashes still separate segments; for
            // example "saves/slot 1" becomes "saves/slot%201".
            return $"{uri}/blobs/{WebRequestUtility.EscapePath(resourcePath)}";
        }

        private UniTask<WebRequestUtility.Response> Send(string method, string url, byte[] body, IProgress<float> progress, CancellationToken cancellationToken)
        {
            // Every request names a JSON content type, but it only takes effect when there is a
            // body to upload.
            return WebRequestUtility.Send(method, url, body, JsonContentType, GetHeaders(), timeout, progress, cancellationToken);
        }
    }
}
