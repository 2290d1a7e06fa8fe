/*
 * Sends GET and POST requests through UnityWebRequest on coroutines that this persistent object
 * runs, and hands each caller a ResponseData with the error text and the reply body once the
 * request ends. Both verbs add the parameters to the URL with BuildURL and then share Send, which
 * sets the timeout and headers, waits for the reply and calls back. Get also returns a WWW built
 * on the same request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TaldaRio.Extensions;
using UnityEngine;
using UnityEngine.Networking;

namespace TaldaRio
{
    public class HTTPClient : PersistentSingleton<HTTPClient, ReuseGameObject>
    {
        public class ResponseData
        {
            public ResponseData(string error, string data)
            {
                Error = error;
                Data = data;
            }

            public string Error { get; private set; }
            public string Data { get; private set; }

            public bool HasError { get { return !string.IsNullOrEmpty(Error); } }
            public bool HasData { get { return !string.IsNullOrEmpty(Data); } }

            public string DisplayError
            {
                // With error "HTTP 500" and body "fail", this gives "HTTP 500: fail"; with no body
                // it gives the error alone.
                get { return HasData ? string.Format("{0}: {1}", Error, Data) : Error; }
            }
        }

        // The request's WWW gives its raw reply (bytes, texture) to the callback's caller
        public WWW Get(string url, Action<ResponseData> callback, float timeout = 30f)
        {
            return Get(url, null, callback, timeout, null);
        }

        public WWW Get(string url, Dictionary<string, string> parameters, Action<ResponseData> callback, float timeout, Dictionary<string, string> headers = null)
        {
            var request = UnityWebRequest.Get(url.BuildURL(parameters));
            StartCoroutine(Send(request, callback, timeout, headers));
            return new WWW(request);
        }

        public void Post(string url, Action<ResponseData> callback, string data, Dictionary<string, string> headers, Dictionary<string, string> parameters, float timeout)
        {
            var request = new UnityWebRequest(url.BuildURL(parameters), UnityWebRequest.kHttpVerbPOST);
            // A null body is sent as an empty POST.
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data ?? string.Empty));
            request.downloadHandler = new DownloadHandlerBuffer();
            StartCoroutine(Send(request, callback, timeout, headers));
        }

        private IEnumerator Send(UnityWebRequest request, Action<ResponseData> callback, float timeout, Dictionary<string, string> headers)
        {
            // The request timeout is in whole seconds, so a fractional timeout rounds up: 2.5
            // becomes 3.
            request.timeout = (int)Math.Ceiling(timeout);
            if (headers != null)
            {
                foreach (var header in headers)
                    request.SetRequestHeader(header.Key, header.Value);
            }

            yield return request.SendWebRequest();

            // Error is set only on a network or HTTP failure, but the body is read in both cases,
            // so a failed HTTP reply still carries its body in Data.
            string error = request.isNetworkError || request.isHttpError ? request.error : null;
            string data = request.downloadHandler != null ? request.downloadHandler.text : null;

            if (callback != null)
                callback(new ResponseData(error, data));
            // Once the callback has read the raw reply (bytes, texture) from Get's WWW
            request.Dispose();
        }
    }
}
