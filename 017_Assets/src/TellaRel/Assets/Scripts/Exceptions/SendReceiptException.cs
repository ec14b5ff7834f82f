/*
 * An exception that carries a numeric error code and a string error id along with its message and
 * inner exception.
 */
using System;

public class SendReceiptException : Exception
{
    public int ErrorCode;
    public string ErrorId;

    public SendReceiptException(string message, int errorCode, string errorId, Exception innerException)
        : base(message, innerException)
    {
        ErrorCode = errorCode;
        ErrorId = errorId;
    }
}
