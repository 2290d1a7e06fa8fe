/*
 * Lobby popup shown while a room fills up. Init picks a seat widget by player count and pairs
 * mode, fills the game-type, player and bet labels, and resets the countdown. While delegates are
 * registered, the current scene's player-list event drives UpdatePlayers, which refreshes the
 * widget and decides whether the room owner sees the start button. Game start runs through server
 * events: "game.start" opens a confirmation that sends accept or decline back, and
 * "game.startcancel" or any player-list change closes the confirmation and loading popups. Once
 * the loading title is shown, OnUpdate ticks the countdown label once per second.
 */
using System.Collections.Generic;
using UnityEngine;
using TaldaRio;
using TaldaRio.Extensions;

public class PopupWaitingUsers : TaldaRio.Popup
{
	public GameObject WidgetWaitingUsersVs2;
	public GameObject WidgetWaitingUsersVs3;
	public GameObject WidgetWaitingUsersVs4;
	public GameObject WidgetWaitingUsersPairs;
	tk2dTextMesh labelWaitingUsersTitle;
	tk2dTextMesh labelLoadingGameTitle;
	tk2dTextMesh labelCountDown;
	WaitingUsersPlayerWidget widget;
	TaldaRio.Button buttonExit;
	TaldaRio.Button buttonStart;
	/// <summary>
	/// currentSeconds is the value shown on the countdown, and counterTime gathers frame time until
	/// a whole second has passed.
	/// </summary>
	int currentSeconds;
	readonly int LOADING_TIME = 10;
	float counterTime;
	float maxPlayers;
	bool pairsGame;

	protected override void OnAwake()
	{
		base.OnAwake();
		
		Closable = false;
		
		// The close and exit buttons both leave the room through Exit.
		var ButtonClose = GetChildButton("ButtonClose");
		ButtonClose.OnTouched += (TaldaRio.Button Button) => { Exit(); };
		
		buttonExit = GetChildButton("ButtonExit");
		buttonExit.OnTouched += (TaldaRio.Button Button) => { Exit(); };
		
		buttonStart = GetChildButton("ButtonStart");
		buttonStart.OnTouched += (TaldaRio.Button Button) => { StartGame(); };
		
		labelLoadingGameTitle = GetChildLabel("LabelLoadingGameTitle");
		labelWaitingUsersTitle = GetChildLabel("LabelWaitingUsersTitle");
		labelCountDown = GetChildLabel("LabelCountDown");
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (labelLoadingGameTitle.gameObject.activeSelf)
		{
			// One second is subtracted per tick, so leftover fractions carry over: 0.98 + 0.05 =
			// 1.03 ticks once and leaves 0.03 for the next second.
			counterTime += Time.deltaTime;
			if (counterTime >= 1f)
				{
					counterTime -= 1f;
					currentSeconds--;
				UpdateLoadingCounter();
				}
		}
	}
	
	protected override void RegisterServerCommands()
	{
		base.RegisterServerCommands();
		SubscribeToServerEvent("game.start", OnReceivedGameStartRequest);
		SubscribeToServerEvent("game.startcancel", OnReceivedGameStartCancelRequest);
	}
	
