/*
 * Wraps the listed metadata entries; Items starts as an empty list.
 */
using System.Collections.Generic;

namespace Ralvania.CloudStorage.Models
{
    public class MetadataListResult
    {
        public List<MetadataResult> Items { get; set; } = new List<MetadataResult>();
    }
}
