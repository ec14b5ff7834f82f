/*
 * Holds error details: a message, per-field strings, a timestamp, a numeric code and an id.
 */
using System.Collections.Generic;

public class RalvaniaBackendException
{
    public Dictionary<string, string> fields;
    public string error;
    public long timestamp;
    public int errorCode;
    public string errorId;
}
