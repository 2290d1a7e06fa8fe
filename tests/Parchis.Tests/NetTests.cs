/*
 * Checks the REST and HTTP clients and the SmartFox game client against the test server, without
 * any scene. The constructor adds GET and POST routes that record each request and echo the
 * method, id and body, or answer 500 for the id "bad". It also creates GameController and
 * GameClient with the token "tok en", whose space is decoded back on the server side. Run turns a
 * call with success and error callbacks into one string, prefixed with "ok:" or "error:", once
 * either callback has fired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using UnityEngine;
using Xunit;

public class NetTests : GameHostTests
{
	/// <summary>
	/// Subscribes through its RegisterServerCommands override and collects whole commands;
	/// ExtensionNode below collects only the params object of the same "p.s" push.
	/// </summary>
	private class EventNode : Node
	{
		public List<ServerCommand> Commands = new List<ServerCommand>();
		protected override void RegisterServerCommands() { SubscribeToServerEvent("p.s", Commands.Add); }
	}

	private class ExtensionNode : Node
	{
		public List<ISFSObject> Params = new List<ISFSObject>();
		protected override void RegisterServerCommands() { SubscribeToServerExtension("p.s", Params.Add); }
	}

	/// <summary>
	/// Every request that reaches the echo routes, in arrival order; requests to unrouted paths are
	/// not recorded.
	/// </summary>
	private readonly List<HttpRequest> requests = new List<HttpRequest>();

	// /api/items/{id} routes on the stand-in record each request and echo it back ("bad" answers an HTTP error);
	// GameController and GameClient set up for its host with the player's token.
	public NetTests()
	{
		Func<HttpRequest, HttpResponse> echo = r =>
		{
			requests.Add(r);
			// A GET has an empty body, so item 7 echoes as "GET 7 " with a trailing space.
			return r.PathValues["id"] == "bad" ? new HttpResponse(500, "{\"error\":\"bad item\"}") : new HttpResponse(200, r.Method + " " + r.PathValues["id"] + " " + r.Body);
		};
		server.Route("GET", "/api/items/{id}", echo);
		server.Route("POST", "/api/items/{id}", echo);
		new GameObject("GameController").AddComponent<GameController>();
		new GameObject("GameClient").AddComponent<GameClient>().TalsavikToken = "tok en";
	}

	private static string Run(Action<Action<string>, Action<string>> call)
	{
		string result = null;
		// Whichever callback fires first sets the result; the wait ends at that point.
		call(ok => result = "ok:" + ok, err => result = "error:" + err);
		Assert.True(Engine.RunUntil(() => result != null));
		return result;
	}

	[Fact]
	public void RestReachesTheApiWithTheTokenInTheQueryAndJsonAcceptAndPutAndDeleteOverridePost()
	{
		var rest = RESTClient.Instance;
		// The page query parameter is kept, and the token is added to the query beside it.
		Assert.Equal("ok:GET 7 ", Run((ok, err) => rest.Get("/items/7", new Dictionary<string, string> { { "page", "2" } }, ok, err)));
		Assert.Equal("ok:POST 7 {\"a\":1}", Run((ok, err) => rest.Post("/items/7", ok, err, "{\"a\":1}")));
		// Put and Delete arrive as POST requests, with the real method in X-HTTP-Method-Override;
		// their body arrives as a single NUL character.
		Assert.Equal("ok:POST 1 \0", Run((ok, err) => rest.Put("/items/1", ok, err)));
		Assert.Equal("ok:POST 2 \0", Run((ok, err) => rest.Delete("/items/2", ok, err)));

		Assert.Equal(new Dictionary<string, string> { { "page", "2" }, { "talsavikToken", "tok en" } }, requests[0].Query);
		Assert.All(requests.Skip(1), r => Assert.Equal(new Dictionary<string, string> { { "talsavikToken", "tok en" } }, r.Query));
		Assert.All(requests, r => Assert.Equal("application/json;charset=utf-8", r.Headers["Accept"]));
		// The token travels only in the query, never as a header.
		Assert.All(requests, r => Assert.False(r.Headers.ContainsKey("talsavikToken")));
		Assert.Equal("PUT", requests[2].Headers["X-HTTP-Method-Override"]);
		Assert.Equal("DELETE", requests[3].Headers["X-HTTP-Method-Override"]);

		// Get's WWW holds the raw reply for the callback
		WWW www = null;
		string text = null;
		// The callback reads www after Get has returned, because the reply comes on a later frame.
		www = HTTPClient.Instance.Get(server.HttpUrl + "/api/items/9", r => text = www.text);
		Assert.True(Engine.RunUntil(() => text != null));
		Assert.Equal("GET 9 ", text);
	}

	[Fact]
	public void RestHandsTheErrorBodyOrElseTheErrorToOnErrorAndWithoutTokenSendsNothing()
	{
		// An HTTP error with a body passes that body to the error callback; the 404 for an
		// unrouted path passes its status line.
		Assert.Equal("error:{\"error\":\"bad item\"}", Run((ok, err) => RESTClient.Instance.Get("/items/bad", ok, err)));
		Assert.Equal("error:HTTP/1.1 404 Not Found", Run((ok, err) => RESTClient.Instance.Get("/nowhere", ok, err)));

		// Without a token, both calls fail with EMPTY_TOKEN. After 30 frames the only recorded
		// request is still the earlier "bad" GET, which shows that nothing was sent.
		GameClient.Instance.TalsavikToken = null;
		Assert.Equal("error:EMPTY_TOKEN", Run((ok, err) => RESTClient.Instance.Get("/items/1", ok, err)));
		Assert.Equal("error:EMPTY_TOKEN", Run((ok, err) => RESTClient.Instance.Post("/items/1", ok, err, "{}")));
		Engine.Frames(30);
		Assert.Single(requests);
	}

	[Fact]
	public void GameClientLogsInJoinsItsRoomAndHandsPushedCommandsToSubscribedNodes()
	{
		// Joining a room right after login is what makes IsInRoom true.
		server.OnLoggedIn = user => server.JoinRoom(user, "lobby");
		var client = GameClient.Instance;
		client.Host = "127.0.0.1";
		client.Port = server.SfsPort;
		client.Zone = "Parchis";
		// Unity starts new components on the next frame, so the client gets that frame before it
		// is used.
		Engine.Frame();
		client.Connect();
		Assert.True(Engine.RunUntil(() => client.IsConnected));
		Assert.True(client.SendLogin());
		Assert.True(Engine.RunUntil(() => client.IsInRoom));
		Assert.True(client.IsLoggedIn);
		var user = Assert.Single(server.Users);
		Assert.Equal("Parchis", user.Zone);

		var eventNode = new GameObject("EventNode").AddComponent<EventNode>();
		var extensionNode = new GameObject("ExtensionNode").AddComponent<ExtensionNode>();
		int pushes = 0;
		// This listener counts pushes and signals that dispatch has happened; the nodes are
		// checked afterwards.
		client.RegisterServerListener(this, "p.s", cmd => pushes++);
		var step = new SFSObject();
		step.PutInt("step", 4);
		server.Push(user, "p.s", step);
		Assert.True(Engine.RunUntil(() => pushes == 1));

		Assert.Equal("p.s", eventNode.Commands[0].Name);
		Assert.Equal(4, ((ISFSObject)eventNode.Commands[0].SmartFoxEvent.Params["params"]).GetInt("step"));
		Assert.Equal(4, extensionNode.Params[0].GetInt("step"));

		// After the extension node is unsubscribed and the event node is destroyed, a second push
		// reaches only the listener, and each node keeps its single entry.
		client.UnregisterServerListener(extensionNode, "p.s");
		// Destroy takes effect at the end of the frame, hence the frame before the next push.
		UnityEngine.Object.Destroy(eventNode.gameObject);
		Engine.Frame();
		server.Push(user, "p.s", step);
		Assert.True(Engine.RunUntil(() => pushes == 2));
		Assert.Single(eventNode.Commands);
		Assert.Single(extensionNode.Params);
	}
}
