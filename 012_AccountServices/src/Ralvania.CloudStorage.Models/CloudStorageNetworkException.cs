using System;

namespace Ralvania.CloudStorage.Models
{
    /// <summary>The cloud storage could not be reached.</summary>
    public class CloudStorageNetworkException : Exception
    {
        public CloudStorageNetworkException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
