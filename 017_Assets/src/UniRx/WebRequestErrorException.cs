/*
 * Exception for a failed UnityWebRequest: it keeps the request, its HTTP status code and any
 * response body, and its message gives the method, the URL and the error.
 */
using System;
using UnityEngine.Networking;

namespace UniRx
{
    public class WebRequestErrorException : Exception
    {
        public long StatusCode { get; }

        public string Text { get; }

        public UnityWebRequest WebRequest { get; }

        public WebRequestErrorException(UnityWebRequest webRequest)
            : base($"{webRequest.method} {webRequest.url} failed: {webRequest.error}")
        {
            WebRequest = webRequest;
            StatusCode = webRequest.responseCode;
            Text = webRequest.downloadHandler?.text;
        }

        public override string ToString()
        {
            // A null or empty body leaves just the message; otherwise the body follows it after a
            // space.
            return string.IsNullOrEmpty(Text) ? Message : Message + " " + Text;
        }
    }
}
