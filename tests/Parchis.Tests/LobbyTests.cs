/*
 * Drives the lobby through the test server with ana's saved user name and password; each test
 * starts from the entry scene and runs the engine until a condition holds. The constructor puts
 * the server in the lobby zone, saves ana's credentials and points the game scene setting at
 * "TestScene", so a room join lands on a view with no game table. Dispose undoes that setting and
 * stops the second server that only the create-game test starts. LogIn brings other players in
 * through SmartFox clients of their own, and Row builds the arrays the server sends for friend and
 * ranking lists.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using TaldaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The lobby: the travel after Ready, the counts online, welcome, server pushes, ranking, create game and rate.
public class LobbyTests : GameHostTests
{
	/// <summary>
	/// Read at construction, before the constructor overwrites the shared ProjectSettings instance,
	/// so Dispose can put the real scene name back for later tests.
	/// </summary>
	private readonly string gameSceneName = ProjectSettings.GetInstance().SceneSettings.GameSceneName;
	/// <summary>
	/// Second server, created only by the create-game test; it stays null otherwise, which is why
	/// Dispose checks it.
	/// </summary>
	private Server other;

	public LobbyTests()
	{
		server.UseLobbyZone();
		server.Data.Accounts["ana"] = "secret";
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
		// The game scene comes with the game table; a room join travels to the view the settings name
		ProjectSettings.GetInstance().SceneSettings.GameSceneName = "TestScene";
	}

	public override void Dispose()
	{
		// Restored before the base teardown resets the settings cache, so the next test reads the
		// real game scene name again.
		ProjectSettings.GetInstance().SceneSettings.GameSceneName = gameSceneName;
		base.Dispose();
		// Stopped after the main server; skipped when the test never created it.
		if (other != null)
			other.Stop();
	}

	/// <summary>
	/// Unlike the base version, this one waits only for Ready and not for the user prefs, and it
	/// checks that the active Unity scene is "LobbyScene" before the cast.
	/// </summary>
	private static BaseLobbyScene StartInLobby()
	{
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
		Assert.Equal("LobbyScene", SceneManager.GetActiveScene().name);
		return (BaseLobbyScene)GameController.GetCurrentScene();
	}

	/// <summary>
	/// Returns null while no such popup exists, so the tests use it both to wait for a popup to
	/// open and to check that one has gone.
	/// </summary>
	private static T Open<T>() where T : Popup
	{
		return Object.FindObjectOfType<T>();
	}

	private static string Text(Node node, string label)
	{
		return node.GetChildLabel(label).text;
	}

	/// <summary>
	/// Both conditions are needed so that a wait does not end while the traveler is still busy with
	/// the new scene.
	/// </summary>
	private static bool InGameScene()
	{
		return SceneManager.GetActiveScene().name == "TestScene" && !Traveler.IsTraveling;
	}

	// Another player, logged in through a SmartFox client of its own; its extension responses go to events
	private SmartFox LogIn(Server at, string name, List<BaseEvent> events)
	{
		// The server maps the token "token-<name>" to the name, so the login below, which sends
		// that token as the user name with an empty password, authenticates as that player.
		at.Data.Tokens["token-" + name] = name;
		var sfs = new SmartFox();
		// The login can only be sent once the connection event has arrived.
		sfs.AddEventListener(SFSEvent.CONNECTION, e => sfs.Send(new LoginRequest("token-" + name, "", "parchis")));
		// Every extension response to this client is appended to the caller's list, in arrival
		// order.
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, events.Add);
		sfs.Connect("127.0.0.1", at.SfsPort);
		// SmartFox dispatches its events only from ProcessEvents, so the wait pumps the client on
		// each check until the server knows the user.
		Assert.True(Engine.RunUntil(() => { sfs.ProcessEvents(); return at.GetUser(name) != null; }));
		return sfs;
	}

	// A friend or ranking row as the server lists it
	private static SFSArray Row(long id, string nick, bool online, string server, bool? inGame)
	{
		// Field order: id, nick, nick in upper case, online flag, the fixed values 7, 1200 and
		// 34000, "fb" plus the id, and the server address. For example, Row(1, "bea", true, null,
		// null) has nine elements.
		var row = new SFSArray();
		row.AddLong(id);
		row.AddUtfString(nick);
		// The name labels in the ranking and create-game lists show this upper-case field, which
		// is why the tests expect "BEA".
		row.AddUtfString(nick.ToUpper());
		row.AddBool(online);
		row.AddInt(7);
		row.AddLong(1200);
		row.AddLong(34000);
		row.AddUtfString("fb" + id);
		row.AddUtfString(server);
		// The room object with its "g" flag is added only when inGame has a value, so friends who
		// are not in a room send one element fewer.
		if (inGame.HasValue)
		{
			var room = new SFSObject();
			room.PutBool("g", inGame.Value);
			row.AddSFSObject(room);
		}
		return row;
	}

	[Fact]
	public void AfterReadyTheLobbyShowsPlayersAndGamesOnlineAndFollowsThePong()
	{
		BaseLobbyScene lobby = StartInLobby();
		// With ana alone, the players online settle on "1" and the games on "0"; the wait covers
		// the labels filling after entry.
		Assert.True(Engine.RunUntil(() => Text(lobby, "LabelNumPlayers") == "1"));
		Assert.Equal("0", Text(lobby, "LabelNumGames"));
		// The lobby's shouter has said exactly one thing on entry: the welcome key.
		Assert.Equal(new[] { CommonShouterKeys.Welcome }, lobby.GetComponent<Shouter>().Said);

		LogIn(server, "bea", new List<BaseEvent>());
		server.JoinRoom(server.GetUser("bea"), "game-bea", true);
		// The counts change on ana's screen only through this pong push. Bea in her game room
		// brings the counts to 2 players and 1 game.
		server.PushLobbyPong(server.GetUser("ana"));
		Assert.True(Engine.RunUntil(() => Text(lobby, "LabelNumPlayers") == "2"));
		Assert.Equal("1", Text(lobby, "LabelNumGames"));
	}

	[Fact]
	public void ANewPlayerIsWelcomedWithCoinsAndLobbyUsersAndPlayNowAsksForTheLastMode()
	{
		// Ana is listed as new with 5000 starting coins, so the lobby opens the welcome popup with
		// that amount.
		server.Lobby.NewPlayers.Add("ana");
		server.Lobby.InitialCoins = 5000;
		for (int i = 0; i < 5; i++)
		{
			var user = new SFSArray();
			user.AddLong(i);
			user.AddUtfString("user" + i);
			// The four zeros fill positions 2 to 5, so the amount lands at position 6, followed by
			// a 0 and the currency type.
			for (int k = 2; k < 6; k++)
				user.AddInt(0);
			user.AddLong(1000 * i);
			user.AddInt(0);
			user.AddInt((int)CurrencyType.Credits);
			server.Lobby.Users.AddSFSArray(user);
		}
		// With last mode 1 saved, Play Now asks for a game in that mode; the server records it as
		// mode "fast" without pairs.
		PlayerPrefs.SetInt("game.creategame.lastmode", 1);
		StartInLobby();
		Assert.True(Engine.RunUntil(() => Open<PopupWelcome>() != null));
		PopupWelcome welcome = Open<PopupWelcome>();
		Assert.Equal(Locales.Instance.Get("PopupWelcome.subtitle", 5000), Text(welcome, "LabelCoins"));
		// By the time the welcome popup is open, the client no longer reports a new player.
		Assert.False(GameClient.Instance.IsNewPlayer);
		var rows = welcome.GetAllChildrenWidget<WelcomeFriendWidget>(welcome.GetChildGameObject("Friends"));
		// The rows exist before their labels are filled, hence the wait. Row 4 is user4 with 1000
		// * 4 = 4000, shown in the current culture's "N0" format.
		Assert.True(Engine.RunUntil(() => Text(rows[4], "LabelName") == "user4"));
		Assert.Equal(4000L.ToString("N0"), Text(rows[4], "LabelAmount"));
		Assert.Equal("credits", rows[4].GetChildSprite("SpriteCurrency").CurrentSprite.name);

		welcome.GetChildButton("ButtonPlayNow").OnTouched(null);
		Assert.True(Engine.RunUntil(InGameScene));
		Assert.Equal("fast", server.GetUser("ana").Room.Settings.GetUtfString("mode"));
		Assert.False(server.GetUser("ana").Room.Settings.GetBool("pairs"));
	}

	[Fact]
	public void LobbyWindowInvitationsAndRankingFromTheServer()
	{
		StartInLobby();
		SfsUser ana = server.GetUser("ana");
		var window = new SFSObject();
		// A "lobby.window" push: "t" gives the kind and "x" gives the text lines; the first line
		// appears in the system popup's label.
		window.PutUtfString("t", "info");
		window.PutUtfStringArray("x", new[] { "Tournament at eight" });
		server.Push(ana, "lobby.window", window);
		Assert.True(Engine.RunUntil(() => Open<PopupSystem>() != null));
		Assert.Equal("Tournament at eight", Text(Open<PopupSystem>(), "LabelText"));
		Open<PopupSystem>().Close();

		// The ranking: a row per player; without rows the ranking is out of service
		server.Lobby.Ranking = new SFSArray();
		server.Lobby.Ranking.AddSFSArray(Row(1, "bea", true, null, null));
		server.Lobby.Ranking.AddSFSArray(Row(2, "cid", false, null, null));
		server.Lobby.Ranking.AddSFSArray(Row(3, "dan", false, null, null));
		server.Lobby.Ranking.AddSFSArray(Row(4, "eva", false, null, null));
		GameClient.Instance.RequestRanking();
		Assert.True(Engine.RunUntil(() => Open<PopupRanking>() != null));
		var ranked = Open<PopupRanking>().GetComponentsInChildren<RankingPlayerWidget>();
		Assert.Equal(new[] { "BEA", "CID", "DAN", "EVA" }, ranked.Select(r => Text(r, "LabelName")));
		// First place shows the "number1" sprite; the fourth row shows its place as the plain text
		// "4".
		Assert.Equal("number1", ranked[0].GetChildSprite("SpritePosition").CurrentSprite.name);
		Assert.Equal("4", Text(ranked[3], "LabelPosition"));
		// The first row's challenge button is hidden.
		Assert.False(ranked[0].GetChildButton("ButtonChallenge").gameObject.activeSelf);
		// A null ranking answers the request with the out-of-service error. The ranking popup from
		// the first request is still open, so both popups are closed afterwards.
		server.Lobby.Ranking = null;
		GameClient.Instance.RequestRanking();
		Assert.True(Engine.RunUntil(() => Open<PopupError>() != null));
		Assert.Equal("Ranking is out of service", Text(Open<PopupError>(), "LabelText"));
		Open<PopupError>().Close();
		Open<PopupRanking>().Close();

		// bea, in a game, challenges ana: a decline tells bea and shows the error, an accept takes ana to bea's game
		var beaEvents = new List<BaseEvent>();
		SmartFox bea = LogIn(server, "bea", beaEvents);
		server.JoinRoom(server.GetUser("bea"), "game-bea", true);
		var invite = new SFSObject();
		// The invitation names ana as its target and carries 500 in "coinsl".
		invite.PutUtfString("nick", "ana");
		invite.PutLong("coinsl", 500);
		// The first pass declines with Cancel and the second accepts. Each pass waits until bea's
		// client has i + 1 responses, the i-th answer carrying accept false and then true.
		for (int i = 0; i < 2; i++)
		{
			bea.Send(new ExtensionRequest("room.invite", invite));
			Assert.True(Engine.RunUntil(() => Open<PopupGeneric>() != null));
			PopupGeneric popup = Open<PopupGeneric>();
			Assert.Equal(Locales.Instance.Get("PopupGeneric.ChallengeReceiveDesc", "bea", 2, 500), Text(popup, "LabelDescription"));
			(i == 0 ? popup.buttonCancel : popup.buttonAccept).OnTouched(null);
			Assert.True(Engine.RunUntil(() => { bea.ProcessEvents(); return beaEvents.Count == i + 1; }));
			Assert.Equal(i == 1, ((ISFSObject)beaEvents[i].Params["params"]).GetBool("accept"));
			// Only the decline also shows the discard error on ana's side.
			if (i == 0)
				Assert.Equal(Locales.Instance.Get("PopupGeneric.ChallengeReceiveDiscard"), Text(Open<PopupError>(), "LabelText"));
		}
		// After the accept, the server moves ana into game-bea, and the client travels to the game
		// scene.
		Assert.True(Engine.RunUntil(InGameScene));
		Assert.Equal("game-bea", ana.Room.Name);
	}

	[Fact]
	public void CreateGameListsFriendsToJoinFollowOrInviteAndAsksForAGameInTheMode()
	{
		other = new Server();
		// Sharing Data and Lobby gives both servers the same accounts and friend lists, so ana can
		// log in on either one.
		other.Data = server.Data;
		other.Lobby = server.Lobby;
		other.UseLobbyZone();
		other.Start();
		// Both addresses are listed as SmartFox servers; the friend rows below refer to them.
		server.Data.SfsServers.Add("127.0.0.1:" + server.SfsPort);
		server.Data.SfsServers.Add("127.0.0.1:" + other.SfsPort);
		var friends = new SFSArray();
		// Bea is online on ana's own server with a room flagged not in game; cid is online on the
		// other server; dan is offline.
		friends.AddSFSArray(Row(1, "bea", true, "127.0.0.1:" + server.SfsPort, false));
		friends.AddSFSArray(Row(2, "cid", true, "127.0.0.1:" + other.SfsPort, null));
		friends.AddSFSArray(Row(3, "dan", false, null, null));
		server.Lobby.Friends["ana"] = friends;
		BaseLobbyScene lobby = StartInLobby();

		lobby.GetChildButton("ButtonCreateGame").OnTouched(null);
		PopupCreateGame popup = Open<PopupCreateGame>();
		var rows = popup.GetComponentsInChildren<CreateGameFriendWidget>();
		Assert.Equal(new[] { "BEA", "CID", "DAN" }, rows.Select(r => Text(r, "LabelNickname")));
		// Only bea gets the join checkbox. Cid and dan get an action button instead: "changeRoom"
		// for cid, who is on the other server, and "invite" with the disconnected sprite for dan.
		Assert.Equal(new[] { true, false, false }, rows.Select(r => r.GetChildCheckBox("CheckBoxJoin").gameObject.activeSelf));
		Assert.Equal(new[] { false, true, true }, rows.Select(r => r.GetChildButton("ButtonAction").gameObject.activeSelf));
		Assert.Equal(Locales.Instance.Get("PopupCreateGame.invite"), Text(rows[2], "LabelAction"));
		Assert.Equal("create_game-disconnected", rows[2].GetChildSprite("ImageOnline").CurrentSprite.name);

		// Change room: the client moves to cid's server; the lobby join there refills the rows
		Assert.Equal(Locales.Instance.Get("PopupCreateGame.changeRoom"), Text(rows[1], "LabelAction"));
		// Change room moves ana's connection to the other server; the wait ends once she is known
		// there and the client is Ready, and the first server no longer lists her.
		rows[1].GetChildButton("ButtonAction").OnTouched(null);
		Assert.True(Engine.RunUntil(() => other.GetUser("ana") != null && Ready()));
		Assert.Null(server.GetUser("ana"));
		Assert.Same(popup, Open<PopupCreateGame>());
		Assert.Equal(3, popup.GetComponentsInChildren<CreateGameFriendWidget>().Length);
		// Unity's bool conversion of a destroyed object is false: the old row widgets were
		// destroyed and the rows were built anew.
		Assert.False(rows[0]);

		// The third mode button asks for a game; the server records classic mode, 4 players and
		// pairs, and 2 is saved as the last mode.
		popup.GetChildTransform("Modes").GetChild(2).GetComponent<Button>().OnTouched(null);
		Assert.True(Engine.RunUntil(InGameScene));
		ISFSObject asked = other.GetUser("ana").Room.Settings;
		Assert.Equal("classic", asked.GetUtfString("mode"));
		Assert.Equal(4, asked.GetInt("players"));
		Assert.True(asked.GetBool("pairs"));
		Assert.Equal(2, PlayerPrefs.GetInt("game.creategame.lastmode"));
	}

	[Fact]
	public void TheRatePopupShowsOncePerGameVersion()
	{
		server.Lobby.RatePopup.Add("ana");
		StartInLobby();
		Assert.True(Engine.RunUntil(() => Open<PopupRate>() != null));
		// Showing the popup stores the current game version under "popupRateShowed".
		Assert.Equal(GameClient.Instance.GameVersion, PlayerPrefs.GetInt("popupRateShowed"));

		// There are two passes: first the current version is stored and re-entering the lobby
		// shows no popup; then the previous version is stored and the popup shows again.
		// ShowRatePopup is set on each pass so that only the stored version decides.
		for (int version = GameClient.Instance.GameVersion; version >= GameClient.Instance.GameVersion - 1; version--)
		{
			PlayerPrefs.SetInt("popupRateShowed", version);
			GameClient.Instance.ShowRatePopup = true;
			// Travelling back to the lobby scene runs the lobby's start again, which is where the
			// rate check happens.
			GameController.GetCurrentScene().TravelToScene("LobbyScene");
			Assert.True(Engine.RunUntil(() => !Traveler.IsTraveling && GameController.GetCurrentScene() is BaseLobbyScene));
			Engine.Frame();
			Assert.Equal(version != GameClient.Instance.GameVersion, Open<PopupRate>() != null);
		}
	}
}
