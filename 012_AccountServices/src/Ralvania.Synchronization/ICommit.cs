using System;
using System.Collections.Generic;

namespace Ralvania.Synchronization
{
    public interface IMetadataHolder
    {
        IDictionary<string, string> Metadata { get; }
    }

    /// <summary>A version of a state. CompareTo is negative when this version is newer than the other.</summary>
    public interface ICommit : IMetadataHolder, IEquatable<ICommit>, IComparable<ICommit>
    {
        byte[] Data { get; }
    }
}
