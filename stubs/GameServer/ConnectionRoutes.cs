// Stands in for the game host's start-up and login endpoints (part of the game server stand-in): global properties,
// maintenance, the SmartFox configuration, and credentials for TalsaVik, Facebook, AccountKit and Google logins;
// and for the SmartFox zone's login (a session's talsavikToken as user name), its user variables and the lobby.
// It answers from the request and from the accounts and flags handed to it in Data.
using System;
using System.Collections.Generic;
using System.Security;
using Newtonsoft.Json;
using Sfs2X.Entities.Data;

namespace GameServer
{
	// The maker's account database and switches, as a test or a run hands them over (two servers may share one).
	public class ConnectionData
	{
		// TalsaVik accounts: user name -> password.
		public readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();
		// Platform logins that belong to an account (user name): Facebook token, AccountKit code, Google id token.
		public readonly Dictionary<string, string> FacebookTokens = new Dictionary<string, string>();
		public readonly Dictionary<string, string> AccountKitCodes = new Dictionary<string, string>();
		public readonly Dictionary<string, string> GoogleTokens = new Dictionary<string, string>();
		// Sessions handed out: talsavikToken -> user name.
		public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
		// Device properties: name -> value (a JSON value).
		public readonly Dictionary<string, object> GlobalProperties = new Dictionary<string, object>();
		// SmartFox servers ("host:port") the configuration may point to; the first unless the client's last one is listed.
		public readonly List<string> SfsServers = new List<string>();
		public bool Maintenance;
		public int MinDeviceGameVersion;
		// Refused SmartFox logins: banned user names, and the most users the zone takes (0: no limit).
		public readonly HashSet<string> Banned = new HashSet<string>();
		// User names the zone's login marks as admins.
		public readonly HashSet<string> Admins = new HashSet<string>();
		public int MaxUsers;
	}

	public partial class Server
	{
		public ConnectionData Data = new ConnectionData();

		// Credential error codes the client knows (TalsavikCredentials.ErrorCode).
		private const int INVALID_TOKEN = 1;
		private const int INVALID_USER_PASSWORD = 5;

		public const string LOBBY_ROOM = "Lobby";

		// SmartFox login refusals the client knows (ConnectionUI.NotifySFSLoginError).
		private const short BANNED = 4;
		private const short SERVER_FULL = 5;
		private const short ALREADY_LOGGED_IN = 6;

		// The zone as the game's lobby runs it: logins by session token (refused as Data says), the user variables
		// event after the login, and the lobby's requests (lobby.clientready puts the user in the lobby room).
		public void UseLobbyZone()
		{
			OnLogin = ZoneLogin;
			OnLoggedIn = user => PushEvent(user, "UserVariablesInitialized", new SFSObject());
			OnExtension = LobbyRequest;
		}

