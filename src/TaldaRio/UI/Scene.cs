using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using TaldaRio.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TaldaRio
{
	public enum SceneType
	{
		None,
		Login,
		Entry,
		Lobby = 4,
		Game = 8
	}

	public enum ScreenAspectRatio
	{
		Ratio16X9,
		Ratio4X3
	}

	/// <summary>
	/// The container at the root of a loaded scene: the current scene until it is destroyed, the bottom of the input stack.
	/// </summary>
	public class Scene : WidgetContainer
	{
		// Where in the game a campaign of the server is shown
		public enum CampaignZone
		{
			NoCoins,
			NoCredits,
			Login,
			Lobby,
			GameEndLeave,
			Game,
			GameEnd,
			GameEndWin,
			GameEndLose
		}

		public bool IsLogin
		{
			get { return GetSceneType() == SceneType.Login; }
		}

		public bool IsEntry
		{
			get { return GetSceneType() == SceneType.Entry; }
		}

		public bool IsLobby
		{
			get { return GetSceneType() == SceneType.Lobby; }
		}

		// A pause popup is on screen (the game does not reconnect behind it); no scene of the game pauses yet
		public bool IsPaused
		{
			get { return false; }
		}

		// The badge that menus copy to show unread notifications
		public GameObject NotifyIconTemplate;

		// Sorting orders the corner menu rises by over the chat while it is open
		public int ChatBaseSortlingLayer = 100;

		// Each counter gives its unread notifications; UpdateNotifications tells the total
		public event Func<int> OnGatherUnreadCount;

		public event Action<int> OnNoticicationsUpdated;

		// The error the login scene shows once it is up
		private static string frontendError;

		// The server's campaigns (zone "z", message "t"); null until the server sent them
		protected static List<ISFSObject> campaignList;

		// The server's daily bonus, until the lobby shows it
		private static ISFSObject dailyBonus;

		// The game modes a game can be created in
		public ProjectSettings.GameModeEntry[] FinalGameModes
		{
			get { return ProjectSettings.GetInstance().GameSettings.GameModes.ToArray(); }
		}

		// The voice of the scene, if it has one
		protected Shouter CurrentShouter
		{
			get { return GetComponent<Shouter>(); }
		}

		public virtual SceneType GetSceneType()
		{
			return SceneType.None;
		}

		// The scene's chat, its child that GetChatWidgetName names (null in a scene without chat)
		public WidgetChat ChatWidget { get; private set; }

		// The button of the scene's menu (null in a scene without it)
		public Button MenuMetroButton { get; private set; }

		protected virtual string GetChatWidgetName()
		{
			return null;
		}

		// Whether the chat shows a message of the server: those in the chat's language
		protected virtual bool OnCheckValidMessage(WidgetChat.LoggedChatMessage msg, string chatLocale)
		{
			return msg.Locale == chatLocale;
		}

		private void OnReceivedChatMessage(ISFSObject data)
		{
			WidgetChat.LoggedChatMessage msg = new WidgetChat.LoggedChatMessage(data);
			if (OnCheckValidMessage(msg, Locales.Instance.LocaleCode))
			{
				ChatWidget.AddMessage(msg);
			}
		}

		protected override void OnAwake()
		{
			base.OnAwake();
			CurrentScene = this;
			openWidgetContainers.Insert(0, this);
			MenuMetroButton = GetChildButton("MenuMetroButton");
			if (GetChatWidgetName() != null)
			{
				ChatWidget = GetChildWidget<WidgetChat>(GetChatWidgetName());
			}
			Traveler.Arrived();
		}

		protected override void OnDie()
		{
			if (GameController.Instance != null)
			{
				GameController.Instance.PreviousSceneType = GetSceneType();
			}
			openWidgetContainers.Remove(this);
			if (CurrentScene == this)
			{
				CurrentScene = null;
			}
			base.OnDie();
		}

		// Plays the scene's background music again after a change of theme; this build plays no audio.
		public void RefreshBackgroundMusic()
		{
		}

		public void TravelToScene(string sceneName)
		{
			Traveler.TravelToScene(new Traveler.TravelConfig(sceneName));
		}

		// Shows the server's campaigns for the zone, one message after the other
		public IEnumerator ShowCampaigns(CampaignZone zone)
		{
			if (campaignList == null)
			{
				yield break;
			}
			foreach (ISFSObject campaign in campaignList.ToArray())
			{
				if (campaign.GetString("z", null) != zone.ToString())
				{
					continue;
				}
				PopupSystem popup = OpenPopup<PopupSystem>(p => p.Init(campaign.GetString("t", string.Empty), PopupSystem.CustomType.SimpleMessage));
				while (popup)
				{
					yield return null;
				}
			}
		}

		protected override void RegisterServerCommands()
		{
			base.RegisterServerCommands();
			SubscribeToServerExtension("campaign.list", p => campaignList = new List<ISFSObject>(p.GetSFSArray("c").Cast<ISFSObject>()));
			SubscribeToServerExtension("dailyBonus", p =>
			{
				dailyBonus = p;
				ShowDailyBonus();
			});
			SubscribeToServerExtension("currency.delete", p => OnReceivedDeleteCurrency(p.GetUtfString("reason"), p.GetLong("amount")));
			if (ChatWidget != null)
			{
				SubscribeToServerExtension(WidgetChat.MESSAGE, OnReceivedChatMessage);
			}
			SubscribeToServerEvent(SFSEvent.ROOM_JOIN, command =>
			{
				if (((Room)command.SmartFoxEvent.Params["room"]).IsGame)
				{
					OnRoomJoin();
				}
				else
				{
					OnLobbyJoin();
				}
			});
			// Before the widgets under the scene hear it, so that they read the flag of this answer
			SubscribeToServerEvent("tournament.next", command => HasTournamentNext = ((ISFSObject)command.SmartFoxEvent.Params["params"]).ContainsKey("tournament"));
		}

		// The lobby opens the server's daily bonus
		private void ShowDailyBonus()
		{
			if (dailyBonus != null && GetSceneType() == SceneType.Lobby)
			{
				ISFSObject data = dailyBonus;
				dailyBonus = null;
				OpenPopup<PopupDailyBonus>(p => p.Init(data));
			}
		}

		// A promotion the server granted to the player
		protected void OnReceivedCampaignGrantFastPromo(ServerCommand command)
		{
			ISFSObject data = (ISFSObject)command.SmartFoxEvent.Params["params"];
			OpenPopup<PopupSystem>(p => p.Init(data.GetString("t", string.Empty), PopupSystem.CustomType.GrantPromo));
		}

		public string GetSceneName()
		{
			return SceneManager.GetActiveScene().name;
		}

		protected virtual void OnLobbyJoin()
		{
		}

		protected virtual void OnRoomJoin()
		{
		}

		public virtual void OnReceivedLobbyPong(int games, int players, int gifts)
		{
		}

		protected virtual void PlayWelcome(bool initialLogin)
		{
		}

		// What has to be done before the travel to this scene is complete
		protected virtual List<IEnumerator> GetTravelCompleteTasks()
		{
			return new List<IEnumerator>();
		}

		private IEnumerator CompleteTravel()
		{
			yield return this.Chain(GetTravelCompleteTasks().ToArray());
			TravelTransitionFinished();
		}

		// The scene is up and its travel tasks are done
		public virtual void TravelTransitionFinished()
		{
			SceneType previous = GameController.Instance != null ? GameController.Instance.PreviousSceneType : SceneType.None;
			PlayWelcome(previous == SceneType.Login || previous == SceneType.Entry);
		}

		// Shows the error that waits for the next scene
		protected void CheckForFrontendError()
		{
			if (frontendError != null)
			{
				ShowFrontendError();
			}
		}

		public void UpdateNotifications()
		{
			int count = 0;
			if (OnGatherUnreadCount != null)
			{
				foreach (Func<int> counter in OnGatherUnreadCount.GetInvocationList())
				{
					count += counter();
				}
			}
			if (OnNoticicationsUpdated != null)
			{
				OnNoticicationsUpdated(count);
			}
		}

		// The store of power-ups, which asks the server for them
		public void RequestPowerUpItems()
		{
			OpenPopupUnique<PopupPowerUps>();
		}

		public void OpenInbox()
		{
			OpenPopup<PopupInbox>();
		}

		// Loads the current scene again
		public static void ReloadScene()
		{
			CurrentScene.TravelToScene(SceneManager.GetActiveScene().name);
		}

		// No input reaches the scene until the next one is up
		public void BlockInputMutex()
		{
			InputBlocked = true;
		}

		public bool IsLoadingPopupOpen
		{
			get { return IsPopupOpen<PopupLoading>(null); }
		}

		public bool IsPopupOpen<T>(string tag) where T : Popup
		{
			return Popup.Find<T>(tag) != null;
		}

		public T FindPopup<T>() where T : Popup
		{
			return Popup.Find<T>(null);
		}

		// Whether the server has a tournament to come or in play: its last "tournament.next" held one
		public bool HasTournamentNext { get; private set; }

		// The player asks for a game now, of the server's choice
		public void OnPlayNowRequest()
		{
			gameClient.RequestPlayNow(null, null, null);
		}

		// Asks the server for the active tournament; "tournament.next" answers
		public void RequestTournamentData()
		{
			gameClient.RequestTournamentNext();
		}

		/// <summary>
		/// An error for the player on the login scene: shown now when show is set, otherwise when the next scene is up
		/// </summary>
		public void SetFrontendError(string message, int code, bool isLocaleKey, bool show)
		{
			frontendError = isLocaleKey ? Locales.Instance.Get(message) : message;
			if (show)
			{
				ShowFrontendError();
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (frontendError != null && IsLogin)
			{
				ShowFrontendError();
			}
			ShowDailyBonus();
			StartCoroutine(CompleteTravel());
		}

		private void ShowFrontendError()
		{
			string text = frontendError;
			frontendError = null;
			ShowErrorMessage(text, PopupError.FeedbackType.Error, false);
		}

		// The players of the scene's room by seat
		public System.Collections.Generic.List<UserVariables> PlayerList = new System.Collections.Generic.List<UserVariables>();

		// The server's status of the player in the room (a game scene's seat, players and game state)
		protected virtual void OnReceivedPlayerStatus(ServerCommand command)
		{
		}

		// A player's variables changed
		protected virtual void OnReceivedLobbyUserVariables(ServerCommand command)
		{
		}

		// Currency was taken from the player for the reason; true when the scene told the player
		protected virtual bool OnReceivedDeleteCurrency(string reason, long amount)
		{
			return false;
		}

		public T GetWidget<T>(string name)
		{
			return GetChildWidget<T>(name);
		}

		protected virtual void OnApplicationPause(bool pauseStatus)
		{
		}

		public bool IsGame
		{
			get { return GetSceneType() == SceneType.Game; }
		}

		public ScreenAspectRatio AspectRatio
		{
			get { return ScreenUtils.IsSquareDevice() ? ScreenAspectRatio.Ratio4X3 : ScreenAspectRatio.Ratio16X9; }
		}

		// True when the player is logged in on Facebook, otherwise the message (a locale key) asks to log in
		public bool CheckFacebookLoginOrError(string localeKey)
		{
			if (FacebookSDK.FacebookController.IsLoggedIn)
			{
				return true;
			}
			OpenPopup<PopupSystem>(p => p.Init(Locales.Instance.Get(localeKey), PopupSystem.CustomType.FacebookLoginReminer));
			return false;
		}
	}
}
