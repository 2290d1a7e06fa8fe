/*
 * Wraps the shared HTTPClient with calls to the game host's /api endpoints, adding the token from
 * the game client as the talsavikToken parameter and a JSON Accept header to each request. Get
 * sends a GET. Post, Put and Delete all go through Post, and Put and Delete mark their intent with
 * an X-HTTP-Method-Override header. When the token is empty, nothing is sent and onError receives
 * "EMPTY_TOKEN". An error response passes its body to onError, or the error text when there is no
 * body.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TaldaRio
{
    public class RESTClient : PersistentSingleton<RESTClient, ReuseGameObject>
    {
        private HTTPClient client { get { return HTTPClient.Instance; } }

        /// <summary>
        /// No separator is inserted. For extraUrl "/user/config" the result is GameHost followed by
        /// "/api/user/config", so extraUrl must start with "/".
        /// </summary>
        private string GetApiUrl(string extraUrl)
        {
            var sb = new StringBuilder();
            sb.Append(GameController.Instance.GameHost);
            sb.Append("/api");
            sb.Append(extraUrl);
            return sb.ToString();
        }

        private string GetPSToken()
        {
            return GameController.Instance.Client.TalsavikToken;
        }

        /// <summary>
        /// Passes a new empty parameter dictionary, so the token is added to a dictionary the
        /// caller never sees.
        /// </summary>
        public virtual void Get(string extraUrl, Action<string> onSuccess, Action<string> onError)
        {
            Get(extraUrl, new Dictionary<string, string>(), onSuccess, onError);
        }

        /// <summary>
        /// extraParams must be non-null and must not already hold talsavikToken, because the token
        /// is added with Dictionary.Add, which throws on a duplicate key. The caller's dictionary
        /// is modified.
        /// </summary>
        public virtual void Get(string extraUrl, Dictionary<string, string> extraParams, Action<string> onSuccess, Action<string> onError)
        {
            var psToken = GetPSToken();

            // The request is abandoned before any HTTP call, and onError is optional.
            if (string.IsNullOrEmpty(psToken))
            {
                UnityEngine.Debug.LogError("EMPTY TOKEN");

                if (onError != null)
                    onError("EMPTY_TOKEN");

                return;
            }

            var headers = new Dictionary<string, string>
            {
                {"Accept", "application/json;charset=utf-8"}
            };

            extraParams.Add("talsavikToken", psToken);

            var fullUrl = GetApiUrl(extraUrl);
            client.Get(fullUrl, extraParams, response =>
            {
                if (response.HasError)
                {
                    if (onError != null)
                        onError(response.HasData ? response.Data : response.Error);
                }
                else
                {
                    // onSuccess is called without a null check, so callers must supply it.
                    onSuccess(response.Data);
                }
            }, 30f, headers);

        }

        /// <summary>
        /// Passes new empty header and parameter dictionaries, so nothing the caller owns is
        /// modified.
        /// </summary>
        public virtual void Post(
            string extraUrl,
            Action<string> onSuccess,
            Action<string> onError, string data = null)
        {
            var empty = new Dictionary<string, string>();
            Post(extraUrl, empty, new Dictionary<string, string>(), onSuccess, onError, data);
        }


        /// <summary>
        /// Unlike Get, a null header or extraParams is replaced with an empty dictionary.
        /// Dictionaries that are passed in are modified and must not already hold talsavikToken or
        /// Accept.
        /// </summary>
        public virtual void Post(
            string extraUrl,
            Dictionary<string, string> header,
            Dictionary<string, string> extraParams,
            Action<string> onSuccess,
            Action<string> onError, string data = null)
        {
            var psToken = GetPSToken();
            if (string.IsNullOrEmpty(psToken))
            {
                UnityEngine.Debug.LogError("EMPTY TOKEN");
                if (onError != null) onError("EMPTY_TOKEN");
                return;
            }

            if(extraParams == null)
                extraParams = new Dictionary<string, string>();

            extraParams.Add("talsavikToken", psToken);

            if (header == null)
                header = new Dictionary<string, string>();

            header.Add("Accept", "application/json;charset=utf-8");


            var fullUrl = GetApiUrl(extraUrl);
            // A null body is sent as a one-character string containing a NUL character, not as
            // null.
            client.Post(fullUrl, response =>
            {
                if (response.HasError)
                {
                    if (onError != null)
                        onError(response.HasData ? response.Data : response.Error);
                }
                else
                {
                    onSuccess(response.Data);
                }
            }, (data != null ? data : "\0"), header, extraParams, 60f);
        }

        /// <summary>
        /// Passes new dictionaries, so the override header is added to one the caller never sees.
        /// </summary>
        public virtual void Put(
            string extraUrl,
            Action<string> onSuccess,
            Action<string> onError)
        {
            var empty = new Dictionary<string, string>();
            Put(extraUrl, empty, new Dictionary<string, string>(), onSuccess, onError);
        }

        /// <summary>
        /// headers must be non-null and must not already hold the override header. The request goes
        /// out as a Post with no body, and the override header is the only thing that sets it
        /// apart.
        /// </summary>
        public virtual void Put(string extraUrl, Dictionary<string, string> headers, Dictionary<string, string> extraParams, Action<string> onSuccess, Action<string> onError)
        {
            // * It's okay to find the HTTP extensions, no one says that it has to be RESTful *
            headers.Add("X-HTTP-Method-Override", "PUT");

            Post(extraUrl, headers, extraParams, onSuccess, onError);
        }

        /// <summary>
        /// Passes new dictionaries, as the Put overload does.
        /// </summary>
        public virtual void Delete(
            string extraUrl,
            Action<string> onSuccess,
            Action<string> onError)
        {
            var empty = new Dictionary<string, string>();
            Delete(extraUrl, empty, new Dictionary<string, string>(), onSuccess, onError);
        }

        /// <summary>
        /// Same rules as Put: headers must be non-null, and the call becomes a Post with no body
        /// that carries the override header.
        /// </summary>
        public virtual void Delete(
            string extraUrl,
            Dictionary<string, string> headers,
            Dictionary<string, string> extraParams,
            Action<string> onSuccess,
            Action<string> onError)
        {
            // * It's okay to find the HTTP extensions, no one says that it has to be RESTful *
            headers.Add("X-HTTP-Method-Override", "DELETE");

            Post(extraUrl, headers, extraParams, onSuccess, onError);
        }
    }
}
