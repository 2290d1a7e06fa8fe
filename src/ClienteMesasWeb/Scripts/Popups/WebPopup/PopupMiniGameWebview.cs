/*
 * Opens a web view that loads a mini slot game from the CDN. Init picks the page by type, appends
 * the session token plus client settings to the URL, and starts hidden when another popup is
 * already visible. Visibility changes from other popups are ignored while the chat is unrolled.
 */
using System;
using System.Collections.Generic;
using TaldaRio;
using TaldaRio.Extensions;
using SmartFoxClientAPI.Data;
using UnityEngine;

namespace TaldaRio.Scripts.Popups
{
	public class PopupMiniGameWebview : PopupWebview
	{
		public enum MinigameType
		{
			MiniGamePopup,
			MiniGameLobby,
			MiniLocoSlot
		}

		private const string MiniGameUrl = "html5/minislots/index.html";
		private const string MiniLocoSlotUrl = "html5/minilocoslots/index.html";

		
		public void Init(MinigameType type, Transform box=null, Action onClose=null)
		{
			bool isMiniGamePopup = type == MinigameType.MiniGamePopup;
			
			ConfigureWidgetWebview (box, true, onClose);
			// Only MiniGamePopup turns on all three popup settings; the lobby and loco-slot types
			// pass false for each.
			ConfigurePopupSettings (isMiniGamePopup, isMiniGamePopup, isMiniGamePopup);

            string miniGameUrl = type == MinigameType.MiniLocoSlot ? MiniLocoSlotUrl : MiniGameUrl;
			// Animations are requested off for every type.
			widgetWebview.LoadUrl (BuildUrl (miniGameUrl, GetDefaultUrlParams (false)));

			if (Popup.popusVisibleCount == 0) {
				ChangeVisibility(true);
			} else {
				ChangeVisibility(false);
			}

		}
		
		private string BuildUrl(string baseMinigameUrl, string paramsPostToken) {
			string url = string.Format ("{0}/{1}", UriUtils.GetCDNUrl (), baseMinigameUrl);
			// The parameter string is concatenated onto the token value rather than added as
			// separate dictionary entries, so the query carries it inside talsavikToken.
			return url.BuildURL (new Dictionary<string, string> () {
				{"talsavikToken", GameClient.Instance.TalsavikToken+paramsPostToken}
			});
		}
		
		protected override void OnPopupNewVisibilityChanged(Popup popup, bool visible)
		{
			if (Node.CurrentScene != null && Node.CurrentScene.ChatWidget && Node.CurrentScene.ChatWidget.IsChatUnrolled)
				return;
			
			base.OnPopupNewVisibilityChanged (popup, visible);
		}


		private string GetDefaultUrlParams(bool animations)
		{
			// The string starts with "&" so it can follow the token. Booleans are lower-cased, and
			// context is "true" only in the production environment.
			return string.Format ("&gameID={0}&sound={1}&version={2}&serverVersion={3}&gameVersion={4}&locale={5}&animations={6}&context={7}", 
			                      GameClient.Instance.IdVideoGame,
			                      AudioManager.Instance.IsSfxEnabled().ToString().ToLower(), 
			                      DownloadController.CacheVersion,
			                      GameController.Instance.DownloadController.CacheServerVersion,
			                      GameClient.Instance.GameVersion, 
			                      Locales.GetInstance ().LocaleCode, 
			                      animations.ToString().ToLower(),
			                      (ProjectSettings.GetEnvironment() == GameController.EnvironmentType.Production).ToString().ToLower()
			                      );
		}
	}
}
