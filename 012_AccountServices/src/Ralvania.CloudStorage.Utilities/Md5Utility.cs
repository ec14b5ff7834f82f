using System;
using System.Security.Cryptography;

namespace Ralvania.CloudStorage.Utilities
{
    /// <summary>The base-64 MD5 of a blob's data, as Content-MD5 gives it.</summary>
    public static class Md5Utility
    {
        public static string ComputeHash(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(data ?? Array.Empty<byte>()));
            }
        }
    }
}
