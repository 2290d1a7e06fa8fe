/*
 * Tests of a game room's waiting popup, the end-of-round and end-of-game popups, and the
 * MiniGameRanking panel. JoinRoom must run first in each test. It turns on the lobby, table and
 * waiting-room extensions and moves Ana from the lobby into room "game1" with pairs, bet and owner
 * variables. It seats Ana and then the other players, and sets user and scene. It then waits until
 * every seated player appears in the scene's player list and the waiting popup is open. Requests
 * from the client are read back from server.WaitingRoomRequests and TableRequests. Pushes such as
 * game.start or a game step drive the client the other way.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using UnityEngine;
using Xunit;

// The waiting room of a game room (ana, TalsaVik id 101, is player 1 of the room "game1"), the end-of-round
// popups and the in-game ranking panel, called on the game scene's player boxes as a game in rounds would.
public class WaitingRoomRoundsRankingTests : GameHostTests
{
	/// <summary>
	/// Both fields are set only by JoinRoom.
	/// </summary>
	SfsUser user;
	GameScene scene;

	/// <summary>
	/// idUser is 100 + id, so ana (id 1) is 101, bob is 102 and so on. gp and gw are games played
	/// and won, so ana's 4 and 2 give the "50%" win value.
	/// </summary>
	static SFSObject Player(int id, string nick, int level = 1, int played = 0, int won = 0)
	{
		var p = new SFSObject();
		p.PutInt("id", id);
		p.PutLong("idUser", 100 + id);
		p.PutUtfString("nick", nick);
		p.PutInt("level", level);
		p.PutInt("gp", played);
		p.PutInt("gw", won);
		return p;
	}

	// Ana, owner of the room of that many seats, sits first, then the others
	void JoinRoom(int seats, bool pairs, params SFSObject[] others)
	{
		server.UseLobbyZone();
		server.UseGameTable();
		server.UseWaitingRoom();
		// Ana's own idUser is pushed as 101, equal to the idUser of her seat 1 entry.
		server.OnLoggedIn = u => { var v = new SFSObject(); v.PutLong("idUser", 101L); server.PushEvent(u, "UserVariablesInitialized", v); };
		var vars = new SFSObject();
		vars.PutBool("pairs", pairs);
		vars.PutLong("bet", 100);
		// The owner is seat id 1, Ana's seat, which is why only the first box shows SpriteHost.
		vars.PutInt("owner", 1);
		user = JoinGameRoomFromLobby(vars);
		scene = (GameScene)GameController.GetCurrentScene();
		// Only Ana's seat is tied to her session, through user. The others are seated without one.
		server.SitDown("game1", seats, Player(1, "ana", 7, 4, 2), user);
		foreach (SFSObject other in others)
			server.SitDown("game1", seats, other);
		// Players with TalsavikId 0 are empty seats, so the count must reach 1 + others.Length.
		Assert.True(Engine.RunUntil(() => scene.PlayerList.Count(p => p.TalsavikId != 0) == 1 + others.Length && scene.IsPopupOpen<PopupWaitingUsers>()));
		Engine.Frames(2);
	}

	WaitingUsersPlayerBoxWidget[] Seats()
	{
		// Boxes are returned in hierarchy order, and the tests read the index as the seat.
		return scene.FindPopup<PopupWaitingUsers>().GetComponentsInChildren<WaitingUsersPlayerBoxWidget>();
	}

	static void Tap(Component target)
	{
		int spread = 0;
		// Every transform under the target's root is moved onto its own x, 10, 20, 30 and so on,
		// so the touch at the target's position can hit only that widget. The real layout is lost
		// afterwards.
		foreach (Transform t in target.transform.root.gameObject.GetComponentsInChildren<Transform>(true))
			t.position = new Vector3(10 * ++spread, 0, 0);
		Engine.Touch(target.transform.position);
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
	}

	/// <summary>
	/// Looks at both request logs, because game.start is asserted through either one.
	/// </summary>
	bool Received(string cmd) { return server.WaitingRoomRequests.Concat(server.TableRequests).Any(r => r.Key == cmd); }

	[Fact]
	public void WaitingRoomShowsTheSeatsFillsOneOnAJoinAsksForTheEarlyStartAnswersItsConfirmationAndLeaves()
	{
		// The avatar served for Ana's idUser 101.
		server.CdnFiles["avatars/101/1x/image.png"] = DownloadToastTests.Png(2, 2);
		JoinRoom(4, false, Player(2, "bob"));
		PopupWaitingUsers popup = scene.FindPopup<PopupWaitingUsers>();
		WaitingUsersPlayerBoxWidget[] seats = Seats();
		Assert.Equal(4, seats.Length);
		Assert.Equal(("ana", "7", "50%"), (seats[0].GetChildLabel("LabelNickname").text, seats[0].GetChildLabel("LabelLevel").text, seats[0].GetChildLabel("LabelWinValue").text));
		Assert.Equal("bob", seats[1].GetChildLabel("LabelNickname").text);
		Assert.Equal(new[] { true, false, false, false }, seats.Select(s => s.GetChildSprite("SpriteHost").gameObject.activeSelf));
		// Two of four seats are filled, so seats 2 and 3 show WaitingPlayer.
		Assert.Equal(new[] { false, false, true, true }, seats.Select(s => s.GetChildGameObject("WaitingPlayer").activeSelf));
		Assert.True(Engine.RunUntil(() => seats[0].GetComponentInChildren<AvatarRemoteSprite>().RemoteRenderer != null));
		// Shows the room's seat count, not the number seated.
		Assert.Equal("4", popup.GetChildLabel("LabelPlayersValue").text);

		server.SitDown("game1", 4, Player(3, "cid"));
		Assert.True(Engine.RunUntil(() => seats[2].GetChildLabel("LabelNickname").text == "cid"));
		Assert.True(seats[2].GetChildGameObject("PlayerInfo").activeSelf && seats[3].GetChildGameObject("WaitingPlayer").activeSelf);

		// The host starts with three of four: the server is asked, the player waits for the others
		popup.GetChildButton("ButtonStart").OnTouched(null);
		// Starting with three of four seats filled sends game.start and opens the loading popup.
		Assert.True(Engine.RunUntil(() => Received("game.start") && scene.IsPopupOpen<PopupLoading>()));

		// Another host's start: accepting answers yes and waits, the cancel closes the wait; declining answers no
		server.Push(user, "game.start", new SFSObject());
		Assert.True(Engine.RunUntil(() => scene.IsPopupOpen<PopupGeneric>()));
		scene.FindPopup<PopupGeneric>().buttonAccept.OnTouched(null);
		Assert.True(Engine.RunUntil(() => Received("game.confirm")));
		Assert.True(server.WaitingRoomRequests.Last().Value.GetBool("accept"));
		server.Push(user, "game.startcancel", new SFSObject());
		Assert.True(Engine.RunUntil(() => !scene.IsPopupOpen<PopupLoading>() && !scene.IsPopupOpen<PopupGeneric>()));
		server.Push(user, "game.start", new SFSObject());
		Assert.True(Engine.RunUntil(() => scene.IsPopupOpen<PopupGeneric>()));
		scene.FindPopup<PopupGeneric>().buttonCancel.OnTouched(null);
		// Three requests in all: the start confirmation answered yes, then the one answered no,
		// after the host's game.start.
		Assert.True(Engine.RunUntil(() => server.WaitingRoomRequests.Count == 3 && !scene.IsPopupOpen<PopupGeneric>()));
		Assert.False(server.WaitingRoomRequests.Last().Value.GetBool("accept"));

		popup.GetChildButton("ButtonExit").OnTouched(null);
		Assert.True(Engine.RunUntil(() => Received("room.exit")));
	}

	[Fact]
	public void PairsOwnerChoosesAPartnerWithItsCheckBoxThatPlayerTakesTheOppositeSeatAndTheGameStartClosesTheWait()
	{
		// In pairs the start button is hidden, and each box but Ana's gets a partner checkbox.
		JoinRoom(4, true, Player(2, "bob"), Player(3, "cid"), Player(4, "dan"));
		WaitingUsersPlayerBoxWidget[] seats = Seats();
		Assert.False(scene.FindPopup<PopupWaitingUsers>().GetChildButton("ButtonStart").gameObject.activeSelf);
		Assert.Equal(new[] { false, true, true, true }, seats.Select(s => s.GetChildCheckBox("CheckboxSelect").gameObject.activeSelf));

		Tap(seats[1].GetChildCheckBox("CheckboxSelect"));
		Assert.True(Engine.RunUntil(() => Received("game.partner")));
		// tid is the chosen partner's idUser, 102 for bob in seat 1.
		Assert.Equal(102L, server.WaitingRoomRequests.Last().Value.GetLong("tid"));
		// Bob moves to seat 2, opposite Ana in seat 0, and cid takes seat 1.
		Assert.True(Engine.RunUntil(() => seats[2].GetChildLabel("LabelNickname").text == "bob" && seats[1].GetChildLabel("LabelNickname").text == "cid"));

		// The game's first step ends the wait
		server.PushStep(user, ParchisGameStep.DECOMPRESS_BYTES, ParchisTableTests.Step(1, 1, ParchisGameStep.State.MOVE));
		Assert.True(Engine.RunUntil(() => !scene.IsPopupOpen<PopupWaitingUsers>() && !scene.IsWaitingForUsers && scene.IsGameStarted()));
	}

	[Fact]
	public void EndOfRoundShowsRoundsAndARowPerPlayerWithMedalsCountsDownAndClosesAndTheEndOfGameShowsEachRound()
	{
		JoinRoom(3, false, Player(2, "bob"), Player(3, "cid"));
		var boxes = Enumerable.Range(0, 3).Select(i => scene.GetChildGameObject("PlayerBox" + i)).ToList();
		var rounds = new SFSArray();
		// Each INT_ARRAY is one round's points by seat (ana, bob, cid). Summing both rounds gives
		// the totals 9, 3 and 12.
		rounds.Add(new SFSDataWrapper(SFSDataType.INT_ARRAY, new[] { 5, 1, 3 }));
		rounds.Add(new SFSDataWrapper(SFSDataType.INT_ARRAY, new[] { 4, 2, 9 }));
		int[] totals = { 9, 3, 12 };

		// With 20 passed, the countdown label reads " 00:19" one frame later.
		PopupEndRound popup = scene.OpenPopup<PopupEndRound>(p => p.Init(boxes, 2, false, rounds, totals, 20, false));
		Engine.Frame();
		Assert.Equal("2", popup.GetChildLabel("LabelNumRounds").text);
		Assert.Equal("Caja_ronda_actual", popup.GetChildSprite("WidgetRound2").CurrentSprite.name);
		Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => popup.GetChildGameObject("WidgetRound" + i + "/SpriteCheck").activeSelf));
		Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => popup.GetChildGameObject("WidgetRound1/SpriteSeparation" + i).activeSelf));
		var rows = Enumerable.Range(1, 3).Select(i => popup.GetChildTransform("VirtualPlayerPosition" + i).GetComponentInChildren<EndRoundPlayerWidget>()).ToList();
		// Rows rank the lowest total first, so bob (3) gets avatar_oro, ana (9) avatar_plata and
		// cid (12) avatar_bronce.
		Assert.Equal(new[] { "bob 1 2 3 avatar_oro", "ana 5 4 9 avatar_plata", "cid 3 9 12 avatar_bronce" }, rows.Select(r => string.Join(" ",
			r.GetChildLabel("LabelName").text, r.GetChildLabel("LabelPointsRound1").text, r.GetChildLabel("LabelPointsRound2").text,
			r.GetChildLabel("LabelTotalPointsValue").text, r.GetChildSprite("SpriteIconPosition").CurrentSprite.name)));
		// Only two rounds were played, so the third round's label stays hidden.
		Assert.False(rows[0].GetChildLabel("LabelPointsRound3").gameObject.activeSelf);
		Assert.False(popup.GetChildButton("ButtonClose").gameObject.activeSelf);
		Assert.Equal(" 00:19", popup.GetChildLabel("LabelRemainingTime").text);
		// The popup is still open after 570 frames, and RunUntil then waits for it to close by
		// itself.
		Engine.Frames(30 * 19);
		Assert.True(scene.IsPopupOpen<PopupEndRound>());
		Assert.True(Engine.RunUntil(() => !scene.IsPopupOpen<PopupEndRound>()));

		PopupEndGameRound end = scene.OpenPopup<PopupEndGameRound>(p => p.Init(false, 102L, 0, boxes, rounds, totals, 100, 300, false));
		Engine.Frame();
		var endRows = end.GetComponentsInChildren<EndRoundPlayerWidget>();
		// Row order is not asserted here; the rows are sorted before they are compared.
		Assert.Equal(new[] { "ana 5 4 9", "bob 1 2 3", "cid 3 9 12" }, endRows.Select(r => string.Join(" ", r.GetChildLabel("LabelName").text,
			r.GetChildLabel("LabelPointsRound1").text, r.GetChildLabel("LabelPointsRound2").text, r.GetChildLabel("LabelTotalPointsValue").text)).OrderBy(s => s));
	}

	[Fact]
	public void RankingSortsTheBandsByPointsBothWaysMovesTheArrowsWhenTheOrderChangesAndShowsTwoTeamsInPairs()
	{
		JoinRoom(4, false, Player(2, "bob"), Player(3, "cid"), Player(4, "dan"));
		var boxes = new List<GameObject>();
		for (int i = 0; i < 4; i++)
		{
			// Each box takes the player of its seat from scene.PlayerList, with TablePosition
			// equal to the seat.
			var box = new GameObject("SmallPlayerBox" + i).AddComponent<WidgetSmallPlayerBox>();
			box.UserVars = scene.PlayerList[i];
			box.TablePosition = i;
			boxes.Add(box.gameObject);
		}
		var ranking = Object.Instantiate(Resources.Load<GameObject>("Widgets/MiniGameRanking"), scene.transform).GetComponent<MiniGameRanking>();
		Engine.Frame();
		System.Func<string[]> bands = () => ranking.GetComponentsInChildren<MiniGameRankingBand>().Select(b =>
			b.transform.Find("LabelUserName").GetComponent<tk2dTextMesh>().text + " " + b.transform.Find("LabelPoints").GetComponent<tk2dTextMesh>().text
			+ " " + b.transform.Find("SpriteArrow").GetComponent<tk2dSprite>().CurrentSprite.name).ToArray();

		ranking.Init(boxes, false, false, false);
		// Points are by seat (ana 10, bob 40, cid 20, dan 30), and bands sort high to low. A band
		// shows arrow-up only if it rose. Bob (1→0) and dan (3→1) rose; cid (2→2) and ana (0→3)
		// did not.
		ranking.UpdateData(new[] { 10, 40, 20, 30 });
		Assert.Equal(new[] { "bob 40 arrow-up", "dan 30 arrow-up", "cid 20 arrow-down", "ana 10 arrow-down" }, bands());
		// Ana rises from last to first and is the only arrow-up.
		ranking.UpdateData(new[] { 50, 40, 20, 30 });
		Assert.Equal(new[] { "ana 50 arrow-up", "bob 40 arrow-down", "dan 30 arrow-down", "cid 20 arrow-down" }, bands());

		ranking.ClearGameState();
		Engine.Frame();
		// The second argument set to true sorts low to high: ana 10, cid 20, dan 30, bob 40.
		ranking.Init(boxes, true, false, false);
		ranking.UpdateData(new[] { 10, 40, 20, 30 });
		Assert.Equal(new[] { "ana", "cid", "dan", "bob" }, bands().Select(b => b.Split(' ')[0]));

		ranking.ClearGameState();
		Engine.Frame();
		// The last argument set to true pairs opposite seats, 0 with 2 and 1 with 3. The team with
		// more points comes first: bob and dan 40 + 30 = 70, then ana and cid 10 + 20 = 30.
		ranking.Init(boxes, false, false, true);
		ranking.UpdateData(new[] { 10, 40, 20, 30 });
		Assert.True(ranking.GetChildGameObject("VersusSprite").activeSelf);
		var teams = ranking.GetComponentsInChildren<MiniGameRankingPairBand>();
		Assert.Equal(new[] { "bob dan 70", "ana cid 30" }, teams.Select(t => string.Join(" ", t.GetChildLabel("LabelUserName0").text,
			t.GetChildLabel("LabelUserName1").text, t.GetChildLabel("LabelPoints").text)));

		// Not in pairs with seat 1 empty: cid's box updated keeps its one band, bob sitting down in seat 1 gets his
		ranking.ClearGameState();
		Engine.Frame();
		var seat1 = boxes[1].GetComponent<WidgetSmallPlayerBox>();
		// UserVariables(0) leaves seat 1 empty.
		seat1.UserVars = new UserVariables(0);
		ranking.Init(boxes, false, false, false);
		ranking.UpdatePlayerBoxesData(boxes[2].GetComponent<WidgetSmallPlayerBox>(), 2);
		// With seat 1 empty, the three points go to ana, cid and dan in seat order.
		ranking.UpdateData(new[] { 10, 20, 30 });
		// Drops the arrow sprite name, keeping the name and points.
		Assert.Equal(new[] { "dan 30", "cid 20", "ana 10" }, bands().Select(b => b.Remove(b.LastIndexOf(' '))));
		seat1.UserVars = scene.PlayerList[1];
		ranking.UpdatePlayerBoxesData(seat1, 1);
		ranking.UpdateData(new[] { 10, 40, 20, 30 });
		Assert.Equal(new[] { "bob 40", "dan 30", "cid 20", "ana 10" }, bands().Select(b => b.Remove(b.LastIndexOf(' '))));
	}
}
