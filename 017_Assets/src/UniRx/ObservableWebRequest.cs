/*
 * Turns a UnityWebRequest into an observable of its response text. Get and Post both hand the
 * request to Send, which runs the Fetch coroutine through Observable.FromCoroutine, so the request
 * is sent only once the observable is subscribed. Fetch applies the headers and timeout and polls
 * the operation each frame. It then either emits the text and completes, or fails with
 * WebRequestErrorException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.Networking;

namespace UniRx
{
    /// <summary>
    /// ObservableWWW for UnityWebRequest: emits the response text, or fails with a WebRequestErrorException.
    /// </summary>
    public static class ObservableWebRequest
    {
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Send(UnityWebRequest.Get(url), headers, progress, null);
        }

        public static IObservable<string> Post(UnityWebRequest request, Dictionary<string, string> headers = null,
            IProgress<float> progress = null, int? timeout = null)
        {
            return Send(request, headers, progress, timeout);
        }

        private static IObservable<string> Send(UnityWebRequest request, Dictionary<string, string> headers,
            IProgress<float> progress, int? timeout)
        {
            // FromCoroutine supplies the observer and a token that is cancelled when the
            // subscription is disposed.
            return Observable.FromCoroutine<string>((observer, cancellation) =>
                Fetch(request, headers, timeout, observer, progress, cancellation));
        }

        private static IEnumerator Fetch(UnityWebRequest request, Dictionary<string, string> headers, int? timeout,
            IObserver<string> observer, IProgress<float> progress, CancellationToken cancellation)
        {
            // Headers go on before SendWebRequest, because Unity rejects header changes once a
            // request has been sent.
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }

            if (timeout.HasValue)
            {
                // UnityWebRequest.timeout is in seconds.
                request.timeout = timeout.Value;
            }

            var operation = request.SendWebRequest();
            // Waits one frame per pass, and stops early on cancellation so the abort below runs
            // without waiting for the response.
            while (!operation.isDone && !cancellation.IsCancellationRequested)
            {
                yield return null;
            }

            // A cancelled request is aborted and ends without any call on the observer.
            if (cancellation.IsCancellationRequested)
            {
                request.Abort();
                yield break;
            }

            if (request.result != UnityWebRequest.Result.Success)
            {
                observer.OnError(new WebRequestErrorException(request));
                yield break;
            }

            // Progress is reported only once, as 1, and only on success.
            progress?.Report(1f);
            var text = request.downloadHandler?.text;
            // The text is read before Dispose, which releases the download handler.
            request.Dispose();
            observer.OnNext(text);
            observer.OnCompleted();
        }
    }
}
