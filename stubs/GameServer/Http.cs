// Stands in for the game's HTTP game host (part of the game server stand-in): what a route's handler gets and answers.
using System.Collections.Generic;

namespace GameServer
{
	public class HttpRequest
	{
		public string Method { get; internal set; }
		public string Path { get; internal set; }
		// The values of the route pattern's {name} segments.
		public Dictionary<string, string> PathValues { get; internal set; }
		public Dictionary<string, string> Query { get; internal set; }
		public Dictionary<string, string> Headers { get; internal set; }
		public string Body { get; internal set; }
	}

	public class HttpResponse
	{
		public HttpResponse(int status, string body, string contentType = "application/json; charset=utf-8")
		{
			Status = status;
			Body = body;
			ContentType = contentType;
		}

		public HttpResponse(int status, byte[] bytes, string contentType)
		{
			Status = status;
			Bytes = bytes;
			ContentType = contentType;
		}

		public int Status { get; private set; }
		public string Body { get; private set; }
		// A binary body, sent instead of Body
		public byte[] Bytes { get; private set; }
		public string ContentType { get; private set; }
	}
}
