// Stands in for the game's CDN (part of the game server stand-in): serves the files it is handed, path -> bytes,
// under HttpUrl/cdn, the static content server that the game host's global properties name; any other path is 404.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		private const string CDN_ROOT = "/cdn";
		private const string CDN_URL_PROP = "static_content_server_url";

		// Path under the CDN root ("avatars/7/1x/image.png") -> the file's bytes
		public readonly Dictionary<string, byte[]> CdnFiles = new Dictionary<string, byte[]>();

		// The CDN paths asked for, in order
		public readonly List<string> CdnRequests = new List<string>();

		private HttpResponse Cdn(string path)
		{
			byte[] bytes;
			if (!path.StartsWith(CDN_ROOT + "/"))
				return new HttpResponse(404, "", "text/plain");
			path = path.Substring(CDN_ROOT.Length + 1);
			CdnRequests.Add(path);
			return CdnFiles.TryGetValue(path, out bytes) ? new HttpResponse(200, bytes, "image/png") : new HttpResponse(404, "", "text/plain");
		}
	}
}
