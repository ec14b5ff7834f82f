using System;

namespace Ralvania.CloudStorage.Models
{
    /// <summary>The cloud storage answered with an HTTP error status.</summary>
    public class CloudStorageException : Exception
    {
        public CloudStorageException(long statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public long StatusCode { get; }
    }
}
