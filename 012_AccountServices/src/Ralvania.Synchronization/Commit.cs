/*
 * A commit made of plain data plus metadata. Equality compares the data bytes, with null treated
 * as empty, and then the metadata entries regardless of their order. The hash covers only the data
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvania.Synchronization
{
    /// <summary>A state's data and metadata. A plain commit has no version to rank: two different ones compare as equals.</summary>
    public class Commit : ICommit
    {
        public Commit(byte[] data, IDictionary<string, string> metadata)
        {
            Data = data;
            // Null metadata becomes an empty dictionary, so Metadata is never null.
            Metadata = metadata ?? new Dictionary<string, string>();
        }

        public byte[] Data { get; }

        public IDictionary<string, string> Metadata { get; }

        public bool Equals(ICommit other)
        {
            if (other == null)
            {
                return false;
            }

            // && binds tighter than ||: equal when it is the same reference, or when the bytes
            // match, the metadata counts match and every key has an equal value.
            return ReferenceEquals(this, other)
                || (Data ?? Array.Empty<byte>()).SequenceEqual(other.Data ?? Array.Empty<byte>())
                && Metadata.Count == other.Metadata.Count
                && Metadata.All(entry => other.Metadata.TryGetValue(entry.Key, out var value) && value == entry.Value);
        }

        public int CompareTo(ICommit other)
        {
            return other == null ? -1 : 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ICommit);
        }

        public override int GetHashCode()
        {
            // E.g. bytes [1, 2] give (17*31+1)*31+2 = 16370. The arithmetic wraps on overflow in
            // C#'s default unchecked context.
            return Data == null ? 0 : Data.Aggregate(17, (hash, b) => hash * 31 + b);
        }
    }
}
