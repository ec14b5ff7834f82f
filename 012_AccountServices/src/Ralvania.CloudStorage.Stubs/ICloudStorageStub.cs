using System.Collections.Generic;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.Stubs
{
    /// <summary>An in-memory cloud storage: each owner's blobs under their resource paths.</summary>
    public interface ICloudStorageStub
    {
        /// <summary>The blob, or null if there is none.</summary>
        ReadResult Get(string owner, string resourcePath);

        /// <summary>Stores the blob and returns its MD5.</summary>
        string Set(string owner, string resourcePath, byte[] data, IDictionary<string, string> metadata);

        bool Remove(string owner, string resourcePath);

        IEnumerable<MetadataResult> List(string owner);
    }
}
