/*
 * A blob's bytes, with its metadata and the MD5 hash that identifies its version.
 */
using System.Collections.Generic;

namespace Ralvania.CloudStorage.Models
{
    public class ReadResult
    {
        public byte[] Data { get; set; }

        public IDictionary<string, string> Metadata { get; set; }

        public string Md5Hash { get; set; }
    }
}
