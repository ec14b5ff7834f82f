/*
 * The blob bytes and metadata sent when a blob is first created.
 */
using System.Collections.Generic;

namespace Ralvania.CloudStorage.Models
{
    public class CreateRequest
    {
        public byte[] Data { get; set; }

        public IDictionary<string, string> Metadata { get; set; }
    }
}
