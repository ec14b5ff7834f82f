/*
 * An error carrying a base localization key, the title and message keys derived from it, and a
 * numeric code. Example: the key student_pass_error_expired with code 3 gives
 * student_pass_error_expired_title, student_pass_error_expired_message and the message
 * "student_pass_error_expired (error 3)".
 */
using System;

namespace TellaRel.StudentPass
{
    public class StudentPassException : Exception
    {
        public string TitleLocalizationKey { get; }
        public string MessageLocalizationKey { get; }
        public int ErrorCode { get; }

        public StudentPassException(string localizationKey, int errorCode, Exception innerException)
            : base(localizationKey + " (error " + errorCode + ")", innerException)
        {
            TitleLocalizationKey = localizationKey + "_title";
            MessageLocalizationKey = localizationKey + "_message";
            ErrorCode = errorCode;
        }
    }
}