	public void Init(int maxNumPlayers, bool pairs, bool fast, int numRounds, int maxPoints, long bet)
	{
		currentSeconds = LOADING_TIME - 3;
		counterTime = 0;
		maxPlayers = maxNumPlayers;
		pairsGame = pairs;
		
		GameObject widgetWaitingUsers;
		// Only exactly 2 or 3 players get their own layouts. Any other count, including 4, uses
		// the pairs or four-player layout.
		if (maxNumPlayers == 2)
		{
			widgetWaitingUsers = InstantiateObject(WidgetWaitingUsersVs2);
		}
		else if (maxNumPlayers == 3)
		{
			widgetWaitingUsers = InstantiateObject(WidgetWaitingUsersVs3);
		}
		else
		{
			if (pairsGame)
			{
				widgetWaitingUsers = InstantiateObject(WidgetWaitingUsersPairs);
			} else {
				widgetWaitingUsers = InstantiateObject(WidgetWaitingUsersVs4);
			}
		}
		
		// Pairs games never offer a manual start. For other games, UpdateNumPlayers decides once
		// the player list arrives.
		buttonStart.gameObject.SetActive(!pairsGame);
		
		widget = widgetWaitingUsers.GetComponent<WaitingUsersPlayerWidget>();
		widget.InitWidget(maxNumPlayers, defaultZ);
		
		tk2dTextMesh labelType = GetChildLabel("LabelTypeValue");
		// Builds the mode text from localized pieces joined by spaces. Rounds appear only above 1
		// and points only above 0, so an individual fast game with 3 rounds and 0 points reads
		// individual, fast, rounds(3).
		labelType.text =  (pairs ? Locales.GetInstance().Get("PopupWaitingUsers.pairs") : Locales.GetInstance().Get("PopupWaitingUsers.individual")) +
			(fast ? (" " + Locales.GetInstance().Get("PopupWaitingUsers.fast")) : string.Empty) +
			(numRounds <= 1 ? string.Empty : (" " + Locales.GetInstance().Get("PopupWaitingUsers.rounds", numRounds))) +
			(maxPoints <= 0 ? string.Empty : (" " + Locales.GetInstance().Get("PopupWaitingUsers.points", maxPoints)));
		
		// The game client rewrites the built text, and its result is what gets shown.
		labelType.text = gameClient.InitGameModeText(labelType.text);
		
		tk2dTextMesh labelPlayers = GetChildLabel("LabelPlayersValue");
		labelPlayers.text = maxNumPlayers.ToString();
		
		tk2dTextMesh labelBet = GetChildLabel("LabelBetValue");
		labelBet.text = bet.ToStringLocale();
		
		// Shows the waiting title and sets the countdown to LOADING_TIME (10) with a fresh second
		// counter.
		SetLoadingGame(false);
	}

	protected override void OnStart()
	{
		base.OnStart();
	}
	
	protected override void RegisterDelegates()
	{
		base.RegisterDelegates();
		
		var GameScene = GameController.GetCurrentScene() as TaldaRio.GameScene;
		if (GameScene)
		{
			// Shows the players already in the room at once. Removing before adding means repeated
			// registration still leaves a single subscription.
			UpdatePlayers(GameScene.PlayerList);
			GameScene.OnPlayerListUpdated -= UpdatePlayers;
			GameScene.OnPlayerListUpdated += UpdatePlayers;
		}
	}
	
	protected override void UnregisterDelegates()
	{
		base.UnregisterDelegates();
		
		var GameScene = GameController.GetCurrentScene() as TaldaRio.GameScene;
		if (GameScene)
		{
			GameScene.OnPlayerListUpdated -= UpdatePlayers;
		}
	}
	
	public void UpdatePlayers(List<UserVariables> playerList)
	{
		widget.UpdatePlayers(playerList);
		widget.UpdateHost(gameClient.GetRoomOwner());
		if (pairsGame) widget.UpdatePartner();
		// A changed player list dismisses any pending start-request or confirmation popups.
		CloseGameStartPopups();
		UpdateNumPlayers();
	}
	
