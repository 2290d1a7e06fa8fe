/*
 * Tests the board geometry and step decoding directly, then the table scene in play. For the scene
 * tests, a room is joined from the lobby, the server pushes player status, steps and game over,
 * and taps go to objects that Spread has placed apart. Step builds the fields of a server step: 14
 * header values followed by 16 pawn cells, where colour c pawn p sits at index 14 + 4c + p. Moves
 * reads back the "o.s" requests, the moves and confirmations the client sent.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using UnityEngine;
using Xunit;
using Type = ParchisBoardPosition.Type;

public class ParchisTableTests : GameHostTests
{
	/// <summary>
	/// NextPosition changes the position in place, so the object passed in is also the one
	/// returned.
	/// </summary>
	static ParchisBoardPosition Walk(ParchisBoardPosition position, PlayerColor color, int steps)
	{
		for (int i = 0; i < steps; i++)
			position.NextPosition(color);
		return position;
	}

	static void AssertAt(ParchisBoardPosition position, Type type, int index, PlayerColor color)
	{
		// Comparing a tuple reports all three fields in one failure.
		Assert.Equal((type, index, color), (position.PositionType, position.PositionIndex, position.PositionColor));
	}

	// The fields of a step in DECOMPRESS_BYTES order; pawns (colour * 4 + pawn) start at home, 127 is off the board
	internal static int[] Step(int step, int turn, ParchisGameStep.State state, int dice1 = 0, int dice2 = 0,
		int movable = 0, int enabled = 3, bool needsRoll = false, ParchisGameStep.Message message = ParchisGameStep.Message.NONE,
		int movedPawn = 0, int usedDice = 0, int movedTo = 0, bool bonus = false)
	{
		// The turn fills both the second and third fields.
		int[] fields = { step, turn, turn, (int)state, (int)message, needsRoll ? 1 : 0, bonus ? 1 : 0, dice1, dice2, enabled,
			movable, movedPawn, usedDice, movedTo };
		// Every pawn starts in its colour's home, 75 + 9c: 75, 84, 93 and 102 for colours 0 to 3.
		return fields.Concat(Enumerable.Range(0, 16).Select(i => 75 + 9 * (i / 4))).ToArray();
	}

	[Fact]
	public void BoardPositionsOfEachColourFollowTheBoardFromHomeToFinal()
	{
		for (int c = 0; c < 4; c++)
		{
			PlayerColor color = (PlayerColor)c;
			// The layout for each colour c: home 75 + 9c, start 4 + 17c, safe 11 + 17c, common 12
			// + 17c, last common (67 + 17c) % 68, goal lane from 68 + 9c and final 76 + 9c. For
			// blue (c = 1), the start is 21 and the last common cell is 84 % 68 = 16.
			ParchisBoardPosition home = new ParchisBoardPosition(75 + 9 * c);
			AssertAt(home, Type.HOME, 0, color);
			AssertAt(Walk(home, color, 1), Type.START, 4 + 17 * c, color);
			Assert.Equal(new ParchisBoardPosition(4 + 17 * c), home);
			AssertAt(new ParchisBoardPosition(11 + 17 * c), Type.SAFE, 11 + 17 * c, PlayerColor.NEUTRAL);
			AssertAt(new ParchisBoardPosition(12 + 17 * c), Type.COMMON, 12 + 17 * c, PlayerColor.NEUTRAL);
			int lastCommon = (67 + 17 * c) % 68;
			AssertAt(new ParchisBoardPosition(lastCommon), Type.LAST_COMMON, lastCommon, color);
			AssertAt(Walk(new ParchisBoardPosition(lastCommon), color, 1), Type.GOAL, 0, color);
			AssertAt(new ParchisBoardPosition(70 + 9 * c), Type.GOAL, 2, color);
			AssertAt(new ParchisBoardPosition(76 + 9 * c), Type.FINAL, 0, color);
			AssertAt(Walk(new ParchisBoardPosition(74 + 9 * c), color, 1), Type.FINAL, 0, color);
		}
		// Another colour's last common cell is passed by; the ring wraps at 68
		AssertAt(Walk(new ParchisBoardPosition(16), PlayerColor.YELLOW, 1), Type.COMMON, 17, PlayerColor.NEUTRAL);
		AssertAt(Walk(new ParchisBoardPosition(67), PlayerColor.BLUE, 1), Type.COMMON, 0, PlayerColor.NEUTRAL);
		// Valid cells run from 0 to 103: 68 on the ring plus 9 per colour.
		Assert.False(new ParchisBoardPosition(-1).IsValid());
		Assert.False(new ParchisBoardPosition(104).IsValid());

		// The bounce: past the final cell the pawn goes back down its goal lane
		ParchisBoardPosition bounce = Walk(new ParchisBoardPosition(68 + 5), PlayerColor.YELLOW, 4);
		AssertAt(bounce, Type.GOAL, 5, PlayerColor.YELLOW);
		Assert.True(bounce.IsGoingBack);

		// Distance: forward, backwards, and none into another colour's goal lane
		PlayerColor yellow = PlayerColor.YELLOW;
		// From 4 to 70 for yellow: 63 steps to 67, then goal 0, 1 and 2 at 70, which makes 66.
		// Going backwards gives a negative distance, and another colour's lane gives 9999.
		Assert.Equal(66, ParchisBoardPosition.Distance(new ParchisBoardPosition(4), new ParchisBoardPosition(70), yellow));
		Assert.Equal(-5, ParchisBoardPosition.Distance(new ParchisBoardPosition(10), new ParchisBoardPosition(5), yellow));
		Assert.Equal(9999, ParchisBoardPosition.Distance(new ParchisBoardPosition(4), new ParchisBoardPosition(77), yellow));
	}

	[Fact]
	public void StepAnswersTurnDiceAndMovesAndWhereADieTakesAPawn()
	{
		// Blue's turn with 5 and 3; pawn 0 at home, pawn 1 on cell 30, pawn 2 in the goal lane's cell 5
		int[] fields = Step(9, 1, ParchisGameStep.State.MOVE, 5, 3, movable: 0b0010_0011, enabled: 0b10);
		// Index 14 + 4 * 1 + 1 is blue pawn 1; blue pawn 2 is at 77 + 5, blue's goal 5.
		fields[14 + 5] = 30;
		fields[14 + 6] = 77 + 5;
		// The client colour is static state: 1 makes blue's turn the local turn, and it is set
		// back to 0 at the end.
		ParchisGameStep.SetClientPlayerColor(1);
		ParchisGameStep step = new ParchisGameStep(fields.Select(f => (byte)f).ToArray(), 1500);

		Assert.Equal((9, 1, ParchisGameStep.State.MOVE, 1500L), (step.GetStep(), step.GetTurnPlayerIndex(), step.GetState(), step.EllapsedTime));
		Assert.True(step.IsMyTurn());
		Assert.Equal((PlayerColor.BLUE, 5, 3), (step.GetTurnPlayerMoveIndex(), step.GetDice(0), step.GetDice(1)));
		Assert.Equal((false, true), (step.IsDiceEnabled(0), step.IsDiceEnabled(1)));
		Assert.Equal((2, 1), (step.HowManyPawnCanMove(0), step.HowManyPawnCanMove(1)));
		Assert.True(step.PawnCanMove(1, 1) && !step.PawnCanMove(1, 0) && step.AnyPawnCanMove());

		AssertAt(step.GetPawnPosition(PlayerColor.BLUE, 0), Type.HOME, 0, PlayerColor.BLUE);
		// The arguments are (die, pawn). Die 0 (5) takes pawn 0 from home to blue's start at 21
		// and pawn 1 from 30 to 35; die 1 (3) takes pawn 1 to 33, red's last common cell, (67 +
		// 34) % 68.
		AssertAt(step.GetAvailablePosition(0, 0), Type.START, 21, PlayerColor.BLUE);
		AssertAt(step.GetAvailablePosition(0, 1), Type.COMMON, 35, PlayerColor.NEUTRAL);
		AssertAt(step.GetAvailablePosition(1, 1), Type.LAST_COMMON, 33, PlayerColor.RED);
		Assert.False(step.GetAvailablePosition(1, 2).IsValid());

		ParchisGameStep.SetClientPlayerColor(0);
		Assert.False(step.IsMyTurn());
	}

	// ---- the table in play (against the game server stand-in) ----

	static readonly int[] W = ParchisGameStep.DECOMPRESS_BYTES;
	SfsUser user;
	ParchisGameScene scene;
	/// <summary>
	/// Static, so objects in popups spread later still get places of their own.
	/// </summary>
	static int spread;

	// Gives every object its own place, off any line (views carry no layout), the highlights on their cells and the lights on their pawns
	static void Spread(GameObject root)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			if (t.name != "cell_sel" && t.name != "pawn_light") { spread++; t.position = new Vector3(100 * spread, 10 * (spread * spread % 101), 0); }
	}

	static void Tap(Component target)
	{
		// A tap is a touch at the world position, one frame, a release, and two frames for the
		// handler to run.
		Engine.Touch(target.transform.position);
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
	}

	static SFSObject Player(int id, long tid, string nick)
	{
		var p = new SFSObject();
		p.PutInt("id", id);
		p.PutLong("idUser", tid);
		p.PutUtfString("nick", nick);
		return p;
	}

	Transform Cell(string path) { return scene.transform.Find("Background/Anchor (Middle Center)/parchis_board/normal_cells/" + path); }
	GameObject Pawn(int color, int pawn) { return scene.transform.Find("Pawns").GetChild(color * 4 + pawn).gameObject; }
	/// <summary>
	/// The "m" bytes of the client's "o.s" requests, in the order they were sent.
	/// </summary>
	List<byte[]> Moves() { return server.TableRequests.Where(r => r.Key == "o.s").Select(r => r.Value.GetByteArray("m").Bytes).ToList(); }

	void JoinTable(bool pairs = false)
	{
		server.UseLobbyZone();
		server.UseGameTable();
		var vars = new SFSObject();
		vars.PutBool("pairs", pairs);
		// A bet of 100 and a bag of 400; the bag appears as the winner's "+400" coins.
		vars.PutLong("bet", 100);
		vars.PutLong("bag", 400);
		user = JoinGameRoomFromLobby(vars);
		StartGame();
	}

	// The table of the room joined: four players seated and the game's first step in
	void StartGame()
	{
		scene = (ParchisGameScene)GameController.GetCurrentScene();
		Spread(scene.gameObject);
		var players = new SFSArray();
		for (int i = 0; i < 4; i++) players.AddSFSObject(Player(i + 1, 100 + i, "player" + i));
		// Seat 0 with four players (ids 1 to 4, user ids 100 to 103) and a first step on turn 1.
		// Green's last pawn becoming active marks the board as fully set up.
		server.PushPlayerStatus(user, 0, players, W, Step(1, 1, ParchisGameStep.State.MOVE), 0);
		Assert.True(Engine.RunUntil(() => scene.IsGameStarted() && Pawn(3, 3).activeSelf));
	}

	[Fact]
	public void RoomJoinTravelsToTheTableWithSixteenPawnsAtHomeThePlayerBoxesAndTheDice()
	{
		JoinTable();
		string[] colors = { "yellow", "blue", "red", "green" };
		for (int c = 0; c < 4; c++)
			for (int p = 0; p < 4; p++)
				Assert.Equal((Vector2)Cell("cell_home_" + colors[c] + "/pawn_start_" + p).position, (Vector2)Pawn(c, p).transform.position);
		Assert.Equal("player2", scene.GetChildLabel("PlayerBox2/LabelNick").text);
		Assert.NotNull(GameObject.Find("ParchisDice1").GetComponent<ParchisDice>());
		Assert.False(scene.IsPopupOpen<PopupLoading>());
		Assert.False(scene.GetChildButton("ButtonTips").IsActive); // no tip price
	}

	[Fact]
	public void TheTipButtonSendsTheTipAndTheServersTakingOfItShowsTheThanksToast()
	{
		server.Data.GlobalProperties["palomas_tip_price"] = 50;
		JoinTable();
		Tap(scene.GetChildButton("ButtonTips"));
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<WidgetToast>() != null));
		Assert.Equal("Thank you!", Object.FindObjectOfType<WidgetToast>().GetChildLabel("LabelTitle").text);
		Assert.Contains(server.TableRequests, r => r.Key == "palomas.tips");
	}

	[Fact]
	public void LocalTurnRollsBothDiceAndTheMoveButtonOrADragSendsTheMoveThenMovedAnimatesCellByCell()
	{
		JoinTable();
		// The local turn with dice 5 and 3, pawn 0 movable with die 0, and needsRoll set. The dice
		// animate to their values before the move button is enabled.
		server.PushStep(user, W, Step(2, 0, ParchisGameStep.State.MOVE, 5, 3, movable: 0b0001, needsRoll: true));
		Button move = scene.GetChildButton("select_move_btn");
		ParchisDice dice1 = GameObject.Find("ParchisDice1").GetComponent<ParchisDice>(), dice2 = GameObject.Find("ParchisDice2").GetComponent<ParchisDice>();
		Assert.True(Engine.RunUntil(() => dice1.DiceValue == 5 && dice2.DiceValue == 3 && !dice2.IsRolling() && move.IsActive && !move.Disabled));
		Engine.Frames(30);
		// The target cell for pawn 0 with the 5 is highlighted.
		Assert.True(Cell("cell_05/cell_sel").gameObject.activeSelf);
		Tap(move);
		Assert.True(Engine.RunUntil(() => Moves().Count == 1));
		// Step 2, followed by the die and pawn indices, both 0.
		Assert.Equal(new byte[] { 2, 0, 0 }, Moves()[0]);

		// MOVED: the pawn on the start cell goes 3 cells, one by one, and the turn is confirmed
		int[] moved = Step(3, 0, ParchisGameStep.State.MOVED, 5, 3, movedPawn: 0, usedDice: 1, movedTo: 7);
		// Pawn 0 starts on cell 4 (index 14) and goes with die 1 to cell 7, which the board shows
		// as cell_08.
		moved[14] = 4;
		server.PushStep(user, W, moved);
		var visited = new List<Vector2>();
		// Records each new position. More than 10 means that the pawn was animated along the way
		// instead of jumping, and it ends on its cell.
		Assert.True(Engine.RunUntil(() => { Vector2 at = Pawn(0, 0).transform.position; if (visited.Count == 0 || visited.Last() != at) visited.Add(at); return Moves().Count == 2; }));
		Assert.True(visited.Count > 10);
		Assert.Equal((Vector2)Cell("cell_08").position, visited.Last());
		// The confirmation is the step number followed by 255, 255.
		Assert.Equal(new byte[] { 3, 255, 255 }, Moves()[1]);

		// The same move by dragging the pawn onto its highlighted cell
		server.PushStep(user, W, Step(4, 0, ParchisGameStep.State.MOVE, 5, 3, movable: 0b0001));
		Assert.True(Engine.RunUntil(() => Cell("cell_05/cell_sel").gameObject.activeSelf));
		// Dragging pawn 0 onto the highlighted cell sends the same move as the button did.
		Engine.Touch(Pawn(0, 0).transform.position);
		Engine.Frame();
		Engine.Drag(Cell("cell_05").position);
		Engine.Frames(2);
		Engine.Release();
		Assert.True(Engine.RunUntil(() => Moves().Count == 3));
		Assert.Equal(new byte[] { 4, 0, 0 }, Moves()[2]);
	}

	[Fact]
	public void CaptureSendsTheCapturedPawnHomeGoalReachesTheFinalBlockedTurnIsSkippedAndThePawnBouncesAtTheEnd()
	{
		JoinTable();
		// Yellow's pawn 0 on cell 4 takes 3 to cell 7, where blue's pawn 0 stands
		int[] kill = Step(2, 0, ParchisGameStep.State.MOVED, 5, 3, movedPawn: 0, usedDice: 1, movedTo: 7, message: ParchisGameStep.Message.KILL);
		kill[14] = 4;
		// Blue pawn 0 (index 18) stands on cell 7. The KILL message sends it back to its home slot
		// and its animator returns to the "pawn" clip.
		kill[14 + 4] = 7;
		server.PushStep(user, W, kill);
		Assert.True(Engine.RunUntil(() => Moves().Count == 1));
		Assert.Equal((Vector2)Cell("cell_home_blue/pawn_start_0").position, (Vector2)Pawn(1, 0).transform.position);
		Assert.Equal("pawn", Pawn(1, 0).GetComponent<tk2dSpriteAnimator>().CurrentClip.name);

		// Pawn 1 from the goal lane's last cell into the final
		int[] goal = Step(3, 0, ParchisGameStep.State.MOVED, 1, 3, movedPawn: 1, usedDice: 0, movedTo: 76, message: ParchisGameStep.Message.GOAL);
		// Pawn 1 on 74, yellow's last lane cell, reaches the final at 76 with the 1 of die 0.
		goal[15] = 74;
		server.PushStep(user, W, goal);
		Assert.True(Engine.RunUntil(() => Moves().Count == 2));
		Assert.Equal((Vector2)Cell("goal_yellow/cell_final_1").position, (Vector2)Pawn(0, 1).transform.position);

		// No move: the blocked message, then the turn is skipped
		server.PushStep(user, W, Step(4, 0, ParchisGameStep.State.BLOCK, 2, 3));
		Assert.True(Engine.RunUntil(() => Moves().Count == 3));
		Assert.Equal(new byte[] { 4, 255, 255 }, Moves()[2]);
		Assert.Equal("block_move", scene.GetChildGameObject("InfoPlayer").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);

		// Pawn 2 on the goal lane's cell 5 takes 4: to the final and back down to cell 5
		int[] bounce = Step(5, 0, ParchisGameStep.State.MOVED, 4, 3, movedPawn: 2, usedDice: 0, movedTo: 73);
		// Pawn 2 on 73, yellow's goal 5, uses the 4 of die 0. The path passes beyond cell_goal_6
		// and comes back to end on it.
		bounce[16] = 73;
		server.PushStep(user, W, bounce);
		var visited = new List<Vector2>();
		Assert.True(Engine.RunUntil(() => { Vector2 at = Pawn(0, 2).transform.position; if (visited.Count == 0 || visited.Last() != at) visited.Add(at); return Moves().Count == 4; }));
		Vector2 lane6 = Cell("goal_yellow/cell_goal_6").position;
		Assert.True(visited.Any(v => v.x > lane6.x));
		Assert.Equal(lane6, visited.Last());
	}

	[Fact]
	public void GameOverShowsTheWinnerPointsCoinsAndARowPerPlayerContinueAsksToRepeatCloseGoesBackToTheLobby()
	{
		JoinTable();
		PopupEndGame popup = WinGame();
		// Seat 0 wins the 400 bag and 25 points.
		Assert.Equal(("You win!", "+400", "+25"), (popup.GetChildLabel("LabelTitle").text, popup.GetChildLabel("LabelCoins").text, popup.GetChildLabel("LabelPoints").text));
		Assert.Equal(new[] { "player0", "player1", "player2", "player3" }, popup.GetComponentsInChildren<EndRoundPlayerWidget>().Select(r => r.Player.Nickname).OrderBy(n => n));
		Tap(popup.GetChildButton("ButtonContinue"));
		// Continue asks the server to repeat the game; Close then returns to the lobby.
		Assert.True(Engine.RunUntil(() => server.TableRequests.Any(r => r.Key == "game.repeat")));
		scene.ClosePopup<PopupLoading>("PopupCreatingGame"); // what the repeated game's room join does
		Engine.Frame();
		Tap(popup.GetChildButton("ButtonClose"));
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is BaseLobbyScene && !Traveler.IsTraveling));
		// Leaving the table removes the scene from the open widget containers.
		Assert.DoesNotContain(Node.openWidgetContainers, c => ReferenceEquals(c, scene));
	}

	[Fact]
	public void APairGameEndingWithTheMostPointsFirstKeepsThePartnersAcrossTheTableTogether()
	{
		JoinTable(true);
		List<GameObject> boxes = Enumerable.Range(0, 4).Select(i => scene.GetChildGameObject("PlayerBox" + i)).ToList();
		// The points per seat are 10, 40, 20 and 30. The pairs are seats 0 and 2 (30) and seats 1
		// and 3 (70); the 70 pair comes first, with player1 and player3 ahead of player0 and
		// player2.
		PopupEndGame popup = scene.OpenPopup<PopupEndGame>(p => p.Init(true, 100, 25, boxes, new[] { 10, 40, 20, 30 }, 100, 400, true, true));
		Engine.Frame();
		Assert.Equal(("70", "30"), (popup.GetChildLabel("PairsResult/Pair0/LabelPairPoints").text, popup.GetChildLabel("PairsResult/Pair1/LabelPairPoints").text));
		Assert.Equal(new[] { "player1", "player3", "player0", "player2" }, Enumerable.Range(1, 4).Select(i =>
			popup.GetChildTransform("VirtualPlayerPairPosition" + i).GetComponentInChildren<EndRoundPlayerWidget>().Player.Nickname));
	}

	// The local player (seat 0) wins for 25 points: the end popup, spread out
	PopupEndGame WinGame()
	{
		var w = new SFSObject();
		// The winner seat is "w" as a byte; "p" is the points won.
		w.PutByte("w", 0);
		w.PutInt("p", 25);
		server.PushGameOver(user, w);
		Assert.True(Engine.RunUntil(() => scene.IsPopupOpen<PopupEndGame>()));
		Engine.Frame();
		PopupEndGame popup = scene.FindPopup<PopupEndGame>();
		// Spread so that the popup's buttons have taps of their own.
		Spread(popup.gameObject);
		return popup;
	}

	[Fact]
	public void ContinueAfterAWonGameAndTheServersNewRoomLoadTheTableAgainWhoseDiceRollOnATap()
	{
		JoinTable();
		Tap(WinGame().GetChildButton("ButtonContinue"));
		// Continue opens the creating-game loading popup, which the new room's join closes once
		// the table has started again.
		Assert.True(Engine.RunUntil(() => scene.IsPopupOpen<PopupLoading>("PopupCreatingGame")));
		server.JoinGameRoom(user, "game2", new SFSObject());
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() != scene && !Traveler.IsTraveling));
		StartGame();
		Assert.False(scene.IsPopupOpen<PopupLoading>());
		server.PushStep(user, W, Step(2, 0, ParchisGameStep.State.MOVE, 5, 3, movable: 0b0001, needsRoll: true));
		// With needsRoll set, the roll button appears, and tapping it starts the dice rolling.
		Button roll = scene.GetChildButton("select_roll_btn");
		Assert.True(Engine.RunUntil(() => roll.IsActive));
		Tap(roll);
		Assert.True(GameObject.Find("ParchisDice1").GetComponent<ParchisDice>().IsRolling());
	}

	[Fact]
	public void AWonGameWithAPrizeOfferedOpensDoubleOrNothingWhosePlayShowsTheNextOfferIfWonAndNoPlayIfLost()
	{
		JoinTable();
		// An offer after the win opens double or nothing with the 400 prize.
		server.DoubleOrNothingOffer = 400;
		WinGame();
		Assert.True(Engine.RunUntil(() => scene.IsPopupOpen<PopupDoubleOrNothing>()));
		PopupDoubleOrNothing popup = scene.FindPopup<PopupDoubleOrNothing>();
		Spread(popup.gameObject);
		Assert.Equal("400", popup.GetChildLabel("LabelPrize").text);

		// A won play shows 800 and the next offer 1600, formatted "1,600", and keeps Play
		// available; a lost play hides it. Each play sends one execute request.
		server.DoubleOrNothingWon = true;
		server.DoubleOrNothingWin = 800;
		server.DoubleOrNothingOffer = 1600;
		Tap(popup.GetChildButton("ButtonPlay"));
		Assert.True(Engine.RunUntil(() => popup.GetChildLabel("LabelResult").text == "You doubled it!"));
		Assert.Equal(("800", "1,600"), (popup.GetChildLabel("LabelPrize").text, popup.GetChildLabel("LabelNextPrize").text));
		Assert.True(popup.GetChildButton("ButtonPlay").IsActive);

		server.DoubleOrNothingWon = false;
		server.DoubleOrNothingWin = 0;
		Tap(popup.GetChildButton("ButtonPlay"));
		Assert.True(Engine.RunUntil(() => popup.GetChildLabel("LabelResult").text == "You lost it"));
		Assert.False(popup.GetChildButton("ButtonPlay").IsActive);
		Assert.Equal(2, server.TableRequests.Count(r => r.Key == "doubleOrNothing.execute"));
	}

	[Fact]
	public void ManualAbsentOpensWhenTheServerSaysAndReadyTellsTheServerThePlayerIsBackExitAsksFirst()
	{
		JoinTable();
		// The server's push opens the absent popup. Ready sends "game.manualAbsent" with "a" false
		// and clears the flag.
		server.PushManualAbsent(user);
		Assert.True(Engine.RunUntil(() => scene.IsPopupOpen<PopupManualAbsent>()));
		Assert.True(scene.ManualAbsentActive);
		PopupManualAbsent popup = scene.FindPopup<PopupManualAbsent>();
		Spread(popup.gameObject);
		Tap(popup.GetChildButton("ButtonReady"));
		Assert.True(Engine.RunUntil(() => server.TableRequests.Any(r => r.Key == "game.manualAbsent")));
		Assert.False(server.TableRequests.First(r => r.Key == "game.manualAbsent").Value.GetBool("a"));
		Assert.False(scene.ManualAbsentActive);

		// Exit opens a confirmation first; accepting it leads back to the lobby.
		scene.ExitGame();
		Engine.Frame();
		PopupExitGame exit = scene.FindPopup<PopupExitGame>();
		Spread(exit.gameObject);
		Tap(exit.GetChildButton("ButtonAccept"));
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is BaseLobbyScene && !Traveler.IsTraveling));
	}
}
