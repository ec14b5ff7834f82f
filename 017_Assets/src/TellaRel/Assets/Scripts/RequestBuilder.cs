/*
 * Builds and configures UnityWebRequest objects through chainable extension methods. BuildRequest
 * creates a request with a buffer download handler and a timeout. The Append methods set the
 * upload body and content type, and the Expect methods replace the download handler to suit the
 * response. DeserializeJsonResponse parses the buffered text with JsonUtility, and each extension
 * returns the same request so calls chain before sending.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public static class RequestBuilder
{
    /// <summary>
    /// The timeout is in seconds, and the buffer handler set here is what lets
    /// DeserializeJsonResponse read text until an Expect method replaces it.
    /// </summary>
    public static UnityWebRequest BuildRequest(string method, string url, int timeout = 10)
    {
        return new UnityWebRequest()
        {
            method = method,
            url = url,
            timeout = timeout,
            downloadHandler = new DownloadHandlerBuffer()
        };
    }

    /// <summary>
    /// Drops the download handler and starts the send without keeping the returned operation, so
    /// the caller cannot see completion or errors.
    /// </summary>
    public static void SendAndForget(this UnityWebRequest request)
    {
        request
        .ExpectNoResponse()
        .SendWebRequest();
    }

    /// <summary>
    /// The form's encoded bytes are sent unchanged under a URL-encoded content type.
    /// </summary>
    public static UnityWebRequest AppendFormData(this UnityWebRequest request, WWWForm form)
    {
        request.uploadHandler = new UploadHandlerRaw(form.data)
        {
            contentType = "application/x-www-form-urlencoded"
        };

        return request;
    }

    public static UnityWebRequest AppendJson(this UnityWebRequest request, string json)
    {        
        // The JSON string is encoded as UTF-8 bytes for the body.
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json))
        {
            contentType = "application/json"
        };

        return request;
    }

    /// <summary>
    /// A null or empty mimetype falls back to application/octet-stream, and the same rule applies
    /// in AppendFile.
    /// </summary>
    public static UnityWebRequest AppendBytes(this UnityWebRequest request, byte[] file, string mimetype = "")
    {
        request.uploadHandler = new UploadHandlerRaw(file)
        {
            contentType = String.IsNullOrEmpty(mimetype) ? "application/octet-stream" : mimetype
        };

        return request;
    }

    public static UnityWebRequest AppendFile(this UnityWebRequest request, string filePath, string mimetype = "")
    {
        // Streams the body from the file at filePath instead of holding it in memory.
        request.uploadHandler = new UploadHandlerFile(filePath)
        {
            contentType = String.IsNullOrEmpty(mimetype) ? "application/octet-stream" : mimetype
        };

        return request;
    }

    public static UnityWebRequest ExpectFileResponse(this UnityWebRequest request, string targetFilePath)
    {
        // The response is written to targetFilePath instead of being buffered, so
        // downloadHandler.text is not available.
        request.downloadHandler = new DownloadHandlerFile(targetFilePath);

        return request;
    }
    
    public static UnityWebRequest ExpectImageResponse(this UnityWebRequest request, bool readable = true)
    {
        // With readable true, the downloaded texture's pixel data stays readable by scripts.
        request.downloadHandler = new DownloadHandlerTexture(readable);

        return request;
    }
    
    /// <summary>
    /// The clip handler takes its own url argument, separate from request.url.
    /// </summary>
    public static UnityWebRequest ExpectAudioResponse(this UnityWebRequest request, string url, AudioType audioType)
    {
        request.downloadHandler = new DownloadHandlerAudioClip(url, audioType);

        return request;
    }

    /// <summary>
    /// All asset bundle overloads pass request.url, so the url must be set before they are called;
    /// the version, cached bundle or hash overloads identify the cache entry.
    /// </summary>
    public static UnityWebRequest ExpectAssetBundleResponse(this UnityWebRequest request, uint crc = 0)
    {
        request.downloadHandler = new DownloadHandlerAssetBundle(request.url, crc);

        return request;
    }
    
    public static UnityWebRequest ExpectAssetBundleResponse(this UnityWebRequest request, uint version, uint crc = 0)
    {
        request.downloadHandler = new DownloadHandlerAssetBundle(request.url, version, crc);

        return request;
    }

    public static UnityWebRequest ExpectAssetBundleResponse(this UnityWebRequest request, CachedAssetBundle cachedBundle, uint crc = 0)
    {
        request.downloadHandler = new DownloadHandlerAssetBundle(request.url, cachedBundle, crc);

        return request;
    }

    public static UnityWebRequest ExpectAssetBundleResponse(this UnityWebRequest request, Hash128 hash, uint crc = 0)
    {
        request.downloadHandler = new DownloadHandlerAssetBundle(request.url, hash, crc);

        return request;
    }

    public static UnityWebRequest ExpectCustomResponse(this UnityWebRequest request, DownloadHandlerScript downloadHandler)
    {
        request.downloadHandler = downloadHandler;

        return request;
    }

    /// <summary>
    /// With no download handler the response body is discarded, and downloadHandler.text cannot be
    /// read.
    /// </summary>
    public static UnityWebRequest ExpectNoResponse(this UnityWebRequest request)
    {
        request.downloadHandler = null;

        return request;
    }

    /// <summary>
    /// Requires an attached handler that exposes text, such as BuildRequest's buffer; after
    /// ExpectNoResponse this throws on the null handler.
    /// </summary>
    public static T DeserializeJsonResponse<T>(this UnityWebRequest request)
    {
        var jsonResponse = request.downloadHandler.text;

        return JsonUtility.FromJson<T>(jsonResponse);
    }
}