	void UpdateNumPlayers()
	{
		int numPlayers = widget.GetNumPlayers();
		
		// Start appears only for the room owner of a non-pairs game with at least two players and
		// a free seat. With maxPlayers 4, three players show it and four hide it.
		if (gameClient.IsPlayerRoomOwner() && numPlayers > 1 && numPlayers < maxPlayers && !pairsGame)
		{
			buttonStart.gameObject.SetActive(true);
			
			// While start is visible, exit moves to the x of the scene object named
			// VirtualButtonExitPosition; otherwise it is centred at x 0. The y and z values are
			// kept.
			GameObject buttonExitPosition = GameObject.Find("VirtualButtonExitPosition");
			buttonExit.gameObject.transform.localPosition = new Vector3(buttonExitPosition.transform.localPosition.x, buttonExit.gameObject.transform.localPosition.y, buttonExit.gameObject.transform.localPosition.z);
		}
		else
		{
			buttonStart.gameObject.SetActive(false);
			
			buttonExit.gameObject.transform.localPosition = new Vector3(0f, buttonExit.gameObject.transform.localPosition.y, buttonExit.gameObject.transform.localPosition.z);
		}
	}
	
	void Exit()
	{
		gameClient.RequestExitRoom(true);
		// Stops reacting to player-list changes once the exit is requested.
		UnregisterDelegates();
	}
	
	void StartGame()
	{
		gameClient.RequestGameStart();
		// The loading popup stays until a player-list change, a cancel event or closing this popup
		// removes it through CloseGameStartPopups.
		ShowBeginGameRequestPopup();
	}
		
	public void SetLoadingGame(bool load)
	{
		// The countdown restarts when leaving the loading state or when entering it for the first
		// time. A repeated true while already loading keeps the running count.
		if (!load || !labelLoadingGameTitle.gameObject.activeSelf)
		{
			currentSeconds = LOADING_TIME;
			counterTime = 0;
		}
		
		labelWaitingUsersTitle.gameObject.SetActive(!load);
		labelLoadingGameTitle.gameObject.SetActive(load);
	}

	void UpdateLoadingCounter()
	{
		// Values outside 0..LOADING_TIME are ignored, so once the count drops below zero the label
		// keeps showing 0.
		if (currentSeconds >= 0 && currentSeconds <= LOADING_TIME)
		{
			labelCountDown.text = currentSeconds.ToString();
		}		
	}
	
	public void OnReceivedGameStartRequest(TaldaRio.ServerCommand command)
	{
		ShowBeginGameResponsePopup();
	}	
	
	void ShowBeginGameRequestPopup()
	{
		OpenPopup<PopupLoading>((PopupLoading p) => 
		{
			// If this popup is already closing when the loading popup opens, the new one is closed
			// at once.
			if (IsClosing)
			{
				p.Close();
				return;
			}
			
			p.SetText(Locales.GetInstance().Get("PopupGeneric.BeginGameRequest"), string.Empty);
		});
	}

	public void ShowBeginGameResponsePopup()
	{
		OpenPopup<PopupGeneric>((PopupGeneric p) =>
		{
			if (IsClosing)
			{
				p.Close();
				return;
			}
			
			p.Init(	Locales.GetInstance().Get("PopupGeneric.BeginGameResponseTitle"), Locales.GetInstance().Get("PopupGeneric.BeginGameResponseDesc"), 2);
			// Handlers are assigned, not added, so they replace any the generic popup had.
			// Accepting also shows the loading popup while the server decides, and cancel or close
			// send a refusal.
			p.buttonAccept.OnTouched = (TaldaRio.Button _) => { ShowBeginGameRequestPopup(); gameClient.RequestGameConfirm(true); p.Close(); };
			p.buttonCancel.OnTouched = (TaldaRio.Button _) => { gameClient.RequestGameConfirm(false); p.Close(); };
			p.buttonClose.OnTouched = (TaldaRio.Button _) => { gameClient.RequestGameConfirm(false); p.Close(); };
		});
	}
	
	void CloseGameStartPopups()
	{
		ClosePopup<PopupLoading>();
		ClosePopup<PopupGeneric>();
	}
	
	public void OnReceivedGameStartCancelRequest(TaldaRio.ServerCommand command)
	{
		CloseGameStartPopups();
	}
	
	public override void Close ()
	{
		// Besides closing, this also removes the start popups and the player-list subscription.
		base.Close ();
		CloseGameStartPopups();
		UnregisterDelegates();
	}
}
