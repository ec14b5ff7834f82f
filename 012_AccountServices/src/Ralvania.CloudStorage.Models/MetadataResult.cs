/*
 * Describes one blob without its data: its path, its metadata and its MD5 version hash.
 */
using System.Collections.Generic;

namespace Ralvania.CloudStorage.Models
{
    public class MetadataResult
    {
        public string ResourcePath { get; set; }

        public IDictionary<string, string> Metadata { get; set; }

        public string Md5Hash { get; set; }
    }
}
