/*
 * Talks directly to Azure Blob storage through pre-signed SAS URIs, with one HTTP request per
 * operation plus an extra HEAD for conditional writes and deletes. Metadata travels as URL-escaped
 * x-ms-meta-* headers on writes and is unescaped on reads, both from response headers and from the
 * list XML. A blob's version is its base-64 MD5. Writes compute it locally and send it as
 * Content-MD5. A change to a named version first gets the blob's ETag through GetETag, which
 * throws 412 if the stored MD5 differs. The request is then made conditional on that ETag, so a
 * change between the two requests is also refused by the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;

namespace Ralvania.CloudStorage.SasProvider
{
    /// <summary>
    /// Azure Blob storage calls through SAS URIs: block blobs, their metadata as x-ms-meta-* headers, their MD5 as
    /// Content-MD5. A call on a given version checks its MD5, then makes the change on that version's ETag.
    /// </summary>
    public class BlobStorageService : IBlobStorageService
    {
        private const string MetadataPrefix = "x-ms-meta-";

        /// <summary>
        /// Seconds given to each request as its timeout; the default is 20.
        /// </summary>
        private readonly int timeout;

        public BlobStorageService(int timeout = 20)
        {
            this.timeout = timeout;
        }

        public async UniTask<UpdateResult> PutBlob(string sasUri, byte[] data, IDictionary<string, string> metadata, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            // The hash is computed before sending and returned as the new version, so it must
            // describe exactly the bytes uploaded. Null data hashes as empty, which matches the
            // empty body sent below.
            var md5 = Md5Utility.ComputeHash(data);
            var headers = new Dictionary<string, string>
            {
                { "x-ms-blob-type", "BlockBlob" },
                { "Content-MD5", md5 }
            };
            foreach (var entry in metadata ?? new Dictionary<string, string>())
            {
                // Values are URL-escaped so any character survives as a header value; GetMetadata
                // and ListBlobs unescape them. A null value is stored as empty.
                headers[MetadataPrefix + entry.Key] = Uri.EscapeDataString(entry.Value ?? string.Empty);
            }

            if (md5Hash == null)
            {
                // With no version named, If-None-Match: * makes the service refuse the write when
                // a blob already exists there, so this path only creates.
                headers["If-None-Match"] = "*";
            }
            else
            {
                // With a version named, GetETag throws 412 if the MD5 differs. If-Match then makes
                // the PUT fail if the blob changed after that HEAD.
                headers["If-Match"] = await GetETag(sasUri, md5Hash, cancellationToken);
            }

            await WebRequestUtility.Send("PUT", sasUri, data ?? new byte[0], "application/octet-stream", headers, timeout, progress, cancellationToken);
            return new UpdateResult { Md5Hash = md5 };
        }

        public async UniTask<ReadResult> GetBlob(string sasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var response = await WebRequestUtility.Send("GET", sasUri, null, null, null, timeout, progress, cancellationToken);
            // Data comes straight from the response. When no Content-MD5 header came back, the
            // version hash is computed from the downloaded bytes instead.
            return new ReadResult
            {
                Data = response.Data,
                Metadata = GetMetadata(response),
                Md5Hash = response.GetHeader("Content-MD5") ?? Md5Utility.ComputeHash(response.Data)
            };
        }

        public async UniTask<MetadataResult> GetBlobMetadata(string sasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            // HEAD returns headers only, so Md5Hash is null when the blob has no Content-MD5
            // header. ResourcePath is left for the caller to fill in.
            var response = await WebRequestUtility.Send("HEAD", sasUri, null, null, null, timeout, progress, cancellationToken);
            return new MetadataResult
            {
                Metadata = GetMetadata(response),
                Md5Hash = response.GetHeader("Content-MD5")
            };
        }

        public async UniTask DeleteBlob(string sasUri, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var headers = new Dictionary<string, string>();
            // A null or empty hash deletes unconditionally. Otherwise the delete is tied to the
            // ETag of the named version.
            if (!string.IsNullOrEmpty(md5Hash))
            {
                headers["If-Match"] = await GetETag(sasUri, md5Hash, cancellationToken);
            }

            await WebRequestUtility.Send("DELETE", sasUri, null, null, headers, timeout, progress, cancellationToken);
        }

        public async UniTask<MetadataListResult> ListBlobs(string containerSasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            // The listing parameters are joined with & when the SAS URI already has a query, and
            // with ? when it does not.
            var url = $"{containerSasUri}{(containerSasUri.Contains("?") ? "&" : "?")}restype=container&comp=list&include=metadata";
            var response = await WebRequestUtility.Send("GET", url, null, null, null, timeout, progress, cancellationToken);
            var results = XDocument.Parse(EncodingUtility.GetString(response.Data)).Root;
            // A reply without a Blobs element gives an empty list, and a blob without a Metadata
            // element gets an empty dictionary. Metadata element names become the keys.
            return new MetadataListResult
            {
                Items = results.Element("Blobs")?.Elements("Blob")
                    .Select(blob => new MetadataResult
                    {
                        ResourcePath = (string)blob.Element("Name"),
                        Md5Hash = (string)blob.Element("Properties")?.Element("Content-MD5"),
                        Metadata = blob.Element("Metadata")?.Elements()
                            .ToDictionary(entry => entry.Name.LocalName, entry => Uri.UnescapeDataString(entry.Value)) ?? new Dictionary<string, string>()
                    })
                    .ToList() ?? new List<MetadataResult>()
            };
        }

        private async UniTask<string> GetETag(string sasUri, string md5Hash, CancellationToken cancellationToken)
        {
            // This HEAD reports no progress; the caller's progress covers only the main request.
            var response = await WebRequestUtility.Send("HEAD", sasUri, null, null, null, timeout, null, cancellationToken);
            if (response.GetHeader("Content-MD5") != md5Hash)
            {
                throw new CloudStorageException(412, $"The blob is not at the version {md5Hash}");
            }

            return response.GetHeader("ETag");
        }

        private static IDictionary<string, string> GetMetadata(WebRequestUtility.Response response)
        {
            // Headers are matched on the prefix without regard to case, and the key keeps only the
            // part after it; for example x-ms-meta-slot gives the key slot.
            return response.Headers
                .Where(header => header.Key.StartsWith(MetadataPrefix, StringComparison.OrdinalIgnoreCase))
                .ToDictionary(header => header.Key.Substring(MetadataPrefix.Length), header => Uri.UnescapeDataString(header.Value));
        }
    }
}
