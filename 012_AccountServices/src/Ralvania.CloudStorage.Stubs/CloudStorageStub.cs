/*
 * Keeps blobs in memory in one dictionary per owner, each keyed by resource path, with a null
 * owner treated as the empty string. Data and metadata are copied on the way in and on the way
 * out. Later changes to a caller's arrays or dictionaries therefore never alter what is stored.
 * Set overwrites whatever is at the path and returns the new MD5.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;

namespace Ralvania.CloudStorage.Stubs
{
    public class CloudStorageStub : ICloudStorageStub
    {
        /// <summary>
        /// The outer key is the owner and the inner key the resource path. An owner's dictionary is
        /// created on the first Set and is not removed by Remove.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, ReadResult>> blobs = new Dictionary<string, Dictionary<string, ReadResult>>();

        public ReadResult Get(string owner, string resourcePath)
        {
            if (!blobs.TryGetValue(owner ?? string.Empty, out var ownerBlobs) || !ownerBlobs.TryGetValue(resourcePath, out var blob))
            {
                return null;
            }

            return new ReadResult
            {
                Data = (byte[])blob.Data.Clone(),
                Metadata = new Dictionary<string, string>(blob.Metadata),
                Md5Hash = blob.Md5Hash
            };
        }

        public string Set(string owner, string resourcePath, byte[] data, IDictionary<string, string> metadata)
        {
            owner = owner ?? string.Empty;
            if (!blobs.TryGetValue(owner, out var ownerBlobs))
            {
                blobs[owner] = ownerBlobs = new Dictionary<string, ReadResult>();
            }

            // Null data is stored as an empty array and hashed as empty, since Md5Utility treats
            // null the same way.
            var blob = new ReadResult
            {
                Data = (byte[])(data ?? new byte[0]).Clone(),
                Metadata = new Dictionary<string, string>(metadata ?? new Dictionary<string, string>()),
                Md5Hash = Md5Utility.ComputeHash(data)
            };
            ownerBlobs[resourcePath] = blob;
            return blob.Md5Hash;
        }

        public bool Remove(string owner, string resourcePath)
        {
            // Returns false when either the owner or the path is unknown.
            return blobs.TryGetValue(owner ?? string.Empty, out var ownerBlobs) && ownerBlobs.Remove(resourcePath);
        }

        public IEnumerable<MetadataResult> List(string owner)
        {
            if (!blobs.TryGetValue(owner ?? string.Empty, out var ownerBlobs))
            {
                return Enumerable.Empty<MetadataResult>();
            }

            // ToList builds the copies now, so the result does not change with later writes.
            return ownerBlobs
                .Select(blob => new MetadataResult
                {
                    ResourcePath = blob.Key,
                    Metadata = new Dictionary<string, string>(blob.Value.Metadata),
                    Md5Hash = blob.Value.Md5Hash
                })
                .ToList();
        }
    }
}
