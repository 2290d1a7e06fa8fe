using System.Collections;
using Sfs2X.Entities.Data;
using UnityEngine.SceneManagement;

namespace TaldaRio
{
	public enum SceneType
	{
		None,
		Login,
		Entry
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
			NoCredits
		}

		public bool IsLogin
		{
			get { return GetSceneType() == SceneType.Login; }
		}

		public bool IsEntry
		{
			get { return GetSceneType() == SceneType.Entry; }
		}

		// A pause popup is on screen (the game does not reconnect behind it); no scene of the game pauses yet
		public bool IsPaused
		{
			get { return false; }
		}

		// The error the login scene shows once it is up
		private static string frontendError;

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

		protected override void RegisterServerCommands()
		{
			base.RegisterServerCommands();
			if (ChatWidget != null)
			{
				SubscribeToServerExtension(WidgetChat.MESSAGE, OnReceivedChatMessage);
			}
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

		// Shows the server's campaigns for the zone; this build receives no campaigns, so it ends at once.
		public IEnumerator ShowCampaigns(CampaignZone zone)
		{
			yield break;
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
		}

		private void ShowFrontendError()
		{
			string text = frontendError;
			frontendError = null;
			ShowErrorMessage(text, PopupError.FeedbackType.Error, false);
		}
	}
}
