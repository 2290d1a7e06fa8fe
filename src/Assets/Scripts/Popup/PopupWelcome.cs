/*
 * Welcome popup for a player. InitPopup fills the coin subtitle and the friend widgets, using the
 * player's own friend list when it has at least five entries and a lobby user list requested from
 * the server otherwise. It also sets the remote logo and then downloads the background. The popup
 * stays at zero scale from IntroTween until that download finishes and Intro animates it in. The
 * play-now button requests a quick game in the stored default game mode, or with no mode when the
 * scene has none.
 */
using System;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using TaldaRio.Extensions;
using UnityEngine;

namespace TaldaRio {
	public class PopupWelcome : Popup
	{
		/// <summary>
		/// Format slots, in order: game name, current theme, scene name, validated locale code.
		/// </summary>
		const string REMOTE_LOGO_URL = "graphicsResources/mobile/{0}/themes/{1}/{2}/logo/{3}";
	
		string BackgroundFtpPath;
		
		protected override void RegisterServerCommands()
		{
			base.RegisterServerCommands();
			SubscribeToServerEvent("lobby.listUsers", OnReceivedLobbyUsers);
		}
		
		protected override void OnAwake()
		{
			base.OnAwake();
			
			Closable = false;
			
			GetChildButton("ButtonPlayNow").OnTouched +=
				(TaldaRio.Button Button) => 
				{ 
					var currentScene = Node.CurrentScene;
					
					if (currentScene != null && currentScene.FinalGameModes != null)
					{
						// Clamping keeps a stale default inside the list: default 5 with 3 modes
						// picks 2. With no modes the result is not a valid index, which the
						// InRange check catches.
						int lastModeIndex = Mathf.Clamp(gameClient.GetDefaultGameMode(), 0, currentScene.FinalGameModes.Length - 1);
						
						if (currentScene.FinalGameModes != null && currentScene.FinalGameModes.InRange(lastModeIndex))
						{
							// The chosen index is stored back as the last used mode.
							PlayerPrefs.SetInt("game.creategame.lastmode", lastModeIndex);
							
							var gameMode = currentScene.FinalGameModes[lastModeIndex];
							// Forced-pairs modes ask for 4 players and pairs; other modes pass 0
							// players and no pairs.
							gameClient.RequestPlayNow(
								gameMode.ServerKey,
								gameMode.ForcePairs ? 4 : 0,
								gameMode.ForcePairs
							);
						}
						else
						{
							gameClient.RequestPlayNow(null, null, null);
						}
					}
					else
					{
						gameClient.RequestPlayNow(null, null, null);
					}
				};
		}
		
		public void InitPopup(int initialCoins)
		{
			BackgroundFtpPath = ProjectSettings.GetCDNWelcomeUrl(ProjectSettings.GetGameName(), "background");
		
			GetChildLabel("LabelCoins").text = Locales.GetInstance().Get("PopupWelcome.subtitle", initialCoins);

			var friends = GetAllChildrenWidget<WelcomeFriendWidget>(GetChildGameObject("Friends"));
			
			// With five or more friends, each friend widget takes the friend at its own position.
			// With fewer, the widgets are filled by OnReceivedLobbyUsers once the server replies.
			if (gameClient.Player.Friends.Count >= 5)
			{
				int i = 0;
				foreach (var item in friends)
				{
				   item.Init(gameClient.Player.Friends.ElementAt(i));
				   i++;
				}
			}
			else 
			{
				gameClient.RequestLobbyUsers();
			}
			
			ApplyRemoteLogoTo(GetChildGameObject("GameLogo"), PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.CurrentScene.GetSceneName());
			
			gameClient.IsNewPlayer = false;
		}

		void OnReceivedLobbyUsers(ServerCommand command)
		{
			var receivedEvent = command.SmartFoxEvent;
			var received_params = (SFSObject)receivedEvent.Params["params"];
			var userData = received_params.GetSFSArray("ud");
			
			// Each row of "ud" is itself an array read by position: 1 is the username, 6 the
			// currency amount and 8 the currency type. Fewer than five rows hide the whole Friends
			// group instead of filling part of it.
			if (userData.Count >= 5)
			{
				var friends = GetAllChildrenWidget<WelcomeFriendWidget>(GetChildGameObject("Friends"));
				for ( var i = 0; i < 5; ++i )
				{
					var username = userData.GetSFSArray(i).GetUtfString(1);
					var currencyType = userData.GetSFSArray(i).GetInt(8);
					var currencyAmount = userData.GetSFSArray(i).GetLong(6);
					friends[i].Init(currencyType, username, currencyAmount);
				}
			}
			else
			{
				GetChildGameObject("Friends").SetActive(false);
			}
		}
		
		void DownloadBackground()
		{
			DownloadImage
			(
				BackgroundFtpPath,
				GetChildGameObject("Background"),
				cacheType: DownloadController.CacheType.ExpireTime,
				onLoadFinished: (result, go) =>
				{
					// Intro runs whatever the download result, so a failed download still shows
					// the popup.
					Intro();
				}
			);
		}
		
		void ApplyRemoteLogoTo(GameObject go, string sceneName)
		{
			var remoteSprite = go == null ? null : go.GetComponent<RemoteSprite>();
			
			remoteSprite.Map((r) => 
			{
				// The logo uses version-based caching, while the background uses expire-time
				// caching.
				r.CacheType = DownloadController.CacheType.Version;
				r.SetSprite(string.Format(REMOTE_LOGO_URL, 
					ProjectSettings.GetInstance().GameSettings.GameName,
					Singleton<ThemeManager, SingletonNoFeatures>.Instance.CurrentTheme,
					sceneName,
					LocaleCodes.ValidateLocaleImage(Locales.Instance.LocaleCode))
				);
			});
			
			// The background download starts whether or not a logo sprite was found.
			DownloadBackground();
		}
		
		public override void IntroTween()
		{
			// Opening leaves the popup at zero scale. Intro makes it visible after the background
			// download.
			transform.localScale = Vector3.zero;
		}
		
		void Intro()
		{
			transform.localScale = Vector3.zero;
			
			// Starts again from zero scale and runs a scale action with an elastic-out
			// interpolator.
			var scaleToAction = new NodeActionScaleTo(0.8f, 1f);
			scaleToAction.Interpolator = new Interpolator.ElasticOut(0.6f);
			RunAction(scaleToAction);
		}
	}
}
