/*
 * Drives the client side of a four-player parchís board. Packed steps from the server ("p.s" and
 * the "ls" part of a player status) are bit-unpacked into ParchisGameStep objects and queued in
 * gameStepsBuffer. OnUpdate hands them one at a time to AdvanceGameStep whenever doingStep is
 * false. AdvanceGameStep starts a coroutine chosen by the step's state (choosing a move, animating
 * a move, a blocked turn), and each coroutine clears doingStep when it ends, so steps never
 * overlap. On the local player's turn, the dice, pawn, move and roll buttons or a pawn drag pick a
 * die and pawn, and SendMove reports the choice. selectedDice, selectedPawnIndex and
 * selectedPawnColor are shared by the selection, marking and drop code.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Sfs2X.Entities.Data;

using TaldaRio;
using TaldaRio.UI;
using TaldaRio.Events;
using TaldaRio.Extensions;

public class ParchisGameScene : GameScene
{
	/// <summary>
	/// Same object as gameClient, cast with as in OnStart, so it is null if the client is not a
	/// ParchisGameClient.
	/// </summary>
	private ParchisGameClient parchisGameClient;

	/// <summary>
	/// Alpha given to every sprite tagged cell_sel in OnAwake.
	/// </summary>
	public float SelectionCellsAlpha = 0.549f;

	/// <summary>
	/// Pawn objects indexed as [colour as int, pawn index 0–3], filled in InitBoard.
	/// </summary>
	private readonly GameObject[,] gamePawns = new GameObject[4, 4];
	public GameObject ParchisPawn;
	
	/// <summary>
	/// PawnMoveCellTime is the seconds for one cell hop and PawnInterCellTime the wait between
	/// hops; PawnAnimationsVelocity scales both at run time.
	/// </summary>
	public float PawnMoveCellTime = 0.3f;
	public float PawnInterCellTime = 0.15f;

	/// <summary>
	/// Non-null only while the local player drags a pawn; OnUpdate moves it with the pointer and
	/// DropPawnTouch clears it.
	/// </summary>
	private Button selectedPawn = null;

	/// <summary>
	/// Colour whose pawns the current step moves, set from GetTurnPlayerMoveIndex; together with
	/// selectedPawnIndex and selectedDice it names the move that the buttons, marks and drop test
	/// work on.
	/// </summary>
	PlayerColor selectedPawnColor;
	int selectedPawnIndex;
	int selectedDice = 0;

	/// <summary>
	/// Turn index of the previous step. AdvanceGameStep writes it only after PerformTurn, so
	/// PerformTurn compares against the previous step.
	/// </summary>
	int oldTurn = 0;
	/// <summary>
	/// Steps handled since the last StartGame; at zero AdvanceGameStep lays out the board first.
	/// </summary>
	int gameNumSteps = 0;
	/// <summary>
	/// Set when a pawn is dropped on its target, so DoBoardStepMoved moves it there in one short
	/// hop instead of walking it.
	/// </summary>
	bool moveByDrop = false;
	/// <summary>
	/// True while the dice sit on the board waiting for a roll; DoRollDices clears it, and the step
	/// coroutines wait on it.
	/// </summary>
	bool waitingRolling = false;
	/// <summary>
	/// Gate for AdvanceGameStep: true from the dequeue until the state's coroutine ends, so only
	/// one step plays at a time.
	/// </summary>
	bool doingStep = false; 
	
	Transform gameCells;
	Transform oldGameBoardSelect = null;
	
	GameObject markSelectedPawn;

	Transform dicesParent;
	ParchisDice dice1, dice2;

	Button pawnButton, moveButton, rollButton, dice1Button, dice2Button;
	ParchisDice dice1ButtonDice, dice2ButtonDice;

	/// <summary>
	/// Steps received from the server and not yet shown, oldest first.
	/// </summary>
	protected Queue<ParchisGameStep> gameStepsBuffer = new Queue<ParchisGameStep>();

	MiniGameInfo miniGameInfo;

	GameObject infoPlayer = null;

	/// <summary>
	/// prevState is the step shown before currentState; PerformRivalTurn reads it to tell whether
	/// the turn has just left the local player.
	/// </summary>
	protected ParchisGameStep prevState = null;
	protected ParchisGameStep currentState = null;

	/// <summary>
	/// Set once the select-pawn tutorial has been shown from a dice touch, so it is not shown
	/// again.
	/// </summary>
	bool diceSelected;
	List<ParchisPawn> allPawns;

	/// <summary>
	/// Set when the app resumes; the next OnUpdate then drops every queued step except the newest.
	/// </summary>
	bool pendingReconverSteps = false;
	
	protected override void OnAwake()
	{
		base.OnAwake ();

		miniGameInfo = GetChildTransform("MiniGameInfo").GetComponent<MiniGameInfo>();
		// Hides the info panel at once; forceHide lets this run before the game has started.
		UpdateMiniGameInfoVisibility(true);

		InitSelectionCellsAlpha(SelectionCellsAlpha);

		pendingReconverSteps = false;
		
		// Removed again in OnDie, so the handler does not outlive the scene.
		GlobalEventManager.AddListener<TaldaRio.UserSettings.SettingsChangedEvent>(OnSettingsChangedEvent);
	}
	
	protected override void OnDie ()
	{
		GlobalEventManager.RemoveListener<TaldaRio.UserSettings.SettingsChangedEvent>(OnSettingsChangedEvent);
		base.OnDie ();
	}

	void OnSettingsChangedEvent(TaldaRio.UserSettings.SettingsChangedEvent changedEvent)
	{
		switch(changedEvent.Name)
		{
		// Only the mode setting is handled; it makes each player box refresh its state.
		case ParchisGameClient.PARCHIS_PLAYER_CONFIG_NEWMODE:
			UpdatePlayerState();
			break;
		}
	}

	protected override void OnStart ()
	{
		base.OnStart ();

		// Fast rooms halve both pawn timings before anything animates: 0.3 s and 0.15 s become
		// 0.15 s and 0.075 s.
		if(gameClient.GetRoomFast())
		{
			PawnAnimationsVelocity(0.5f);
		}

		parchisGameClient = gameClient as ParchisGameClient;
		InitBoard();

		InitGame(4);
	}
	
	/// <summary>
	/// Multiplies rather than sets, so calls stack; DoBoardStepMoved pairs a 0.5 call with a 2.0
	/// call to get back to the previous speed.
	/// </summary>
	void PawnAnimationsVelocity(float modifier)
	{
		PawnMoveCellTime *= modifier;
		PawnInterCellTime *= modifier;
	}
	
	protected override void OnUpdate ()
	{
		base.OnUpdate ();

		// After a resume only the newest buffered step is kept, so the board jumps to the latest
		// state instead of replaying every missed step.
		if(pendingReconverSteps)
		{
			pendingReconverSteps = false;
			
			if(!gameStepsBuffer.IsEmpty())
			{
				ParchisGameStep lastStep = gameStepsBuffer.Last();
				gameStepsBuffer.Clear();
				gameStepsBuffer.Enqueue(lastStep);
			}
		}

		// Pointer input is handled only while this scene is the topmost open container and no
		// scene travel is running; the step queue below runs either way.
		WidgetContainer topWidgetContainer = openWidgetContainers[openWidgetContainers.Count-1];

		if(this == topWidgetContainer && !Traveler.IsTraveling)
		{
			// Stays zero unless it is the local player's turn; a touch takes precedence over the
			// mouse.
			Vector3 currentPos = Vector3.zero;
			if (currentState != null) {
				if (currentState.IsMyTurn ()) {
					if (Input.touchCount > 0) {
						Touch touch = Input.GetTouch (0);
						Vector3 pos = Camera.main.ScreenToWorldPoint (touch.position);
						currentPos = new Vector2 (pos.x, pos.y);
					} else if (Input.GetMouseButton (0)) {
						Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						currentPos = new Vector2 (pos.x, pos.y);
					}
				}
			}

			bool isTouching = Input.touchCount > 0 || Input.GetMouseButton(0);

			// While a pawn is held it follows the pointer in x and y and keeps its own z;
			// releasing drops it.
			if(selectedPawn)
			{
				if(isTouching)
				{
					selectedPawn.GetComponent<ParchisPawn>().PawnIsBeingDraged();
					Vector3 newPos = new Vector3();
					newPos.x = currentPos.x;
					newPos.y = currentPos.y;
					newPos.z = selectedPawn.transform.position.z;
					selectedPawn.transform.position = newPos;
				}
				else
				{
					DropPawnTouch();
				}
			}
		}

		// A new step starts only after the previous one has cleared doingStep.
		if(gameStepsBuffer.Count > 0 && !doingStep)
		{
			AdvanceGameStep();
		}
	}

	protected override void OnTouchBegan(TaldaRio.UI.UITypes.InputData input)
	{
	}

	protected override void OnLobbyJoin ()
	{
		base.OnLobbyJoin ();
		TravelToScene("LobbyScene");
	}
	
	protected override void InitGame(int maxPlayers)
	{
		base.InitGame(maxPlayers);

		ClearGameState();
	}

	void ClearGameState()
	{
	}
	
	protected override void RegisterServerCommands()
	{
		base.RegisterServerCommands ();

		// The "w" handler marks the game ended and opens the end popup; "p.s" carries one packed
		// game step.
		SubscribeToServerEvent("w", OnReceivedW);
		
		SubscribeToServerEvent("p.s", OnReceivedParchisStep);

		SubscribeToServerEvent("game.startcancel", OnGameStartCancel);
	}

	/// <summary>
	/// Unpacks fields packed most-significant bit first. fromBiteSize[i] is the width of field i,
	/// and fEnd counts the bits still unread in compressed[index]. A field that fits is shifted
	/// down and masked. A field that does not fit takes the low fEnd bits of this byte, shifts them
	/// up and ORs in the top bits of the next byte. Each field becomes one byte, so widths above 8
	/// do not fit. Example: widths {3, 7} over bytes 0xB6, 0xC0 give 5 (bits 101) and 91 (bits
	/// 10110 then 11).
	/// </summary>
	byte[] DecompressByteArray(byte[] compressed, int[] fromBiteSize)
	{
		byte[] decompressed = new byte[fromBiteSize.Length];

		int index = 0;

		// Bits left in the current byte; starts full.
		int fEnd = 8;

		for(int i=0; i<fromBiteSize.Length; i++)
		{
			if(fEnd >= fromBiteSize [i])
			{
				fEnd -= fromBiteSize [i];
				
				// Subtraction binds tighter than the shift, so the mask is 0xff >> (8 - width),
				// which keeps the low width bits.
				int v = (compressed [index] >> fEnd) & (0xff >> 8 - fromBiteSize [i]);

				decompressed [i] = (byte)v;

				// Byte used up exactly, so move on to the next one.
				if(fEnd == 0)
				{
					fEnd = 8;

					index += 1;
				}
			}
			else
			{
				// fEnd_g is how many bits of this field lie in the next byte.
				int fEnd_g = fromBiteSize [i] - fEnd;

				int v = (compressed [index] & (0xff >> 8 - fEnd)) << fEnd_g;

				fEnd = 8;

				index += 1;

				fEnd -= fEnd_g;

				v |= (compressed [index] >> fEnd) & (0xff >> 8 - fEnd_g);

				decompressed [i] = (byte)v;
			}
		}

		return decompressed;
	}

	void OnGameStartCancel(ServerCommand command)
	{
	}

	protected override void OnReceivedPlayerStatus(ServerCommand command)
	{
		base.OnReceivedPlayerStatus(command);

		// Sets the local colour before any step is built from this packet.
		ParchisGameStep.SetClientPlayerColor(playerPosition);

		SFSObject smartFoxElement = (SFSObject) command.SmartFoxEvent.Params["params"];

		// Only a status that carries an "ls" object goes on; without one, only the base handling
		// runs.
		if(!smartFoxElement.ContainsKey("ls"))
		{
			return;
		}

		// The first game data after joining or reconnecting starts the game and discards anything
		// queued before it.
		if(!gameStarted)
		{
			StartGame();

			gameStepsBuffer.Clear();

			gameNumSteps = 0;
		}

		CloseLoadingGameDataPopup();

		ISFSObject smartFoxElementBuff = smartFoxElement.GetObject("ls", null);

		if(smartFoxElementBuff != null)
		{
			// The step bytes sit under "s" and are unpacked with the widths in
			// ParchisGameStep.DECOMPRESS_BYTES; "lst", or 0 when absent, is the step's second
			// constructor argument.
			gameStepsBuffer.Enqueue(new ParchisGameStep(DecompressByteArray(smartFoxElementBuff.GetByteArray("s").Bytes, ParchisGameStep.DECOMPRESS_BYTES), smartFoxElement.GetLong("lst", 0L)));
		}
	}

	void OnReceivedParchisStep(ServerCommand command)
	{
		SFSObject smartFoxElement = (SFSObject) command.SmartFoxEvent.Params["params"];
		
		// Same first-packet handling as OnReceivedPlayerStatus; it runs even when the packet has
		// no step.
		if(!gameStarted)
		{
			StartGame();
			
			gameStepsBuffer.Clear();
			
			gameNumSteps = 0;
		}

		CloseLoadingGameDataPopup();

		if(!smartFoxElement.ContainsKey("s"))
		{
			return;
		}
		
		// Live steps pass 0 as the second argument, unlike the status snapshot.
		gameStepsBuffer.Enqueue(new ParchisGameStep(DecompressByteArray(smartFoxElement.GetByteArray("s").Bytes, ParchisGameStep.DECOMPRESS_BYTES), 0));
	}

	/// <summary>
	/// Dequeues one step and makes it current, syncs the base scene's turn and step, then starts
	/// the coroutine for its state. FINISH and NEW need no animation and free the queue at once.
	/// </summary>
	void AdvanceGameStep()
	{
		doingStep = true;

		// Runs before the dequeue, so it lays out the previously current state; UpdateBoard
		// returns at once while that is still null.
		if(gameNumSteps == 0)
		{
			UpdateBoard();
		}

		gameNumSteps ++;

		prevState = currentState;

		currentState = gameStepsBuffer.Dequeue();

		CloseLoadingGameDataPopup();
		
		currentTurn = (byte) currentState.GetTurnPlayerIndex();

		currentStep = currentState.GetStep();
		
		// Runs while oldTurn still holds the previous step's turn.
		PerformTurn ();

		ParchisGameStep.Message currentMessage = currentState.GetMessage();
		ParchisGameStep.State stepState = this.currentState.GetState();


		// The turn timer restarts from the server's elapsed milliseconds in these cases: a roll is
		// due, after a kill or goal, or when a MOVE or BLOCK step reports time already spent. For
		// example, 3500 becomes 3.5 s.
		if(this.currentState.NeedsRoll() || currentMessage == ParchisGameStep.Message.KILL || 
		   currentMessage == ParchisGameStep.Message.GOAL || 
		   (this.currentState.EllapsedTime > 0 && (stepState == ParchisGameStep.State.MOVE || stepState == ParchisGameStep.State.BLOCK)))
		{
			RestartCounter(this.currentState.EllapsedTime / 1000.0f);
		}

		switch(stepState)
		{
		case ParchisGameStep.State.MOVE:
			StartCoroutine(DoBoardStepMove());

			break;
			
		case ParchisGameStep.State.MOVED:
			StartCoroutine(DoBoardStepMoved());
			
			break;
			
		case ParchisGameStep.State.BLOCK:
			StartCoroutine(DoBoardStepBlocked());
			
			break;
			
		case ParchisGameStep.State.FINISH:
			doingStep = false;

			break;
			
		case ParchisGameStep.State.NEW:
			doingStep = false;

			break;
		}

		// Recorded after PerformTurn so the next step compares against this one.
		oldTurn = this.currentState.GetTurnPlayerIndex();

		CheckForOutHomeAnimation();
	}

	void OnReceivedW(ServerCommand command)
	{
		gameEnded = true;

		StopAllPlayerCounters(false);

		SFSObject smartFoxElement = (SFSObject) command.SmartFoxEvent.Params["params"];
		
		// A missing winner seat defaults to 1, and a missing "p" to 0 points.
		int position = smartFoxElement.ContainsKey("w") ? smartFoxElement.GetByte("w") : 1;
		int position2 = smartFoxElement.ContainsKey("w2") ? smartFoxElement.GetByte("w2") : -1; // This is for pairs, when the winner for a determinate user is his or her pair mate.

		int points = smartFoxElement.ContainsKey("p") ? smartFoxElement.GetInt("p") : 0;

		OpenPopup<PopupEndGame>((p)=>
		                        {
			// Runs when the popup opens, so it reads the player boxes as they are at that moment.
			long winnerId = playerBoxes[position].GetComponent<WidgetPlayerBox>().UserVars.TalsavikId;

			int[] stars = new int[playerBoxes.Count];

			for(int i=0; i<stars.Length; i++)
			{
				// Every seat but the winner's gets 10; the winner's gets 0.
				stars[i] = position != i ? 10 : 0;
			}

			Color localPlayerColor = ((ParchisWidgetPlayerBox) playerBoxesComponents[playerPosition]).CurrentColor;
			// The local player counts as a winner if either winner seat is theirs.
			p.Init(position == playerPosition || position2 == playerPosition, winnerId, points, playerBoxes, stars, gameClient.GetRoomBetCoins(), gameClient.GetRoomBagCoins(), gameClient.GetRoomPairs(), false, false, true, localPlayerColor);
		});
	}
	
	protected override void StartGame()
	{
		base.StartGame();

		bool fastSet = gameClient.GetRoomFast();
		
		bool pairsSet = gameClient.GetRoomPairs();
		long totalBagCoins = gameClient.GetRoomBagCoins();

		miniGameInfo.UpdateLabels(fastSet, pairsSet, totalBagCoins);
		
		// Colours are assigned once seats are known; OnReceivedLobbyUserVariables repeats this
		// while a game runs.
		UpdateTableColors();
	}
	
	protected override void OnReceivedLobbyUserVariables(ServerCommand command)
	{
		base.OnReceivedLobbyUserVariables(command);
		
		if(gameStarted)
		{
			UpdateTableColors();
		}
	}

	public void UpdatePlayerState()
	{
		foreach(var component in playerBoxesComponents)
		{
			var box = component as ParchisWidgetPlayerBox;
			if(box)
			{
				box.RefreshPlayerState();
			}
		}
	}

	protected override void OnApplicationPause(bool pauseStatus)
	{
		base.OnApplicationPause(pauseStatus);

		// Only on resume; the flag is consumed in the next OnUpdate.
		if(!pauseStatus)
		{
			pendingReconverSteps = true;
		}
	}

	/// <summary>
	/// Returns the board node for a position, which holds the cell_sel highlight child. Board cells
	/// are named from one, so PositionIndex 0 maps to cell_01. Types not listed, such as INVALID,
	/// return null.
	/// </summary>
	Transform GetGameBoardTransform(PlayerColor pawnColor, int pawnIndex, ParchisBoardPosition boardPos)
	{
		ParchisBoardPosition.Type type = boardPos.PositionType;
		
		switch(type)
		{
		case ParchisBoardPosition.Type.START:
		case ParchisBoardPosition.Type.SAFE:
		case ParchisBoardPosition.Type.LAST_COMMON:
		case ParchisBoardPosition.Type.COMMON: 
			return gameCells.FindChild("cell_" + (boardPos.PositionIndex+1).ToString("00"));

		case ParchisBoardPosition.Type.HOME: 
			return gameCells.FindChild("cell_home_" + boardPos.PositionColor.ToString().ToLower() + "/pawn_start_" + pawnIndex);	
			
		case ParchisBoardPosition.Type.GOAL: 
			return gameCells.FindChild("goal_" + boardPos.PositionColor.ToString().ToLower() + "/" + "cell_goal_" + (boardPos.PositionIndex+1));
			
		// FINAL returns the colour's goal node itself, not a per-pawn slot.
		case ParchisBoardPosition.Type.FINAL: 
			return gameCells.FindChild("goal_" + boardPos.PositionColor.ToString().ToLower());
		}
		
		return null;
	}
	
	/// <summary>
	/// Gives the on-screen spot for a pawn: the cell position, nudged 20 units so two pawns sharing
	/// a cell sit side by side. It looks in currentState for the first other pawn at the same
	/// position. The pawn with the lower colour, or the same colour and a lower index, moves +20
	/// and the other −20. Example: colour 1 pawn 2 sharing common index 30 with colour 2 pawn 0
	/// gets distSign +1 and direction right, so cell_31 plus (20, 0). With no other pawn there,
	/// distSign stays 0 and the pawn is centred.
	/// </summary>
	Vector2 GetGameBoardWorldCoordinate(PlayerColor pawnColor, int pawnIndex, ParchisBoardPosition boardPos)
	{
		float distSign = 0;
		bool found = false;
		for(int color = 0; color < 4 && !found; color++)
		{
			for(int pawn = 0; pawn < 4 && !found; pawn++)
			{
				if(pawnIndex == pawn && (int)pawnColor == color)
				{
					continue;
				}
				if(boardPos == currentState.GetPawnPosition((PlayerColor) color, pawn))
				{
					found = true;
					distSign = (int)pawnColor < color || (int)pawnColor == color && pawnIndex < pawn ? 1 : -1;
				}
			}
		}

		Vector2 direction = Vector2.zero;
		
		// Offsets run across the lane. Goal lanes of YELLOW and RED spread sideways and other goal
		// lanes vertically; common cells use the index ranges below.
		if(boardPos.PositionType == ParchisBoardPosition.Type.GOAL)
		{
			direction = boardPos.PositionColor == PlayerColor.YELLOW || boardPos.PositionColor == PlayerColor.RED ? Vector2.right : Vector2.up;
		}
		else if(boardPos.PositionIndex >= 0 && boardPos.PositionIndex <= 7)
		{
			direction = Vector2.right;
		}
		else if(boardPos.PositionIndex >= 25 && boardPos.PositionIndex <= 41)
		{
			direction = Vector2.right;
		}
		else if(boardPos.PositionIndex >= 59 && boardPos.PositionIndex <= 67)
		{
			direction = Vector2.right;
		}
		else
		{
			direction = Vector2.up;
		}
		
		direction *= 20.0f;
		
		ParchisBoardPosition.Type type = boardPos.PositionType;
		
		switch(type)
		{
		case ParchisBoardPosition.Type.START:
		case ParchisBoardPosition.Type.SAFE:
		case ParchisBoardPosition.Type.LAST_COMMON:
		case ParchisBoardPosition.Type.COMMON: 
			return (Vector2)gameCells.FindChild("cell_" + (boardPos.PositionIndex+1).ToString("00")).position + distSign * direction;

		case ParchisBoardPosition.Type.HOME: 
			// HOME and FINAL ignore the offset because each pawn has its own slot (pawn_start_N,
			// cell_final_N).
			return gameCells.FindChild("cell_home_" + boardPos.PositionColor.ToString().ToLower() + "/pawn_start_" + pawnIndex).position;
			
		case ParchisBoardPosition.Type.GOAL: 
			return (Vector2)gameCells.FindChild("goal_" + boardPos.PositionColor.ToString().ToLower() + "/" + "cell_goal_" + (boardPos.PositionIndex+1)).position + distSign * direction;
			
		case ParchisBoardPosition.Type.FINAL: 
			return gameCells.FindChild("goal_" + boardPos.PositionColor.ToString().ToLower() + "/" + "cell_final_" + pawnIndex).position;
		}
		
		return Vector2.zero;
	}

	/// <summary>
	/// Order yellow, blue, red, green; UpdateTableColors indexes this list by seat.
	/// </summary>
	List<Color> GetBasicColors()
	{
		List<Color> bColors = new List<Color>();
		
		bColors.Add(GetBasicColor(PlayerColor.YELLOW));
		bColors.Add(GetBasicColor(PlayerColor.BLUE));
		bColors.Add(GetBasicColor(PlayerColor.RED));
		bColors.Add(GetBasicColor(PlayerColor.GREEN));

		return bColors;
	}

	public static Color GetBasicColor(PlayerColor color)
	{
		switch(color)
		{
		case PlayerColor.YELLOW:
		// Colours not listed fall back to yellow.
		default:
			return new Color32 (255, 204, 0, 255);
		case PlayerColor.BLUE:
			return new Color32 (0, 138, 213, 255);
		case PlayerColor.RED:
			return new Color32 (239, 53, 24, 255);
		case PlayerColor.GREEN:
			return new Color32 (0, 186, 65, 255);
		}
	}

	/// <summary>
	/// Gives each seat a distinct colour. A seat whose user has a ParchisPawnColor benefit keeps
	/// that colour unless an earlier seat already took the same one; otherwise the seat goes to the
	/// pending list. Benefit colours are applied first and their matching basic colour is marked
	/// taken. A pending seat gets the basic colour of its own index if still free, else the first
	/// free one. Example: seat 0's benefit resolves to the blue basic colour and seat 1 has none;
	/// blue is then taken, so seat 1 gets yellow.
	/// </summary>
	void UpdateTableColors()
	{
		List<Color> listBasicColors = GetBasicColors();
		List<Pair<Color, bool>> colorsAvailables = new List<Pair<Color, bool>>(); 
		
		for(int i=0; i<listBasicColors.Count; i++)
		{
			colorsAvailables.Add(new Pair<Color, bool>(listBasicColors [i], false));			
		}

		List<Pair<ParchisWidgetPlayerBox, Benefit>> wBoxPosColor = new List<Pair<ParchisWidgetPlayerBox, Benefit>>();
		
		// Four slots, one per seat index, so the later loops can index by seat.
		for(int j=0; j<4; j++)
		{
			wBoxPosColor.Add(null);
		}

		List<ParchisWidgetPlayerBox> wBoxPendingColors = new List<ParchisWidgetPlayerBox>();
		
		for(int k=0; k<4; k++)
		{
			wBoxPendingColors.Add(null);
		}


		for(int i=0; i<playerBoxes.Count; i++)
		{
			ParchisWidgetPlayerBox wBoxC = playerBoxesComponents[i] as ParchisWidgetPlayerBox;

			Benefit pawnColor = wBoxC.UserVars.Benefits.Find(b => b.Description == Benefit.BenefitDesc.ParchisPawnColor);
			// The benefit colour is resolved with this seat's basic colour as its argument, for
			// both sides of the comparison.
			if(pawnColor != null && wBoxPosColor.Find(b => b != null && b.Second.GetParchisPawnColor(listBasicColors[i]) == pawnColor.GetParchisPawnColor(listBasicColors[i])) == null)
			{
				wBoxPosColor [i] = new Pair<ParchisWidgetPlayerBox, Benefit>(wBoxC, pawnColor);
			}
			else
			{
				wBoxPendingColors [i] = wBoxC;
			}
		}

		// Update colors:
		for(int i=0; i<wBoxPosColor.Count; i++)
		{
			if(wBoxPosColor [i] != null)
			{
				Color color = wBoxPosColor [i].Second.GetParchisPawnColor(listBasicColors [i]);
				wBoxPosColor [i].First.SetPlayerColor(color);
				wBoxPosColor [i].First.SetUserColor(color);

				// A benefit colour that is not one of the basic colours marks nothing as taken.
				Pair<Color, bool> pColor = colorsAvailables.Find(b => b != null && b.First == color);
				
				if(pColor != null)
				{
					colorsAvailables[colorsAvailables.IndexOf(pColor)] = new Pair<Color, bool>(pColor.First, true);
				}
			}
		}

		// Update pending colors:
		for(int i=0; i<wBoxPendingColors.Count; i++)
		{
			if(wBoxPendingColors[i] != null)
			{
				Pair<Color, bool> pColor = colorsAvailables[i];

				if(pColor.Second)
				{
					// Null when every colour is taken; that seat then keeps its current colour.
					pColor = colorsAvailables.Find(b => !b.Second);
				}

				if(pColor != null)
				{
					wBoxPendingColors [i].SetPlayerColor(pColor.First);
					wBoxPendingColors [i].SetUserColor(pColor.First);
					
					colorsAvailables[colorsAvailables.IndexOf(pColor)] = new Pair<Color, bool>(pColor.First, true);
				}
			}
		}
	}

	/// <summary>
	/// On 4:3 screens each control moves under its "virtual_" counterpart and takes that node's
	/// place and scale.
	/// </summary>
	void ScaleForAspectRatio4X3()
	{
		string[] buttonNames = {"select_pawn_btn", "select_move_btn", "select_dice_1_holder", "select_dice_2_holder", "select_roll_btn"};
		
		foreach(string buttonName in buttonNames)
		{
			Transform buttonTransform = GetChildTransform(buttonName);
			Transform virtualButtonTransform = GetChildTransform(string.Format("virtual_{0}", buttonTransform.name));
			
			buttonTransform.parent = virtualButtonTransform;
			buttonTransform.localPosition = Vector3.zero;
			buttonTransform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Finds the board nodes, builds the sixteen pawns hidden, wires every button and die, and
	/// hides the controls. UpdateBoard also calls it when gameCells is still unset.
	/// </summary>
	void InitBoard()
	{
		pawnButton = GetChildButton("select_pawn_btn");
		rollButton = GetChildButton("select_roll_btn");
		moveButton = GetChildButton("select_move_btn");

		doingStep = false;
		
		gameCells = transform.FindChild("Background/Anchor (Middle Center)/parchis_board/normal_cells");

		bool setPairs = gameClient.GetRoomPairs();
		// The band on each home shows only in pair rooms.
		gameCells.FindChild("cell_home_blue/band_color").SetActive(setPairs);
		gameCells.FindChild("cell_home_red/band_color").SetActive(setPairs);
		gameCells.FindChild("cell_home_green/band_color").SetActive(setPairs);
		gameCells.FindChild("cell_home_yellow/band_color").SetActive(setPairs);

		markSelectedPawn = GameObject.Find("pawn_mark_sel");
		markSelectedPawn.SetActive(false);

		Transform pawnsParent = transform.FindChild("Pawns");
		
		allPawns = new List<ParchisPawn>();
		
		for(int colorIdx = 0; colorIdx < 4; colorIdx++)
		{
			PlayerColor pawnColor = (PlayerColor) colorIdx;
			ParchisWidgetPlayerBox playerBox = (ParchisWidgetPlayerBox) playerBoxesComponents.Find(box => ((ParchisWidgetPlayerBox) box).Player == pawnColor);

			for(int pawnIdx = 0; pawnIdx < 4; pawnIdx++)
			{
				GameObject pawn = InstantiateObject(ParchisPawn, pawnsParent.transform);
				// Spreads the four pawns of one colour 0.01 apart in depth.
				pawn.transform.position += 0.01f * pawnIdx * Vector3.forward;
				
				// A for loop variable is shared across iterations, so the lambdas need this
				// per-iteration copy; without it every pawn would report index 4.
				int localPawnPos = pawnIdx;
				
				ParchisPawn pawnComponent = pawn.GetComponent<ParchisPawn>();
				
				pawnComponent.OnBeginTouch = (p) => SelectPawnTouch(p, localPawnPos);
				pawnComponent.OnTouched = (p) => DropPawnTouch();
				allPawns.Add(pawnComponent);
				
				// Sorting order is 6 + (colour + pawn) * 2; for example, colour 2 pawn 1 gives 12.
				int renderingSortType = 6 + (colorIdx + pawnIdx) * 2;
				
				pawnComponent.Init (pawnColor, localPawnPos, renderingSortType);
				playerBox.RegisterPawn(pawnComponent);
				
				gamePawns[colorIdx,pawnIdx] = pawn;

				// Stays hidden until UpdateBoard finds a valid position for it.
				gamePawns[colorIdx,pawnIdx].SetActive(false);	

			}
		}

		pawnButton.OnTouched += (_) => {CyclePawnButton();};
		rollButton.OnTouched += (_) => {RollDicesButton();};
		moveButton.OnTouched += (_) => {MovePawnButton();};

		dice1Button = GetChildButton("select_dice_1_btn");
		dice1Button.OnTouched += (_) => 
		{
			// The first touch on a die during a tutorial turn of the local player shows the
			// select-pawn hint, once.
			if(parchisGameClient.showTutorial && currentState.IsMyTurn() && !diceSelected)
			{
				ShowTutorialPopup(PopupTutorialParchis.Steps.SelectPawn);
				diceSelected = true;
			}

			SelectDiceMove(0);
		};

		dice2Button = GetChildButton("select_dice_2_btn");
		dice2Button.OnTouched += (_) => 
		{
			if(parchisGameClient.showTutorial && currentState.IsMyTurn() && !diceSelected)
			{
				ShowTutorialPopup(PopupTutorialParchis.Steps.SelectPawn);
				diceSelected = true;
			}

			SelectDiceMove(1);
		};

		dice1ButtonDice = dice1Button.transform.FindChild("but_dice").GetComponent<ParchisDice>();
		dice2ButtonDice = dice2Button.transform.FindChild("but_dice").GetComponent<ParchisDice>();

		dice1 = GameObject.Find("ParchisDice1").GetComponent<ParchisDice>();
		// The on-board dice either trigger a pending roll or pick a die, through DiceButtonClick.
		dice1.OnTouched += (_) => 
		{
			if(parchisGameClient.showTutorial && currentState.IsMyTurn() && !diceSelected)
			{
				ShowTutorialPopup(PopupTutorialParchis.Steps.SelectPawn);
				diceSelected = true;
			}

			DiceButtonClick(0);
		};

		dice2 = GameObject.Find("ParchisDice2").GetComponent<ParchisDice>();
		dice2.OnTouched += (_) => 
		{
			if(parchisGameClient.showTutorial && currentState.IsMyTurn() && !diceSelected)
			{
				ShowTutorialPopup(PopupTutorialParchis.Steps.SelectPawn);
				diceSelected = true;
			}

			DiceButtonClick(1);
		};

		dicesParent = transform.FindChild("Dices");

		infoPlayer = transform.FindChild("InfoPlayer").gameObject;
		infoPlayer.SetActive(false);

		if(AspectRatio == ScreenAspectRatio.Ratio4X3)
		{
			ScaleForAspectRatio4X3();
		}
		
		// All controls start hidden; the step coroutines show them on the local player's turn.
		rollButton.gameObject.SetActive(false);
		pawnButton.gameObject.SetActive(false);
		moveButton.gameObject.SetActive(false);
		dice1Button.gameObject.SetActive(false);
		dice2Button.gameObject.SetActive(false);

		UpdateMiniGameInfoVisibility(false);
	}

	/// <summary>
	/// Every cell_sel highlight gets the alpha and starts hidden; UpdateMovementMarks later shows
	/// one at a time.
	/// </summary>
	void InitSelectionCellsAlpha(float alpha)
	{
		foreach(GameObject cellSel in GameObject.FindGameObjectsWithTag("cell_sel"))
		{
			tk2dBaseSprite sprite = cellSel.GetComponent<tk2dBaseSprite>();
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
			sprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Snaps every pawn to its currentState position without animation and hides pawns whose
	/// position is INVALID. Each placed pawn has touch disabled; UpdateMovementMarks re-enables the
	/// legal ones.
	/// </summary>
	void UpdateBoard()
	{
		if(currentState == null)
		{
			return;
		}
		
		if(gameCells == null ) // Hubo un caso en que se llamaba antes de tiempo y rompia todo el cliente...
		{
			InitBoard();
		}
		
		for(int i=0; i<4; i++)
		{
			PlayerColor pawnColor = (PlayerColor) i;
			
			for(int j=0; j<4; j++)
			{
				ParchisBoardPosition pawnBoardPos = currentState.GetPawnPosition(pawnColor, j);
				
				if(pawnBoardPos.PositionType != ParchisBoardPosition.Type.INVALID)
				{
					gamePawns[i, j].GetComponent<Button>().Enable(false);
				
					Vector2 pawnWorldPos = GetGameBoardWorldCoordinate(pawnColor, j, pawnBoardPos);
				
					Vector3 newPos = new Vector3();
					newPos.x = pawnWorldPos.x;
					newPos.y = pawnWorldPos.y;
					newPos.z = gamePawns[i, j].transform.position.z;
					gamePawns[i, j].transform.position = newPos;
				
					if(!gamePawns[i,j].activeSelf)
					{
						gamePawns[i,j].SetActive(true);
					}
				}
				else 
				{
					if(gamePawns[i,j].activeSelf)
					{
						gamePawns[i,j].SetActive(false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Plays a MOVE step. It shows the controls to the local player, or the dice states to others,
	/// then runs or waits for the roll and shows the step's message. On the local turn it then
	/// preselects a legal die and pawn; if there is none, it shows the block message and asks the
	/// server to skip. It clears doingStep last.
	/// </summary>
	IEnumerator DoBoardStepMove()
	{
		selectedPawnColor = currentState.GetTurnPlayerMoveIndex();
		
		UpdateBoard();

		markSelectedPawn.SetActive(false);

		if(currentState.IsMyTurn())
		{
			// Roll when a roll is due, otherwise move, plus the pawn cycle button only if more
			// than one pawn can use the selected die.
			AnimateButtonVisibility(rollButton, currentState.NeedsRoll());
			AnimateButtonVisibility(moveButton, !currentState.NeedsRoll());
			AnimateButtonVisibility(pawnButton, !currentState.NeedsRoll() && currentState.HowManyPawnCanMove(selectedDice) > 1);
			AnimateButtonVisibility(dice1Button, !currentState.NeedsRoll() && currentState.IsDiceEnabled(0) && !currentState.IsBonus());
			AnimateButtonVisibility(dice2Button, !currentState.NeedsRoll() && currentState.IsDiceEnabled(1) && !currentState.IsBonus());
		}
		else
		{
			dice1.SetDiceState(currentState.IsDiceEnabled(0) ? ParchisDice.DiceState.NORMAL : ParchisDice.DiceState.DISABLED);
			dice2.SetDiceState(currentState.IsDiceEnabled(1) ? ParchisDice.DiceState.NORMAL : ParchisDice.DiceState.DISABLED);
		}

			dice1.Enable(currentState.IsDiceEnabled(0) && currentState.IsMyTurn());
			dice2.Enable(currentState.IsDiceEnabled(1) && currentState.IsMyTurn());
		
		// With nothing queued the player rolls by touch; if later steps are already waiting, the
		// roll animates at once to catch up.
		if(currentState.NeedsRoll())
		{
			if(gameStepsBuffer.Count <= 0)
			{
				AllowRollOnClickDice();

				UpdateMiniGameInfoVisibility(false);
			}
			else
			{
				yield return StartCoroutine(DoRollDices());
			}
		}

		float timeStamp = Time.realtimeSinceStartup;

		if(parchisGameClient.showTutorial && currentState.IsMyTurn() && currentState.NeedsRoll())
		{
			yield return new WaitForSeconds(4.5f);
			ShowTutorialPopup(PopupTutorialParchis.Steps.RollDice);
		}

		// Waits for the roll. The roll is forced after 5 s of real time, once turnTimeProgressLeft
		// falls below roomTimeTurn minus 5, when more steps arrive, or at once in fast rooms.
		// During a local tutorial turn it is never forced, so the player must roll.
		while(waitingRolling)
		{
			yield return null;
			
			if((Time.realtimeSinceStartup - timeStamp) > 5.0f || 
			   turnTimeProgressLeft < (roomTimeTurn - 5.0f) ||
			   gameStepsBuffer.Count > 0 ||
			   parchisGameClient.GetRoomFast())
			{
				if(!parchisGameClient.showTutorial || !currentState.IsMyTurn())
				{
					yield return StartCoroutine(DoRollDices());
				}
				else
				{
					yield return 1;
				}
			}
		}

		ParchisGameStep.Message currentMessage = currentState.GetMessage();
		
		if(currentMessage == ParchisGameStep.Message.USELESS_KILL ||
		   currentMessage == ParchisGameStep.Message.KILL || 
		   currentMessage == ParchisGameStep.Message.USELESS_GOAL ||
		   currentMessage == ParchisGameStep.Message.GOAL || 
		   currentMessage == ParchisGameStep.Message.BREAK_WALL)
		{
			StartCoroutine(ShowInfoAnim());
		}
		
		// Useless kill and goal messages are shown briefly and removed here; the others stay up
		// until a later HideInfoAnim.
		if(currentMessage == ParchisGameStep.Message.USELESS_KILL || 
		   currentMessage == ParchisGameStep.Message.USELESS_GOAL)
		{
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(HideInfoAnim());
		}


		if(currentState.IsMyTurn() && !waitingRolling)
		{
			if(currentState.AnyPawnCanMove())
			{
				// Keeps the previous pawn with the first enabled die when that move is legal.
				// Otherwise it takes the first legal pair, scanning pawns 0–3 and, for each pawn,
				// die 0 then die 1. Example: pawn 2 cannot use die 0 and pawn 0 can use die 1, so
				// die 1 and pawn 0 are selected.
				int npawn = selectedPawnIndex;

				int ndice = 0;
				if(currentState.IsDiceEnabled(0))
				{
					ndice = 0;
				}
				else
				{
					ndice = 1;
				}

				bool pending = currentState.PawnCanMove(ndice, npawn);

				if(!pending)
				{
					npawn = 0;
					for(; npawn < 4; npawn++)
					{
						for(ndice = 0; ndice < 2; ndice++)
						{
							if(currentState.PawnCanMove(ndice, npawn))
							{
								pending = true;
								break;
							}
						}

						if(pending)
						{
							break;
						}
					}
				}

				// Die first, since SelectPawnMove checks legality against selectedDice.
				SelectDiceMove(ndice);
				SelectPawnMove(npawn);

				UpdateMovementMarks();

				AnimateButtonVisibility(rollButton, false);
				AnimateButtonVisibility(pawnButton, currentState.HowManyPawnCanMove(selectedDice) > 1);
				AnimateButtonVisibility(moveButton, true);
				AnimateButtonVisibility(dice1Button, currentState.IsDiceEnabled(0) && !currentState.IsBonus());
				dice1ButtonDice.SetDiceValue(currentState.GetDice(0));
				AnimateButtonVisibility(dice2Button, currentState.IsDiceEnabled(1) && !currentState.IsBonus());
				dice2ButtonDice.SetDiceValue(currentState.GetDice(1));

				UpdateMiniGameInfoVisibility(false);
			}
			else
			{
				yield return StartCoroutine(ShowInfoAnim());
				
				yield return new WaitForSeconds(1.0f);
				
				yield return StartCoroutine(HideInfoAnim());

				// No pawn can move, so the server is told to skip this step.
				parchisGameClient.SkipBlockedTurn(currentStep);
			}
		}

		doingStep = false;
	}

	/// <summary>
	/// Plays a MOVED step. It hides the controls and walks the moved pawn cell by cell, from the
	/// position GetPawnPosition reports to GetMovedPawnPosition. It then plays the capture
	/// animation for pawns sent home, and on the local turn reports completion with SendMove.
	/// </summary>
	IEnumerator DoBoardStepMoved()
	{
		AnimateButtonVisibility(rollButton, false);
		AnimateButtonVisibility(pawnButton, false);
		AnimateButtonVisibility(moveButton, false);
		AnimateButtonVisibility(dice1Button, false);
		AnimateButtonVisibility(dice2Button, false);
		
		UpdateMiniGameInfoVisibility(false);
		
		markSelectedPawn.SetActive(false);
		
		yield return StartCoroutine(HideInfoAnim());
		
		ParchisGameStep.Message currentMessage = currentState.GetMessage();
		
		if(currentMessage == ParchisGameStep.Message.BREAK_WALL)
		{
			StartCoroutine(ShowInfoAnim());
		}

		PlayerColor movePawnColor = currentState.GetTurnPlayerMoveIndex();
		int movePawnIndex = currentState.GetMovedPawnIndex();

		ParchisBoardPosition boardPos = currentState.GetPawnPosition(movePawnColor, movePawnIndex);
		
		ParchisBoardPosition lastPos = currentState.GetMovedPawnPosition();
		
		int movePosDiff = lastPos.PositionIndex - boardPos.PositionIndex;
		
		// Detects a bounce in the goal lane: both ends are goal cells, and the destination is
		// behind the start or fewer cells ahead than the die. isBouncingOn keeps the loop going
		// past lastPos until a FINAL cell is reached; after that, NextPosition must lead back to
		// lastPos for the loop to stop. Example: goal index 3 to goal index 1 gives a difference
		// of −2, so the pawn bounces.
		bool isBouncingOn = lastPos.PositionType == ParchisBoardPosition.Type.GOAL && boardPos.PositionType == ParchisBoardPosition.Type.GOAL &&
			(movePosDiff <= 0 || movePosDiff < currentState.GetDice(currentState.GetUsedDiceIndex()));
		
		// Kills and goals walk at double speed; the matching 2.0 call below restores it.
		bool acceleratePawns = currentMessage == ParchisGameStep.Message.KILL || currentMessage == ParchisGameStep.Message.GOAL;
		if(acceleratePawns)
		{
			PawnAnimationsVelocity(0.5f);
		}
		
		while(boardPos != lastPos || isBouncingOn)
		{
			boardPos.NextPosition(movePawnColor);
			
			// A dropped pawn skips the walk and goes straight to the destination in one 0.05 s
			// hop.
			if(moveByDrop)
			{
				isBouncingOn = false;
				boardPos = lastPos;
			}
			
			gamePawns[(int)movePawnColor, movePawnIndex].GetComponent<Node>().RunAction(new NodeActionMoveTo(moveByDrop ? 0.05f : PawnMoveCellTime, GetGameBoardWorldCoordinate(movePawnColor, movePawnIndex, boardPos), true), null);
			
			PersistentSingleton<AudioManager, ReuseGameObject>.GetInstance().PlaySound("pawn-step");

			if(boardPos.PositionType == ParchisBoardPosition.Type.FINAL)
			{
				isBouncingOn = false;
			}

			yield return new WaitForSeconds(PawnInterCellTime);
		}
		
		if(acceleratePawns)
		{
			PawnAnimationsVelocity(2.0f);
		}
		
		yield return new WaitForSeconds(PawnInterCellTime);
		
		if(currentMessage == ParchisGameStep.Message.USELESS_KILL ||
		   currentMessage == ParchisGameStep.Message.KILL ||
		   currentMessage == ParchisGameStep.Message.USELESS_GOAL ||
		   currentMessage == ParchisGameStep.Message.GOAL)
		{
			yield return StartCoroutine(ShowInfoAnim());
		}
		
		if(currentMessage == ParchisGameStep.Message.USELESS_KILL ||
		   currentMessage == ParchisGameStep.Message.USELESS_GOAL)
		{
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(HideInfoAnim());
		}
		
		// Any pawn of another colour on the destination is shown dying and reborn at home. Only
		// the first match per colour is handled, because the break leaves only the inner loop.
		if(currentState.IsKillStep())
		{
			for(int color = 0; color < 4; color++)
			{
				PlayerColor chipColor = (PlayerColor) color;

				for(int chipNum = 0; chipNum < 4; chipNum++)
				{
					ParchisBoardPosition pawnBoardPos = currentState.GetPawnPosition(chipColor, chipNum);
					if(pawnBoardPos == lastPos && movePawnColor != chipColor)
					{
						PersistentSingleton<AudioManager, ReuseGameObject>.Instance.PlaySound("bomb");

						tk2dSpriteAnimator eatenPawn = gamePawns[color, chipNum].GetComponent<tk2dSpriteAnimator>();
						tk2dSpriteAnimator eatenPawnL = eatenPawn.transform.FindChild("pawn_light").GetComponent<tk2dSpriteAnimator>();
						// Visibility is saved and restored, so the death animation does not change
						// whether the pawn was shown.
						bool eatenPawnVisible = eatenPawn.IsVisible();
						bool eatenPawnLVisible = eatenPawnL.IsVisible();
						eatenPawn.PlayFromFrame("pawn_dead", 0);
						eatenPawnL.PlayFromFrame("pawn_dead_light", 0);
						eatenPawn.SetVisible(true);
						eatenPawnL.SetVisible(true);
						while(eatenPawn.Playing)
						{
							yield return null;
						}
						eatenPawn.SetVisible(eatenPawnVisible);
						eatenPawnL.SetVisible(eatenPawnLVisible);

						// Builds a HOME position for the eaten pawn so GetGameBoardWorldCoordinate
						// returns its own start slot.
						ParchisBoardPosition homePos = new ParchisBoardPosition(0) { PositionIndex=0, 
							PositionColor = chipColor, 
							PositionType = ParchisBoardPosition.Type.HOME };
						
						Vector2 worldHomePos = GetGameBoardWorldCoordinate(chipColor, chipNum, homePos);
						
						eatenPawn.transform.position = new Vector3(worldHomePos.x, worldHomePos.y, eatenPawn.transform.position.z);

						eatenPawn.PlayFromFrame("pawn_born", 0);
						eatenPawnL.PlayFromFrame("pawn_born_light", 0);
						while(eatenPawn.Playing)
						{
							yield return null;
						}
						eatenPawn.PlayFromFrame("pawn", 0);
						eatenPawnL.PlayFromFrame("pawn_light", 0);

						break;
					}
				}
			}
		}

		// Si soy yo quien envio la jugada, envio un paquete para que se recojan los resultados:
		if(currentState.IsMyTurn())
		{
			parchisGameClient.SendMove(currentStep, -1, -1);
		}

		markSelectedPawn.SetActive(false);
		
		// Turns off the destination highlight.
		if(oldGameBoardSelect)
		{
			oldGameBoardSelect.gameObject.SetActive(false);
			oldGameBoardSelect = null;
		}

		// Reset last, so the next MOVED step walks normally.
		moveByDrop = false;
		doingStep = false;
	}

	protected override void PerformTurn()
	{
		// Turn sounds play only when the turn changes between steps, not on every step of the same
		// turn.
		if(oldTurn != currentState.GetTurnPlayerIndex())
		{
			if(IsLocalPlayerTurn(currentTurn))
			{
				PerformPlayerTurn();
			}
			else
			{
				PerformRivalTurn();
			}
		}
		
		base.PerformTurn();
	}

	private void PerformPlayerTurn()
	{
		PersistentSingleton<AudioManager, ReuseGameObject>.GetInstance().PlaySound("turno");
	}
	
	private void PerformRivalTurn()
	{
		PersistentSingleton<AudioManager, ReuseGameObject>.GetInstance().PlaySound("turnoRival");

		// The advice shows only when the turn has just passed from the local player to a rival.
		if(prevState != null && prevState.IsMyTurn())
		{
			ParchisGameClient.ShowConditionalNewModeAdvice();
		}
	}

	/// <summary>
	/// Plays a BLOCK step. It shows the controls, then lets the local player roll or forces the
	/// roll under the same limits as DoBoardStepMove. It then runs the block message for a second
	/// and, on the local turn, asks the server to skip.
	/// </summary>
	IEnumerator DoBoardStepBlocked()
	{
		selectedPawnColor = currentState.GetTurnPlayerMoveIndex();
		
		UpdateBoard();

		if(currentState.IsMyTurn())
		{
			AnimateButtonVisibility(rollButton, currentState.NeedsRoll());
			AnimateButtonVisibility(pawnButton, !currentState.NeedsRoll());
			AnimateButtonVisibility(moveButton, !currentState.NeedsRoll());
			AnimateButtonVisibility(dice1Button, !currentState.NeedsRoll() && currentState.IsDiceEnabled(0) && !currentState.IsBonus());
			AnimateButtonVisibility(dice2Button, !currentState.NeedsRoll() && currentState.IsDiceEnabled(1) && !currentState.IsBonus());

			UpdateMiniGameInfoVisibility(false);
		}
		
		if(currentState.NeedsRoll())
		{
			if(currentState.IsMyTurn())
			{
				dice1.Enable(true);
				dice2.Enable(true);
				AllowRollOnClickDice();
			}
			
			float timeStamp = Time.realtimeSinceStartup;
			// Unlike DoBoardStepMove, this wait does not check the tutorial before forcing the
			// roll.
			while(waitingRolling)
			{
				if((Time.realtimeSinceStartup - timeStamp) > 5.0f || turnTimeProgressLeft < (roomTimeTurn - 5.0f) ||
				   gameStepsBuffer.Count > 0 ||
				   parchisGameClient.GetRoomFast())
				{
					yield return StartCoroutine(DoRollDices());
				}
				else
				{
					yield return null;
				}
			}
		}
		
		yield return StartCoroutine(ShowInfoAnim());
        yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(HideInfoAnim());
		
		if(currentState.IsMyTurn())
		{
			parchisGameClient.SkipBlockedTurn(currentStep);
		}
		
		doingStep = false;
	}
	
	/// <summary>
	/// Puts the dice on the mover's home dice_mark, ready to roll, and sets waitingRolling; a dice
	/// touch or the wait loops turn that into DoRollDices.
	/// </summary>
	void AllowRollOnClickDice()
	{
		dicesParent.gameObject.SetActive(true);

		// Setting the parent keeps the world scale, so the saved local scale is put back.
		Vector3 scale = dicesParent.localScale;
		dicesParent.parent = gameCells.FindChild("cell_home_" + selectedPawnColor.ToString().ToLower() + "/dice_mark");
		dicesParent.localPosition = Vector3.zero;
		dicesParent.localScale = scale;
		
		dice1.SetDiceState(ParchisDice.DiceState.NORMAL);
		dice1.PreRoll();
		dice2.SetDiceState(ParchisDice.DiceState.NORMAL);
		dice2.PreRoll();

		waitingRolling = true;
	}

	/// <summary>
	/// Sends only a legal move; an illegal selection sends nothing. Any move attempt on the local
	/// turn switches the tutorial off.
	/// </summary>
	void MovePawnButton()
	{
		if(currentState.PawnCanMove(selectedDice, selectedPawnIndex))
		{
			parchisGameClient.SendMove(currentStep, selectedPawnIndex, selectedDice);
		}
		
		if(parchisGameClient.showTutorial && currentState.IsMyTurn())
		{
			ClosePopup<PopupTutorialParchis>();

			parchisGameClient.showTutorial = false;
		}
	}
	
	void DiceButtonClick(int diceIndex)
	{
		// Touches during the roll animation are ignored.
		if(dice1.IsRolling() || dice2.IsRolling())
		{
			return;
		}

		if(waitingRolling)
		{
			// If the dices are showed on screen to perform the roll, force the animation now
			StartCoroutine(DoRollDices());
		}
		else
		{
			SelectDiceMove(diceIndex);
		}
	}

	void RollDicesButton()
	{
		StartCoroutine(DoRollDices());
	}
	
	/// <summary>
	/// Spins both dice with a random stagger of up to 0.1 s and keeps them spinning for 0.5–0.75 s.
	/// It then shows the values already in currentState and clears waitingRolling, which releases
	/// the step coroutines' wait loops.
	/// </summary>
	IEnumerator DoRollDices()
	{
		dicesParent.gameObject.SetActive(true);

		Vector3 dicesScale = dicesParent.localScale;
		dicesParent.parent = gameCells.FindChild("cell_home_" + selectedPawnColor.ToString().ToLower() + "/dice_mark");
		dicesParent.localPosition = Vector3.zero;
		dicesParent.localScale = dicesScale;
		
		AnimateButtonVisibility(rollButton, false);
		AnimateButtonVisibility(pawnButton, false);
		AnimateButtonVisibility(moveButton, false);
		AnimateButtonVisibility(dice1Button, false);
		AnimateButtonVisibility(dice2Button, false);

		UpdateMiniGameInfoVisibility(false);

		dice1.RollDice();
		yield return new WaitForSeconds(UnityEngine.Random.value * 0.1f);
		dice2.RollDice();
		
		yield return new WaitForSeconds(0.5f + UnityEngine.Random.value * 0.25f);
		
		dice1.SetDiceValue(currentState.GetDice(0));
		dice1.SetDiceState(currentState.IsDiceEnabled(0) ? ParchisDice.DiceState.NORMAL : ParchisDice.DiceState.DISABLED);
		dice2.SetDiceValue(currentState.GetDice(1));
		dice2.SetDiceState(currentState.IsDiceEnabled(1) ? ParchisDice.DiceState.NORMAL : ParchisDice.DiceState.DISABLED);
		
		dice1.UnrollDice();
		yield return new WaitForSeconds(UnityEngine.Random.value * 0.1f);
		dice2.UnrollDice();
		
		waitingRolling = false;

		if(parchisGameClient.showTutorial && currentState.IsMyTurn())
		{
			ShowTutorialPopup(PopupTutorialParchis.Steps.SelectDice);
		}
	}

	/// <summary>
	/// On an OUT_HOME message, the info animation is always started when it is not the local
	/// player's turn. For the local player it starts only when the die other than selectedDice
	/// shows 5 or both dice sum to 5.
	/// </summary>
	void CheckForOutHomeAnimation()
	{
		if(currentState.GetMessage() != ParchisGameStep.Message.OUT_HOME)
		{
			return;
		}

		var currentDice = selectedDice == 0 ? dice2 : dice1;
		if(!IsLocalPlayerTurn())
		{
			StartCoroutine(ShowInfoAnim());
		}
		else if(currentDice.DiceValue == 5 || dice1.DiceValue + dice2.DiceValue == 5)
		{
			StartCoroutine(ShowInfoAnim());
		}
	}

	/// <summary>
	/// Moves the selection to another pawn that can use selectedDice, ranked by
	/// ParchisBoardPosition.Distance from the current pawn. The smallest positive distance wins,
	/// and a candidate with a negative or zero distance can be replaced by later ones under the
	/// rules below. Example: from pawn 0, pawns 1, 2 and 3 at distances 5, 2 and −4 pick pawn 1,
	/// then pawn 2 (2 &lt; 5); pawn 3 does not replace it. Nothing changes when no other pawn can
	/// move.
	/// </summary>
	void CyclePawnButton()
	{
		int candPawnIndex = -1;
		int candPawnDist = 0;
		
		var currentPawnPos = currentState.GetPawnPosition(selectedPawnColor, selectedPawnIndex);
		
		for(int i=0; i<4; i++)
		{
			if(i != selectedPawnIndex && currentState.PawnCanMove(selectedDice, i))
			{
				var candPawnPos = currentState.GetPawnPosition(selectedPawnColor, i);
				int dist = ParchisBoardPosition.Distance(currentPawnPos, candPawnPos, selectedPawnColor);
				
				if(candPawnIndex < 0 || (dist == 0 && i > selectedPawnIndex) 
				   || (candPawnDist < 0 && (dist > 0 || dist < candPawnDist))
				   || (candPawnDist == 0 && candPawnIndex < selectedPawnIndex)
				   || (dist > 0 && dist < candPawnDist))
				{
					candPawnIndex = i;
					candPawnDist = dist;
				}
			}
		}
		
		if(candPawnIndex >= 0)
		{
			SelectPawnMove(candPawnIndex);
		}
	}

	/// <summary>
	/// Ignores pawns that cannot move with selectedDice, leaving the selection unchanged.
	/// </summary>
	void SelectPawnMove(int pawnIndex)
	{
		if(currentState.PawnCanMove(selectedDice, pawnIndex))
		{
			selectedPawnIndex = pawnIndex;
			
			UpdateMovementMarks();
		}
	}

	/// <summary>
	/// A disabled die is not selected, yet the dice states and sizes are still refreshed. When the
	/// new die cannot move the current pawn, CyclePawnButton picks one that can.
	/// </summary>
	void SelectDiceMove(int diceIndex)
	{
		if(currentState.IsDiceEnabled(diceIndex))
		{
			selectedDice = diceIndex;
			
			if(!currentState.PawnCanMove(selectedDice, selectedPawnIndex))
			{
				CyclePawnButton();
			}
			
			UpdateMovementMarks();
		}

		CheckForOutHomeAnimation();

		if(selectedDice == 0)
		{
			dice1.SetDiceState(currentState.IsDiceEnabled(0) ? ParchisDice.DiceState.SELECTED : ParchisDice.DiceState.DISABLED);
			// The selected die's holder grows to scale 1.2 and the other shrinks to 0.77.
			dice1Button.transform.parent.localScale = Vector3.one * 1.2f;
			dice2.SetDiceState(currentState.IsDiceEnabled(1) ? ParchisDice.DiceState.NORMAL : ParchisDice.DiceState.DISABLED);
			dice2Button.transform.parent.localScale = Vector3.one * 0.77f;
		}
		else
		{
			dice1.SetDiceState(currentState.IsDiceEnabled(0) ? ParchisDice.DiceState.NORMAL : ParchisDice.DiceState.DISABLED);
			dice1Button.transform.parent.localScale = Vector3.one * 0.77f;
			dice2.SetDiceState(currentState.IsDiceEnabled(1) ? ParchisDice.DiceState.SELECTED : ParchisDice.DiceState.DISABLED);
			dice2Button.transform.parent.localScale = Vector3.one * 1.2f;
		}
		
		dice1.Enable(currentState.IsDiceEnabled(0) && currentState.IsMyTurn());
		dice2.Enable(currentState.IsDiceEnabled(1) && currentState.IsMyTurn());

		AnimateButtonVisibility(pawnButton, currentState.HowManyPawnCanMove(selectedDice) > 1);
	}

	/// <summary>
	/// On the local turn, enables touch only on the mover's pawns that can use selectedDice. It
	/// tints the mark and the pawn icon with the local player's colour, puts the mark on the
	/// selected pawn, and lights the destination's cell_sel after turning the previous one off.
	/// </summary>
	void UpdateMovementMarks()
	{
		for(int i=0; i<4; i++)
		{
			GameObject pawn = gamePawns[(int)selectedPawnColor, i];
			var enabled = currentState.IsMyTurn() && currentState.PawnCanMove(selectedDice, i);
			pawn.GetComponent<Button>().Enable(enabled);
		}
		
		Color playerColor = ((ParchisWidgetPlayerBox)playerBoxesComponents[playerPosition]).CurrentColor;
		pawnButton.transform.FindChild("but_ico").GetComponent<tk2dSprite>().color = playerColor;
		
		markSelectedPawn.GetComponent<tk2dSprite>().color = playerColor;
		markSelectedPawn.transform.position = GetGameBoardWorldCoordinate(selectedPawnColor, selectedPawnIndex, currentState.GetPawnPosition(selectedPawnColor, selectedPawnIndex));
		markSelectedPawn.SetActive(currentState.IsMyTurn());
		
		if(oldGameBoardSelect)
		{
			oldGameBoardSelect.gameObject.SetActive(false);
			oldGameBoardSelect = null;
		}
		
		Transform gameBoardTransform = GetGameBoardTransform(selectedPawnColor, selectedPawnIndex, currentState.GetAvailablePosition(selectedDice, selectedPawnIndex));
		
		if(gameBoardTransform && currentState.IsMyTurn())
		{
			oldGameBoardSelect = gameBoardTransform.FindChild("cell_sel");
			oldGameBoardSelect.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Only a pawn that can move with the selected die can be picked up; it then becomes the
	/// selection.
	/// </summary>
	void SelectPawnTouch(Button pawn, int pawnIndex)
	{
		if(!currentState.PawnCanMove(selectedDice, pawnIndex))
		{
			return;
		}

		selectedPawn = pawn;

		SelectPawnMove(pawnIndex);

		if(parchisGameClient.showTutorial && currentState.IsMyTurn())
		{
			ShowTutorialPopup(PopupTutorialParchis.Steps.MovePawn);
		}
	}

	/// <summary>
	/// Compares the dragged pawn's bounds with the destination highlight. If they overlap it sends
	/// the move with moveByDrop set; otherwise the pawn snaps back to its cell.
	/// </summary>
	void DropPawnTouch()
	{
		if(selectedPawn == null)
		{
			return;
		}

		Bounds pawnBounds = gamePawns[(int)selectedPawnColor, selectedPawnIndex].GetMaxBounds();
		
		Transform posTransform = GetGameBoardTransform(selectedPawnColor, selectedPawnIndex, currentState.GetAvailablePosition(selectedDice, selectedPawnIndex));

		if(posTransform == null)
		{
			return;
		}

		Transform posSelTransform = posTransform.FindChild("cell_sel");

		// Fallback box of 50 by 100 units when the highlight has no sprite.
		Bounds posBounds = new Bounds {extents = new Vector3(25.0f, 50.0f, 0)};

		if(posSelTransform.GetComponent<tk2dBaseSprite>())
		{
			posBounds = posSelTransform.GetComponent<tk2dBaseSprite>().GetMaxBounds();
		}

		posBounds.center = posSelTransform.position;
		// Rotating the extents and taking absolute values fits rotated cells: a 90° turn maps (25,
		// 50) to (−50, 25), which becomes (50, 25). The 500 depth below makes z irrelevant.
		posBounds.extents = posSelTransform.rotation * posBounds.extents;

		posBounds.extents = new Vector3(Mathf.Abs(posBounds.extents.x), Mathf.Abs(posBounds.extents.y), 500.0f);

		if(posBounds.Intersects(pawnBounds))
		{
			moveByDrop = true;

			MovePawnButton();
		}
		else
		{
			Vector2 pawnPos = GetGameBoardWorldCoordinate(selectedPawnColor, selectedPawnIndex, currentState.GetPawnPosition(selectedPawnColor, selectedPawnIndex));
			GameObject pawnObject = gamePawns[(int)selectedPawnColor, selectedPawnIndex];
			Vector3 newPos = new Vector3(pawnPos.x, pawnPos.y, pawnObject.transform.position.z);
			pawnObject.transform.position = newPos;
		}

		selectedPawn.GetComponent<ParchisPawn>().ResetSortingOrder();
		selectedPawn = null;
	}

	/// <summary>
	/// Grows the info panel in 0.5 s when neither the move nor the roll button is active, and
	/// shrinks it in 0.1 s otherwise. With forceHide it runs even before the game starts and
	/// collapses the panel to scale 0 at once.
	/// </summary>
	void UpdateMiniGameInfoVisibility(bool forceHide = false)
	{
		if(!gameStarted && !forceHide)
		{
			return;
		}
		
		bool visible = moveButton != null && rollButton != null && !moveButton.IsActive && !rollButton.IsActive;
		float time = !visible ? 0.1f : 0.5f;
		Interpolator interpolator = visible ? (Interpolator) new Interpolator.ElasticOut(1.0f) : new Interpolator.ElasticIn(1.0f);
		float toScale = !visible ? 0.0f : 1.0f;
	
		NodeActionScaleTo magicAction = !forceHide ? new NodeActionScaleTo(time, toScale) {Interpolator = interpolator} :
		new NodeActionScaleTo(0.0f, 0.0f);

		miniGameInfo.StopAllActions();
		miniGameInfo.RunAction(magicAction);
	}

	/// <summary>
	/// Outside the local player's turn, buttons are simply switched on or off. On the local turn
	/// the button is activated and enabled or disabled at once, so it ignores touches while
	/// shrinking. It is then scaled up over 0.6 s or down over 0.3 s, and deactivated at the end if
	/// hidden.
	/// </summary>
	void AnimateButtonVisibility(Button b, bool show)
	{
		if(!IsLocalPlayerTurn())
		{
			b.SetActive(show);
			return;
		}

		if(!b.IsActive)
		{
			b.SetActive(true);
		}

		if(show)
		{
			b.Enable();
		}
		else
		{
			b.Disable();
		}

		b.StopAllActions();

		float time = !show ? 0.3f : 0.6f;
		Interpolator interpolator = show ? (Interpolator) new Interpolator.ElasticOut(1.0f) : new Interpolator.ElasticIn(1.0f);
		float toScale = !show ? 0.0f : 1.0f;

		NodeAction magicAction = new NodeActionScaleTo(time, toScale)
		{
			Interpolator = interpolator,
		}.OnFinish((_)=>b.SetActive(show));

		b.RunAction(magicAction);
	}
	
	/// <summary>
	/// Acts only on the local turn. It picks the clip for the step's message, defaulting to
	/// block_move when no pawn can move, and shows nothing for OUT_HOME while a roll is still due.
	/// The first frame shows while the panel grows for 0.33 s; then the clip plays and the
	/// coroutine waits for it to end.
	/// </summary>
	IEnumerator ShowInfoAnim()
	{
		if(currentState.IsMyTurn())
		{
			ParchisGameStep.Message msg = currentState.GetMessage();

			if(!infoPlayer)
			{
				infoPlayer = transform.FindChild("InfoPlayer").gameObject;
			}

			tk2dSpriteAnimator anim = infoPlayer.GetComponent<tk2dSpriteAnimator>();

			string msgAnim = !currentState.AnyPawnCanMove() ? "block_move" : string.Empty;

			switch(msg)
			{
			case ParchisGameStep.Message.OUT_HOME: 
				if(currentState.NeedsRoll())
				{
					yield break;
				}
				else
				{
					msgAnim = "out_home";
				}

				break;

			case ParchisGameStep.Message.BREAK_WALL: msgAnim = "break_wall"; break;

			case ParchisGameStep.Message.SUICIDE: msgAnim = "suicide"; break;

			case ParchisGameStep.Message.KILL: msgAnim = "kill_move"; break;
			case ParchisGameStep.Message.USELESS_KILL: msgAnim = "kill_useless"; break;

			case ParchisGameStep.Message.GOAL: msgAnim = "goal_move"; break;
			case ParchisGameStep.Message.USELESS_GOAL: msgAnim = "goal_useless"; break;
			}
			
			infoPlayer.transform.localScale = Vector3.zero;
			infoPlayer.SetActive(true);
			
			anim.PlayFromFrame(msgAnim, 0);
			anim.StopAndResetFrame();
			
			infoPlayer.GetComponent<Node>().RunAction(new NodeActionScaleTo(0.33f, 1.0f));
			
			yield return new WaitForSeconds(0.33f);
			
			anim.PlayFromFrame(msgAnim, 0);
			
			while(anim.Playing)
			{
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Does nothing if the panel is hidden; otherwise it shrinks the panel over 0.33 s, resets the
	/// clip and hides it.
	/// </summary>
	IEnumerator HideInfoAnim()
	{
		if(!infoPlayer)
		{
			infoPlayer = transform.FindChild("InfoPlayer").gameObject;
		}

		if(!infoPlayer.activeSelf)
		{
			yield break;
		}

		infoPlayer.GetComponent<Node>().RunAction(new NodeActionScaleTo(0.33f, 0.0f));
		
		yield return new WaitForSeconds(0.33f);

		tk2dSpriteAnimator anim = infoPlayer.GetComponent<tk2dSpriteAnimator>();		
		anim.StopAndResetFrame();
		infoPlayer.SetActive(false);
	}

	/// <summary>
	/// Same clip choice as ShowInfoAnim but without the local-turn and roll checks, run as one
	/// action sequence: grow for 0.33 s, play, hold 2 s, shrink for 0.33 s, hide.
	/// </summary>
	void PlayMessage()
	{
		tk2dSpriteAnimator anim = infoPlayer.GetComponent<tk2dSpriteAnimator>();
		
		string msgAnim = !currentState.AnyPawnCanMove() ? "block_move" : string.Empty;
		ParchisGameStep.Message message = currentState.GetMessage();
		
		switch(message)
		{
		case ParchisGameStep.Message.OUT_HOME: msgAnim = "out_home"; break;
			
		case ParchisGameStep.Message.BREAK_WALL: msgAnim = "break_wall"; break;

		case ParchisGameStep.Message.SUICIDE: msgAnim = "suicide"; break;
			
		case ParchisGameStep.Message.KILL: msgAnim = "kill_move"; break;
		case ParchisGameStep.Message.USELESS_KILL: msgAnim = "kill_useless"; break;
			
		case ParchisGameStep.Message.GOAL: msgAnim = "goal_move"; break;
		case ParchisGameStep.Message.USELESS_GOAL: msgAnim = "goal_useless"; break;
		}
		
		infoPlayer.transform.localScale = Vector3.zero;
		infoPlayer.SetActive(true);
		
		NodeActionSequence magicAction = new NodeActionSequence(
			new NodeAction[]
			{
				new NodeActionInvoke(()=>{infoPlayer.SetActive(true);}),
				new NodeActionScaleTo(0.33f, 1.0f),
				new NodeActionInvoke(()=>{anim.Play(msgAnim);}),
				new NodeActionDelay(2.0f), 
				new NodeActionScaleTo(0.33f, 0.0f),
				new NodeActionInvoke(()=>{infoPlayer.SetActive(false);})
			}
		);
		
		infoPlayer.GetComponent<Node>().RunAction(magicAction, null);
	}

	/// <summary>
	/// Closes any open tutorial popup first so only one shows, then opens one that highlights the
	/// objects for the step. The pawn steps highlight the four pawns of colour index 0.
	/// </summary>
	void ShowTutorialPopup(PopupTutorialParchis.Steps step)
	{
		ClosePopup<PopupTutorialParchis>();

		switch(step)
		{
		case PopupTutorialParchis.Steps.RollDice:
			OpenPopup<PopupTutorialParchis>("Prefabs/Popups", (p) => p.Init(
				new GameObject[] { GetChildGameObject("buttons-right") }, 
				PopupTutorialParchis.Steps.RollDice,
				string.Empty
			));
			break;
		case PopupTutorialParchis.Steps.SelectDice:
			OpenPopup<PopupTutorialParchis>("Prefabs/Popups", (p) => p.Init(
				new GameObject[] { dicesParent.gameObject, GetChildGameObject("select_dice_1_holder"), GetChildGameObject("select_dice_2_holder")}, 
				PopupTutorialParchis.Steps.SelectDice,
				string.Empty
			));
			break;
		case PopupTutorialParchis.Steps.SelectPawn:
			GameObject[] pawnsToHighlight = new GameObject[4];
			for(int i=0; i<4; i++)
			{
				pawnsToHighlight[i] = gamePawns[0, i];
			}
			OpenPopup<PopupTutorialParchis>("Prefabs/Popups", (p) => p.Init(
				pawnsToHighlight, 
				PopupTutorialParchis.Steps.SelectPawn,
				string.Empty
			));
			break;
		case PopupTutorialParchis.Steps.MovePawn:
			GameObject[] pawnsToMove = new GameObject[6];
			for(int i=0; i<4; i++)
			{
				pawnsToMove[i] = gamePawns[0, i];
			}
			pawnsToMove[4] = GetChildGameObject("select_move_btn");
			pawnsToMove[5] = GetChildGameObject("pawn_mark_sel");
			OpenPopup<PopupTutorialParchis>("Prefabs/Popups", (p) => p.Init(
				pawnsToMove, 
				PopupTutorialParchis.Steps.MovePawn,
				string.Empty
			));
			break;
		}
	}
}