		private void AddConnectionRoutes()
		{

			Route("GET", "/facebook/game/{game}/deviceProperty/{device}", r =>
			{
				var list = new List<object>();
				foreach (var p in Data.GlobalProperties) list.Add(new Dictionary<string, object> { { "name", p.Key }, { "value", p.Value } });
				return Json(list);
			});
			Route("GET", "/home/game/{game}/maintenance", r => Json(new Dictionary<string, object> { { "maintenance", Data.Maintenance } }));
			Route("GET", "/facebook/game/{game}/sfsConfig.xml", r =>
			{
				if (Data.Maintenance)
					return new HttpResponse(200, "<SmartFoxConfig><maintenance>The game is under maintenance</maintenance></SmartFoxConfig>", "text/xml");
				string last;
				string server = r.Query.TryGetValue("lastServer", out last) && Data.SfsServers.Contains(last) ? last : (Data.SfsServers.Count > 0 ? Data.SfsServers[0] : "127.0.0.1:" + SfsPort);
				string[] hostPort = server.Split(':');
				return new HttpResponse(200, string.Format("<SmartFoxConfig><ip>{0}</ip><port>{1}</port><zone>{2}</zone></SmartFoxConfig>",
					SecurityElement.Escape(hostPort[0]), hostPort[1], SecurityElement.Escape(r.PathValues["game"])), "text/xml");
			});

			Route("GET", "/api/platform/status/{game}/{env}", r => Session(Query(r, "talsavikToken")));
			// The user name and password come in the body (JSON), never in the URL
			Route("POST", "/api/platform/login/{game}/{env}", r =>
			{
				var body = JsonConvert.DeserializeObject<Dictionary<string, string>>(r.Body) ?? new Dictionary<string, string>();
				string user, password, given;
				body.TryGetValue("username", out user);
				body.TryGetValue("password", out given);
				if (string.IsNullOrEmpty(user) || !Data.Accounts.TryGetValue(user, out password) || password != given)
					return Error(INVALID_USER_PASSWORD, "Invalid user or password");
				return NewSession(user);
			});
			Route("GET", "/api/platform/logout/{game}/{env}", r =>
			{
				string token = Query(r, "talsavikToken");
				if (token != null) Data.Tokens.Remove(token);
				return Json(new Dictionary<string, object>());
			});

			Route("GET", "/facebook/game/token/{token}/{expires}", r => PlatformLogin(Data.FacebookTokens, r));
			Route("GET", "/accountkit/game/token/{token}", r => PlatformLogin(Data.AccountKitCodes, r));
			Route("GET", "/gplus/game/token/{token}", r => PlatformLogin(Data.GoogleTokens, r));
		}

		// The session's account logs in (the user name is its talsavikToken); its data tells the least game version the zone takes.
		private ISFSObject ZoneLogin(SfsUser user, string password, ISFSObject loginParams)
		{
			string name;
			if (user.Name == null || !Data.Tokens.TryGetValue(user.Name, out name))
				throw new LoginRefused(2, "Invalid session");
			if (Data.Banned.Contains(name))
				throw new LoginRefused(BANNED, "Banned");
			if (users.Exists(u => u.Name == name))
				throw new LoginRefused(ALREADY_LOGGED_IN, "Already logged in");
			if (Data.MaxUsers > 0 && users.Count >= Data.MaxUsers)
				throw new LoginRefused(SERVER_FULL, "Server full");
			user.Name = name;
			var data = new SFSObject();
			data.PutInt("minDeviceGameVersion", Data.MinDeviceGameVersion);
			data.PutBool("isAdmin", Data.Admins.Contains(name));
			AddLobbyLoginData(name, data);
			return data;
		}

		// A platform login: the account its token belongs to; with a talsavikToken, the token is linked to that session's account.
		private HttpResponse PlatformLogin(Dictionary<string, string> logins, HttpRequest r)
		{
			string platformToken = r.PathValues["token"], user;
			string talsavikToken = Query(r, "talsavikToken");
			if (talsavikToken != null)
			{
				if (!Data.Tokens.TryGetValue(talsavikToken, out user))
					return Error(INVALID_TOKEN, "Invalid talsavikToken");
				logins[platformToken] = user;
			}
			if (!logins.TryGetValue(platformToken, out user))
				return Error(INVALID_TOKEN, "Unknown platform token");
			return NewSession(user);
		}

		private HttpResponse Session(string token)
		{
			string user;
			if (token == null || !Data.Tokens.TryGetValue(token, out user))
				return Error(INVALID_TOKEN, "Invalid talsavikToken");
			return Json(new Dictionary<string, object> { { "talsavikToken", token } });
		}

		private HttpResponse NewSession(string user)
		{
			string token = Guid.NewGuid().ToString("N");
			Data.Tokens[token] = user;
			return Json(new Dictionary<string, object> { { "talsavikToken", token } });
		}

		private static string Query(HttpRequest r, string key)
		{
			string value;
			return r.Query.TryGetValue(key, out value) && !string.IsNullOrEmpty(value) ? value : null;
		}

		private static HttpResponse Error(int code, string message)
		{
			return Json(new Dictionary<string, object> { { "errorCode", code }, { "errorMessage", message } });
		}

		private static HttpResponse Json(object body)
		{
			return new HttpResponse(200, JsonConvert.SerializeObject(body));
		}
	}
}
