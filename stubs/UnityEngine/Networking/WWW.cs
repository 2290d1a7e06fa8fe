// Stand-in for UnityEngine.WWW (Unity engine, deprecated web request): the request runs on System.Net.Http on another
// thread; a coroutine yields on it until isDone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		internal static readonly HttpClient http = new HttpClient();

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await http.SendAsync(request))
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync();
					Dictionary<string, string> headers = new Dictionary<string, string>();
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					m_Headers = headers;
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { m_Error = e.GetBaseException().Message; }
			m_Done = true;
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}
		public override bool keepWaiting { get { return !m_Done; } }
		public void Dispose() { }

	}
}
