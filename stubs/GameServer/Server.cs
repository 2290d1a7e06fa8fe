// Stands in for the game's servers (the HTTP game host and the SmartFoxServer zone), on 127.0.0.1 only.
// It answers from the requests and from the data and handlers that a test or a run hands to it; no game rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public partial class Server
	{
		private class RouteEntry
		{
			public string Method;
			public string[] Pattern;
			public Func<HttpRequest, HttpResponse> Handler;
		}

		// Handlers (HTTP and SmartFox) run one at a time under this lock.
		private readonly object sync = new object();
		private readonly List<RouteEntry> routes = new List<RouteEntry>();
		private HttpListener http;

		public Server(int httpPort = 0, int sfsPort = 0)
		{
			HttpPort = httpPort;
			SfsPort = sfsPort;
			AddUserConfigRoutes();
			AddConnectionRoutes();
			AddOtherGamesRoutes();
		}

		public int HttpPort { get; private set; }
		public int SfsPort { get; private set; }
		public string HttpUrl { get { return "http://127.0.0.1:" + HttpPort; } }

		public void Start()
		{
			if (HttpPort == 0) HttpPort = FreePort();
			http = new HttpListener();
			http.Prefixes.Add(HttpUrl + "/");
			http.Start();
			Data.GlobalProperties[CDN_URL_PROP] = HttpUrl + CDN_ROOT;
			StartThread(HttpLoop);
			StartSfs();
		}

		public void Stop()
		{
			http.Close();
			StopSfs();
		}

		// Adds an endpoint; {name} segments of the pattern match any one segment (HttpRequest.PathValues).
		public void Route(string method, string pathPattern, Func<HttpRequest, HttpResponse> handler)
		{
			lock (sync) routes.Add(new RouteEntry { Method = method, Pattern = pathPattern.Trim('/').Split('/'), Handler = handler });
		}

		private static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		private static void StartThread(ThreadStart loop)
		{
			var thread = new Thread(loop);
			thread.IsBackground = true;
			thread.Start();
		}

		private void HttpLoop()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = http.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				HttpResponse res = Answer(ctx.Request);
				byte[] body = res.Bytes ?? Encoding.UTF8.GetBytes(res.Body ?? "");
				try
				{
					ctx.Response.StatusCode = res.Status;
					ctx.Response.ContentType = res.ContentType;
					ctx.Response.ContentLength64 = body.Length;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private HttpResponse Answer(HttpListenerRequest r)
		{
			var req = new HttpRequest
			{
				Method = r.HttpMethod,
				Path = r.Url.AbsolutePath,
				Query = new Dictionary<string, string>(),
				Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
				Body = new StreamReader(r.InputStream, r.ContentEncoding).ReadToEnd()
			};
			foreach (string key in r.QueryString.AllKeys) if (key != null) req.Query[key] = r.QueryString[key];
			foreach (string key in r.Headers.AllKeys) req.Headers[key] = r.Headers[key];
			string[] segments = Uri.UnescapeDataString(req.Path).Trim('/').Split('/');
			lock (sync)
			{
				foreach (RouteEntry route in routes)
				{
					req.PathValues = Match(route.Pattern, segments);
					if (req.PathValues == null || !string.Equals(route.Method, req.Method, StringComparison.OrdinalIgnoreCase)) continue;
					try
					{
						return route.Handler(req);
					}
					catch (Exception e)
					{
						return new HttpResponse(500, e.Message, "text/plain");
					}
				}
				return Cdn(req.Path);
			}
		}

		private static Dictionary<string, string> Match(string[] pattern, string[] segments)
		{
			if (pattern.Length != segments.Length) return null;
			var values = new Dictionary<string, string>();
			for (int i = 0; i < pattern.Length; i++)
			{
				if (pattern[i].StartsWith("{") && pattern[i].EndsWith("}")) values[pattern[i].Substring(1, pattern[i].Length - 2)] = segments[i];
				else if (pattern[i] != segments[i]) return null;
			}
			return values;
		}
	}
}
