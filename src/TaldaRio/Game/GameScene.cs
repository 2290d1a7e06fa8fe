using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The scene of a game table: the seats' player boxes filled from the player status, the turn counter, the loading
	/// popup until the game's data is in, and the player's manual absence.
	/// </summary>
	public class GameScene : BaseGameScene
	{
		private const string LOADING_GAME_DATA = "LoadingGameData";

		// The player boxes of the seats (children "PlayerBox0".."PlayerBox3"); an empty seat's box is inactive
		protected List<GameObject> playerBoxes = new List<GameObject>();
		protected List<WidgetPlayerBox> playerBoxesComponents = new List<WidgetPlayerBox>();

		private bool counting;

		public bool ManualAbsentActive { get; set; }

		// The table waits for its players
		public bool IsWaitingForUsers { get; protected set; }

		public event System.Action<List<UserVariables>> OnPlayerListUpdated;

		public WidgetPlayerBox LocalPlayerBox
		{
			get { return playerPosition >= 0 && playerPosition < playerBoxesComponents.Count ? playerBoxesComponents[playerPosition] : null; }
		}

		protected override void OnAwake()
		{
			base.OnAwake();
			// The options menu, and the corner menu's option buttons as far as the scene's flags allow them
			GetChildButton("ButtonMenu").Map(b => b.OnTouched = bb => OpenPopup<PopupMenuOptions>());
			GetChildWidget<CornerMenu>("CornerMenu").Map(m =>
			{
				m.HasManualAbsentButton &= HasManualAbsent;
				m.HasChatButton &= HasChatButton;
			});
			GetChildButton("ButtonExitGame").Map(b => b.OnTouched = bb => ExitGame());
			GetChildButton("ButtonChat").Map(b => b.OnTouched = bb => ChatWidget.Map(chat => chat.GetChildButton("WidgetChatRollButton").OnTouched(bb)));
			GetChildButton("ButtonManualAbsent").Map(b => b.OnTouched = bb => gameClient.RequestManualAbsent(true));
			GetChildButton("ButtonSettings").Map(b => b.OnTouched = bb => OpenPopup<PopupConfiguration>(p => p.Init()));
			GetChildButton("ButtonInviteFriends").Map(b => b.OnTouched = bb => OpenPopup<PopupInviteFriends>(p => p.Init(null, null, null, null)));
			GetChildButton("ButtonInbox").Map(b => b.OnTouched = bb => OpenInbox());
			GetChildButton("ButtonFriends").Map(b => b.OnTouched = bb => FriendListManager.Instance.WidgetFriendList.ShowWidget());
			for (GameObject box = GetChildGameObject("PlayerBox0"); box != null; box = GetChildGameObject("PlayerBox" + playerBoxes.Count))
			{
				playerBoxes.Add(box);
				playerBoxesComponents.Add(box.GetComponent<WidgetPlayerBox>());
			}
		}

		protected override void OnStart()
		{
			OpenPopup<PopupLoading>(p => p.SetText(Locales.Instance.Get("PopupLoading.loading"), string.Empty), null, LOADING_GAME_DATA);
			base.OnStart();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			if (counting)
			{
				turnTimeProgressLeft = System.Math.Max(0L, (turnTimeGoal - Now()) / 1000);
			}
		}

		// A game room joined at the table (the game repeated) loads the table again for that room
		protected override void OnRoomJoin()
		{
			base.OnRoomJoin();
			TravelToScene(GetSceneName());
		}

		protected override void RegisterServerCommands()
		{
			base.RegisterServerCommands();
			SubscribeToServerEvent("player.status", OnReceivedPlayerStatus);
			SubscribeToServerEvent("lobby.userVariables", OnReceivedLobbyUserVariables);
			SubscribeToServerExtension("game.manualAbsent", OnReceivedManualAbsent);
		}

		// The player's seat ("pos") and the players by seat ("players", an empty seat has no "tid")
		protected override void OnReceivedPlayerStatus(ServerCommand command)
		{
			base.OnReceivedPlayerStatus(command);
			ISFSObject status = (ISFSObject)command.SmartFoxEvent.Params["params"];
			playerPosition = status.GetInt("pos");
			ISFSArray players = status.GetSFSArray("players");
			PlayerList.Clear();
			for (int i = 0; i < players.Size(); i++)
			{
				UserVariables player = new UserVariables(0);
				player.UpdateUser(players.GetSFSObject(i));
				PlayerList.Add(player);
				gameClient.SetCachedTalsavikId(player.PlayerId, player.TalsavikId, player.NickName);
			}
			numPlayersGame = GetUsableUserVariablesList().Count;
			UpdatePlayerBoxes();
			if (OnPlayerListUpdated != null)
			{
				OnPlayerListUpdated(PlayerList);
			}
			// Until the game's first step ("ls") the room waits for its players
			IsWaitingForUsers = !gameStarted && !status.ContainsKey("ls");
			if (IsWaitingForUsers && !IsPopupOpen<PopupWaitingUsers>())
			{
				CloseLoadingGameDataPopup();
				OpenPopup<PopupWaitingUsers>(p => p.Init(players.Size(), gameClient.GetRoomPairs(), gameClient.GetRoomFast(), gameClient.GetRoomRounds(), 0, gameClient.GetRoomBetCoins()));
			}
		}

		protected override void OnReceivedLobbyUserVariables(ServerCommand command)
		{
			base.OnReceivedLobbyUserVariables(command);
			ISFSObject vars = (ISFSObject)command.SmartFoxEvent.Params["params"];
			UserVariables player = PlayerList.Find(p => p.PlayerId == vars.GetInt("id"));
			if (player != null)
			{
				player.UpdateUser(vars);
				UpdatePlayerBoxes();
			}
		}

		private void UpdatePlayerBoxes()
		{
			for (int i = 0; i < playerBoxesComponents.Count; i++)
			{
				UserVariables player = i < PlayerList.Count ? PlayerList[i] : new UserVariables(0);
				playerBoxesComponents[i].SetUser(player);
				playerBoxes[i].SetActive(player.TalsavikId != 0);
			}
		}

		// The server says whether the player is away (it plays for the player until the player is back)
		private void OnReceivedManualAbsent(ISFSObject obj)
		{
			if (HasManualAbsent && obj.GetBool("a") && !IsPopupOpen<PopupManualAbsent>())
			{
				OpenPopup<PopupManualAbsent>();
			}
		}

		protected virtual void StartGame()
		{
			gameStarted = true;
			gameStopped = false;
			maxPlayersGame = playerBoxes.Count;
			IsWaitingForUsers = false;
			ClosePopup<PopupWaitingUsers>();
		}

		// The turn passed to the player of currentTurn: that player's box shows the turn
		protected virtual void PerformTurn()
		{
			for (int i = 0; i < playerBoxesComponents.Count; i++)
			{
				playerBoxesComponents[i].SetTurn(i == currentTurn);
			}
		}

		public void CloseLoadingGameDataPopup()
		{
			ClosePopup<PopupLoading>(LOADING_GAME_DATA);
		}

		// The turn's time counts from elapsedSeconds ago
		public void RestartCounter(float elapsedSeconds)
		{
			turnTimeStart = Now() - (long)(elapsedSeconds * 1000);
			turnTimeGoal = turnTimeStart + (long)(roomTimeTurn * 1000);
			turnTimeProgressLeft = (long)roomTimeTurn;
			counting = true;
		}

		// Game time in milliseconds
		private static long Now()
		{
			return (long)(Time.realtimeSinceStartup * 1000);
		}

		public void StopAllPlayerCounters(bool clearTurn)
		{
			counting = false;
			if (clearTurn)
			{
				foreach (WidgetPlayerBox box in playerBoxesComponents)
				{
					box.SetTurn(false);
				}
			}
		}
	}
}
