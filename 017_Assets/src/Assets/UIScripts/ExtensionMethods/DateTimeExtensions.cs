/*
 * Converts between DateTime values and Unix timestamps counted in milliseconds since midnight 1
 * January 1970 UTC, in both directions.
 */
using System;

namespace TellaRel
{
    public static class DateTimeExtensions
    {
        public static long ToUnixTimestampMilliseconds(this DateTime date)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(date.ToUniversalTime() - epoch).TotalMilliseconds;
        }
        
        public static DateTime UnixTimeStampToDateTime (this long unixTimeStamp)
        {
            
            System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // The result is converted to local time, so 0 gives the epoch expressed in the
            // device's time zone rather than 00:00 UTC.
            dateTime = dateTime.AddMilliseconds( unixTimeStamp ).ToLocalTime();
            return dateTime;
        }        
    }
}
