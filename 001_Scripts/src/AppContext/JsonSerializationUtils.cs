/*
 * Static helpers that convert DateTime values to and from UTC strings in a fixed ISO-style format
 * and measure the absolute distance between two times in milliseconds.
 */
using System;
using System.Globalization;

namespace TalreLin.BigNumbers.App
{
    public class JsonSerializationUtils
    {
        public static DateTime FromStringUTC(string value) =>
            DateTime.Parse(value).ToUniversalTime();
    
        public static string ToStringUTC(DateTime dt) =>            
            dt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.FFFZ", CultureInfo.InvariantCulture);

        public static int MillisecondsDifference(DateTime dt1, DateTime dt2)
        {
            var span = new TimeSpan(dt1.Ticks - dt2.Ticks);
            return (int)Math.Abs(span.TotalMilliseconds);
        }
    }
}
