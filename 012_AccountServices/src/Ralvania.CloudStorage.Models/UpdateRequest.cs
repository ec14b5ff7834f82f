using System.Collections.Generic;

namespace Ralvania.CloudStorage.Models
{
    public class UpdateRequest
    {
        public byte[] Data { get; set; }

        public IDictionary<string, string> Metadata { get; set; }

        /// <summary>The MD5 of the version this one replaces: the update fails (412) if the blob has changed since.</summary>
        public string Md5Hash { get; set; }
    }
}
