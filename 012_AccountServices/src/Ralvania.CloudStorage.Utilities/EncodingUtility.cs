/*
 * Converts between text and UTF-8 bytes for JSON bodies and XML listings.
 */
using System.Text;

namespace Ralvania.CloudStorage.Utilities
{
    public static class EncodingUtility
    {
        public static byte[] GetBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static string GetString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
    }
}
