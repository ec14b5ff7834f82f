/*
 * Sends one JSON request per call with UnityWebRequest and maps the outcome. The body is
 * serialized, the Authenticator's header is added when it can authenticate, and HTTP error
 * statuses become BackendException while other failures become BackendNetworkException. A
 * successful body is deserialized into T. Subclasses only choose the method, the path and the
 * body.
 */
using System.Net;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.Networking;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Persistence;

namespace VALROVIA.Backend
{
    /// <summary>
    /// A JSON client of the backend at <c>host</c>, authenticated by its <see cref="Authenticator"/>.
    /// </summary>
    public abstract class BackendService : IAuthenticable
    {
        private readonly string host;
        private readonly ISerializor<string> serializor;

        protected BackendService(string host, ISerializor<string> serializor)
        {
            this.host = host;
            this.serializor = serializor;
        }

        public IAuthenticator Authenticator { get; set; }

        protected async UniTask<T> Send<T>(string method, string path, object body, CancellationToken cancellationToken)
        {
            var headers = new Dictionary<string, string> { ["Accept"] = "application/json" };
            // Without an authenticator, or with one that can't authenticate yet, the request still
            // goes out, just without Authorization.
            if (Authenticator != null && Authenticator.CanAuthenticate)
                Authenticator.AuthenticateRequestHeaders(headers);

            // A null body gives no upload handler, so GETs carry no body or content type.
            var upload = body == null ? null : new UploadHandlerRaw(Encoding.UTF8.GetBytes(serializor.Serialize(body))) { contentType = "application/json" };
            // TrimEnd prevents a double slash: host "h/" plus "/claims" gives "h/claims". The
            // using statement disposes the request and its handlers.
            using var request = new UnityWebRequest(host.TrimEnd('/') + path, method, new DownloadHandlerBuffer(), upload);
            foreach (var header in headers)
                request.SetRequestHeader(header.Key, header.Value);

            try
            {
                // UniTask throws UnityWebRequestException on failure; cancellation throws
                // OperationCanceledException, which neither catch handles.
                await request.SendWebRequest().WithCancellation(cancellationToken);
            }
            catch (UnityWebRequestException e) when (e.Result == UnityWebRequest.Result.ProtocolError)
            {
                // ProtocolError means the server answered with an error status, so its code and
                // body text go into the exception.
                throw new BackendException((HttpStatusCode)e.ResponseCode, $"{method} {path}: {e.Error} {e.Text}");
            }
            catch (UnityWebRequestException e)
            {
                throw new BackendNetworkException($"{method} {path}: {e.Error}", e);
            }

            // Runs only on success; an empty body is handed to the serializor as it is.
            return serializor.Deserialize<T>(request.downloadHandler.text);
        }
    }
}
