// Stand-in for UnityEngine.Networking.UnityWebRequest and its handlers (Unity engine): the request runs on
// System.Net.Http on another thread; SendWebRequest's AsyncOperation is done when the reply has arrived.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data = new byte[0];
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Data); } }
		public bool isDone { get; internal set; }
		// As in the engine, a disposed handler's reply is gone
		public void Dispose() { m_Data = null; }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
		static readonly HttpClient http = new HttpClient();

		Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
		UnityWebRequestAsyncOperation operation;
		bool networkError;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get { return networkError; } }
		public bool isHttpError { get { return responseCode >= 400; } }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

		/// <summary>
		/// Unlike Unity, which throws InvalidOperationException when a request is sent twice, a
		/// second call here sends it again with a new operation.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
			if (uploadHandler != null && uploadHandler.data != null)
			{
				request.Content = new ByteArrayContent(uploadHandler.data);
				if (uploadHandler.contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
			}
			foreach (KeyValuePair<string, string> h in requestHeaders)
				if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
				{
					request.Content.Headers.Remove(h.Key);
					request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			Task.Run(() => Send(request));
			return operation;
		}

		async Task Send(HttpRequestMessage request)
		{
			// With timeout 0 Unity sets no limit, but HttpClient keeps its default 100-second
			// limit, which ends here as a network error "Request timeout".
			CancellationTokenSource cts = timeout > 0 ? new CancellationTokenSource(timeout * 1000) : new CancellationTokenSource();
			try
			{
				using (HttpResponseMessage response = await http.SendAsync(request, cts.Token))
				{
					byte[] data = await response.Content.ReadAsByteArrayAsync();
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					responseCode = (long)response.StatusCode;
					if (downloadHandler != null) { downloadHandler.m_Data = data; downloadHandler.isDone = true; }
					if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) { networkError = true; error = "Request timeout"; }
			catch (Exception e) { networkError = true; error = e.GetBaseException().Message; }
			operation.Complete();
		}

		// As in the engine, disposing a request disposes its download handler
		public void Dispose()
		{
			// Unity also disposes the upload handler and aborts a request in flight; here the send
			// goes on and may refill the handler.
			if (downloadHandler != null) downloadHandler.Dispose();
		}
	}
}
