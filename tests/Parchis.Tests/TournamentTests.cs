/*
 * Tests of the tournament button, the info and winners popups and the duel card, run against a
 * logged-in lobby by stepping Engine frames and touches. The server's tournament extension answers
 * from whatever tournament object and per-user standings a test has placed in server.Tournaments.
 * Tests build these payloads with the Obj, Arr, Round, Cup and Player helpers. A test must set the
 * tournament before StartButton, because StartButton waits for the answer. To check that the open
 * popup refreshes, a test then changes the tournament or standing and pushes a command through
 * Push.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Tournaments;
using UnityEngine;
using Xunit;

// The tournament button on its own under the scene, the info and winners popups, and the duel card; the game
// server stand-in's tournament extension answers from the tournament and standings the test hands to it.
public class TournamentTests : GameHostTests
{
	/// <summary>
	/// One hour in milliseconds (3600 × 1000), the same unit as TimeUtils.CurrentTimeMillis, which
	/// all round start and end times are offset from.
	/// </summary>
	private const long HOUR = 3600000L;
	/// <summary>
	/// Read once per test instance. A round placed at now + 2 h + 60000 ms is still a little over
	/// two hours away when the popup reads the clock a few frames later.
	/// </summary>
	private readonly long now = TimeUtils.CurrentTimeMillis();

	/// <summary>
	/// Every test runs with the lobby zone and the tournament extension on, and with Ana saved as a
	/// returning user for LogIn.
	/// </summary>
	public TournamentTests()
	{
		server.UseLobbyZone();
		server.UseTournaments();
		SaveReturningAna();
	}

	/// <summary>
	/// Builds an SFSObject from alternating key and value arguments, where the value's runtime type
	/// picks the Put method. Any value that is not a string, int, long, bool or SFSObject is cast
	/// to ISFSArray, so another type throws InvalidCastException. An odd argument count throws at
	/// keyValues[i + 1].
	/// </summary>
	private static SFSObject Obj(params object[] keyValues)
	{
		var obj = new SFSObject();
		for (int i = 0; i < keyValues.Length; i += 2)
		{
			string key = (string)keyValues[i];
			object v = keyValues[i + 1];
			// A boxed int never matches long, so 500L is stored with PutLong and 8 with PutInt,
			// and the matching getter must be used, as with GetInt("countPlayers").
			if (v is string) obj.PutUtfString(key, (string)v);
			else if (v is int) obj.PutInt(key, (int)v);
			else if (v is long) obj.PutLong(key, (long)v);
			else if (v is bool) obj.PutBool(key, (bool)v);
			else if (v is SFSObject) obj.PutSFSObject(key, (SFSObject)v);
			else obj.PutSFSArray(key, (ISFSArray)v);
		}
		return obj;
	}

	private static SFSArray Arr(params SFSObject[] items)
	{
		var arr = new SFSArray();
		// Items are kept in argument order, so the first Round passed to Cup is round 1 in the
		// popups.
		foreach (SFSObject item in items) arr.AddSFSObject(item);
		return arr;
	}

	private static SFSObject Round(int id, bool active, long start, long end)
	{
		// Marks whether this is the running round, and gives start and end in epoch milliseconds.
		return Obj("id", id, "active", active, "start", start, "end", end);
	}

	private static SFSObject Cup(string title, int players, params SFSObject[] rounds)
	{
		// Fixed fields give a price of 500 (shown as "500"), 8 seats, a "Best of one" rules text,
		// and prizes of 1000 coins, 5 credits and an item whose storeGraphic "items/cup" is the
		// CDN path the winners test serves. With players = 6, the popup shows 8 − 6 = "2/8 places
		// left".
		return Obj("title", title, "description", "Best of one", "coins", 500L, "maxPlayers", 8, "countPlayers", players, "rounds", Arr(rounds),
			"prizes", Arr(Obj("type", "coins", "value", 1000), Obj("type", "credits", "value", 5), Obj("type", "item", "item", Obj("storeGraphic", "items/cup"))));
	}

	private static SFSObject Player(long id, string nickname, bool winner)
	{
		// The user id picks the avatar path avatars/{id}/1x/image.png.
		return Obj("idUser", id, "nickname", nickname, "winner", winner);
	}

	private void SetStanding(params object[] keyValues)
	{
		// Replaces Ana's whole standing, so keys from an earlier call are dropped unless passed
		// again.
		server.Tournaments.Standings["ana"] = Obj(keyValues);
	}

	private static void LogIn()
	{
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
		// One more frame after Ready, before a caller adds objects to the scene.
		Engine.Frame();
	}

	// Ana logged in to the lobby zone, with the tournament button under the scene, which asks for the tournament
	private WidgetTournamentButton StartButton()
	{
		LogIn();
		var go = new GameObject("WidgetTournamentButton");
		go.transform.SetParent(Node.CurrentScene.transform);
		go.AddComponent<tk2dSprite>();
		WidgetTournamentButton button = go.AddComponent<WidgetTournamentButton>();
		// Waits for the button's request to be answered. If no tournament has been set,
		// HasTournamentNext stays false and the assert fails.
		Assert.True(Engine.RunUntil(() => Node.CurrentScene.HasTournamentNext));
		return button;
	}

	private static PopupTournamentInfo OpenInfo(WidgetTournamentButton button)
	{
		// The touch lands at the origin, where the button created by StartButton is expected to
		// sit. The popup is then found by type, not through the button.
		Engine.Touch(Vector2.zero);
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
		return Object.FindObjectOfType<PopupTournamentInfo>();
	}

	private static string Text(Node node, string label)
	{
		return node.GetChildLabel(label).text;
	}

	private static bool Shown(Node node, string child)
	{
		// Only the child's own active flag is checked, not whether its parents are active.
		return node.GetChildGameObject(child).activeSelf;
	}

	private void Push(string cmd, System.Func<bool> until)
	{
		server.PushTournament(server.GetUser("ana"), cmd);
		// The server sends the command to Ana's session, and frames run until the condition holds
		// or RunUntil gives up.
		Assert.True(Engine.RunUntil(until));
	}

	[Fact]
	public void ButtonOpensTheInfoWhereRegisterJoinsAndTheRulesOpen()
	{
		// The tournament has 6 of 8 seats taken, and the first round starts just over two hours
		// from now.
		server.Tournaments.Tournament = Cup("Spring Cup", 6, Round(11, false, now + 2 * HOUR + 60000, now + 3 * HOUR), Round(12, false, now + 4 * HOUR, now + 5 * HOUR));
		PopupTournamentInfo popup = OpenInfo(StartButton());

		Assert.Equal("Spring Cup", Text(popup, "LabelTitle"));
		Assert.Equal("500", Text(popup, "LabelPrice"));
		Assert.Equal("2/8 places left", Text(popup, "LabelAvailablePlayers"));
		Assert.Equal("2 hours left", Text(popup, "LabelRegisterTimeRemaining"));
		Assert.True(Shown(popup, "ButtonRegister"));
		Assert.False(Shown(popup, "ButtonTrain") || Shown(popup, "ButtonPlay") || Shown(popup, "LabelNoButton"));

		// OnTouched(null) calls the button's handler directly, without the touch path that
		// OpenInfo uses.
		popup.GetChildButton("ButtonRegister").OnTouched(null);
		Assert.True(Engine.RunUntil(() => Shown(popup, "ButtonTrain")));
		Assert.Equal("Train until it starts", Text(popup, "LabelTrainNumRound"));
		Assert.False(Shown(popup, "ButtonRegister"));
		// Registering sets joined in Ana's standing and raises the server's count from 6 to 7.
		Assert.True(server.Tournaments.Standings["ana"].GetBool("joined"));
		Assert.Equal(7, server.Tournaments.Tournament.GetInt("countPlayers"));

		popup.GetChildButton("LabelTournamentBases").OnTouched(null);
		Assert.Equal("Best of one", Object.FindObjectOfType<PopupGeneric>().GetChildLabel("LabelDescription").text);
	}

	[Fact]
	public void InfoShowsFreeClosedFullOrTheNextTournament()
	{
		// With 8 of 8 seats taken the info shows the full message, and the standing's free flag
		// turns the price into "Free".
		server.Tournaments.Tournament = Cup("Spring Cup", 8, Round(11, false, now + HOUR, now + 2 * HOUR));
		SetStanding("free", true);
		WidgetTournamentButton button = StartButton();
		PopupTournamentInfo popup = OpenInfo(button);
		Assert.Equal("Free", Text(popup, "LabelPrice"));
		Assert.Equal("The tournament is full", Text(popup, "LabelNoButton"));
		Assert.False(Shown(popup, "ButtonRegister"));

		// Round 11 is over and round 12 is running, so registration has closed.
		server.Tournaments.Tournament = Cup("Spring Cup", 6, Round(11, false, now - 2 * HOUR, now - HOUR), Round(12, true, now - HOUR, now + HOUR));
		Push("tournament.next", () => Text(popup, "LabelNoButton") == "Registration is closed");
		Assert.False(Shown(popup, "ButtonRegister"));

		// With no tournament, HasTournamentNext clears and the open popup switches to the generic
		// "Tournaments" training view.
		server.Tournaments.Tournament = null;
		Push("tournament.next", () => !Node.CurrentScene.HasTournamentNext);
		Assert.Equal("Tournaments", Text(popup, "LabelTitle"));
		Assert.Equal("Train for the next tournament", Text(popup, "LabelTrainNumRound"));
		Assert.True(Shown(popup, "ButtonTrain"));
		Assert.False(Shown(popup, "LabelTournamentBases"));

		// No tournament at all while the info is open: the button hides and the open info is not handed a null one
		var exceptions = new List<string>();
		// Only messages logged as LogType.Exception are recorded.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
		server.PushTournamentInfo(server.GetUser("ana"), 11);
		Assert.True(Engine.RunUntil(() => !button.gameObject.activeSelf));
		Assert.Empty(exceptions);
	}

	[Fact]
	public void WonAndLostRoundsAskForNewDataAndPlayTakesToTheRoundsRoom()
	{
		server.Tournaments.Tournament = Cup("Spring Cup", 8, Round(11, true, now - HOUR, now + HOUR), Round(12, false, now + HOUR, now + 2 * HOUR));
		SetStanding("joined", true, "playing", true);
		PopupTournamentInfo popup = OpenInfo(StartButton());
		Assert.Equal("Play the 1st round", Text(popup, "LabelPlayNumRound"));
		popup.GetChildButton("ButtonPlay").OnTouched(null);
		Assert.True(Engine.RunUntil(() => server.GetUser("ana").Room.Name == server.Tournaments.Room));

		// Round 11 ended a minute ago and round 12 is running, so after the win push the popup
		// offers the 2nd round.
		server.Tournaments.Tournament = Cup("Spring Cup", 8, Round(11, false, now - HOUR, now - 60000), Round(12, true, now - 60000, now + HOUR));
		Push("tournament.winRound", () => Text(popup, "LabelPlayNumRound") == "Play the 2nd round");

		// joined with playing false means Ana is out.
		SetStanding("joined", true, "playing", false);
		Push("tournament.loseRound", () => Shown(popup, "LabelNoButton"));
		Assert.Equal("You are out of the tournament", Text(popup, "LabelNoButton"));
		Assert.False(Shown(popup, "ButtonPlay"));
	}

	[Fact]
	public void WinnersHaveATabPerRoundWithItsDuelsAndAWinnersTabWithThePrizes()
	{
		server.Tournaments.Tournament = Cup("Spring Cup", 8, Round(11, false, now - 3 * HOUR, now - 2 * HOUR), Round(12, true, now - HOUR, now + HOUR));
		// Games is keyed by round id. Round 11's second duel lists only Cid, so the missing
		// opponent shows as "Not presented" with "Loser".
		server.Tournaments.Games[11] = Arr(Obj("players", Arr(Player(1, "Ana", true), Player(2, "Bea", false))), Obj("players", Arr(Player(3, "Cid", true))));
		server.Tournaments.Games[12] = Arr(Obj("players", Arr(Player(1, "Ana", true), Player(3, "Cid", false))));
		server.CdnFiles["avatars/1/1x/image.png"] = DownloadToastTests.Png(4, 4);
		server.CdnFiles["items/cup/1x/image.png"] = DownloadToastTests.Png(6, 6);
		PopupTournamentInfo info = OpenInfo(StartButton());
		int answers = 0;
		// Counts tournament.info answers. The test waits for three before reading the pages,
		// matching the three tabs.
		GameClient.Instance.RegisterServerListener(this, "tournament.info", command => answers++);
		info.GetChildButton("LabelTournamentWinners").OnTouched(null);
		PopupTournamentWinners popup = Object.FindObjectOfType<PopupTournamentWinners>();

		List<Transform> tabs = Children(popup.GetChildTransform("BgHeader"));
		Assert.Equal(new[] { "Round 1", "Round 2", "Winners" }, tabs.Select(t => t.Find("Label").GetComponent<tk2dTextMesh>().text));
		// The selected tab's colour. The running round 12, "Round 2", starts selected.
		Color selected = new Color32(27, 48, 115, 255);
		Assert.Equal(new[] { false, true, false }, tabs.Select(t => t.GetComponent<tk2dBaseSprite>().color == selected));
		tabs[2].GetComponent<Button>().OnTouched(null);
		Assert.Equal(new[] { false, false, true }, tabs.Select(t => t.GetComponent<tk2dBaseSprite>().color == selected));
		// The arrow is given 30 frames to slide under the Winners tab, and its x is compared to 3
		// decimals.
		Engine.Frames(30);
		Assert.Equal(tabs[2].localPosition.x, popup.GetChildTransform("Arrow").localPosition.x, 3);

		List<Transform> pages = Children(popup.GetChildTransform("MainContent"));
		Assert.True(Engine.RunUntil(() => answers == 3));
		List<Transform> duels = Children(pages[0].Find("MainContent"));
		Assert.Equal(2, duels.Count);
		Assert.Equal(new[] { "Ana", "Winner", "Bea", "Loser" }, Players(duels[0]));
		Assert.Equal(new[] { "Cid", "Winner", "Not presented", "Loser" }, Players(duels[1]));
		Assert.Equal(new[] { "Ana", "Winner", "Cid", "Loser" }, Players(Children(pages[1].Find("MainContent"))[0]));

		WidgetTournamentWinner winner = pages[2].GetComponentInChildren<WidgetTournamentWinner>();
		// The Winners page holds a single winner, Ana, who won round 12's only duel.
		Assert.Single(Children(pages[2].Find("MainContent")));
		Assert.Equal("Ana", Text(winner, "LabelNicknamePlayer"));
		// The 1000 coins prize is shown with a thousands separator.
		Assert.Equal("1,000", Text(winner, "LabelCoins"));
		Assert.Equal("5", Text(winner, "LabelCredits"));
		RemoteSprite cup = winner.GetChildTransform("VirtualRewardPosition0").GetComponent<RemoteSprite>();
		Assert.True(Engine.RunUntil(() => cup.RemoteRenderer != null));
		// The item prize's sprite must carry the exact bytes served for items/cup.
		Assert.Equal(server.CdnFiles["items/cup/1x/image.png"], ((SpriteRenderer)cup.RemoteRenderer).sprite.texture.bytes);
		AvatarRemoteSprite avatar = duels[0].GetComponentInChildren<AvatarRemoteSprite>();
		Assert.True(Engine.RunUntil(() => avatar.RemoteRenderer != null));
		Assert.Equal(server.CdnFiles["avatars/1/1x/image.png"], ((SpriteRenderer)avatar.RemoteRenderer).sprite.texture.bytes);
	}

	[Fact]
	public void DuelCardShowsNicknameLevelAndAvatarOfThePlayer()
	{
		server.CdnFiles["avatars/42/1x/image.png"] = DownloadToastTests.Png(8, 8);
		LogIn();
		var card = Object.Instantiate(Resources.Load<GameObject>("Widgets/GameDuelPlayerWidget")).GetComponent<GameDuelPlayerWidget>();
		// Init takes the user id, nickname and level. The id 42 selects the avatar path served
		// above.
		card.Init(42, "Ana", 7);
		Assert.Equal("Ana", Text(card, "LabelNickname"));
		Assert.Equal("7", Text(card, "LabelLevel"));
		AvatarRemoteSprite avatar = card.GetComponentInChildren<AvatarRemoteSprite>();
		Assert.True(Engine.RunUntil(() => avatar.RemoteRenderer != null));
		Assert.Equal(server.CdnFiles["avatars/42/1x/image.png"], ((SpriteRenderer)avatar.RemoteRenderer).sprite.texture.bytes);
	}

	private static List<Transform> Children(Transform parent)
	{
		var children = new List<Transform>();
		// Only direct children are collected, in sibling order.
		foreach (Transform child in parent) children.Add(child);
		return children;
	}

	private static string[] Players(Transform duel)
	{
		Node node = duel.GetComponent<Node>();
		// Returns nickname and result for Player1, then for Player2, e.g. { "Ana", "Winner",
		// "Bea", "Loser" }.
		return new[] { "Player1", "Player2" }.SelectMany(p => new[] { node.GetChildLabel(p + "/LabelNicknamePlayer").text, node.GetChildLabel(p + "/LabelResultPlayer").text }).ToArray();
	}
}
