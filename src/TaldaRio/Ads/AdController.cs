using System;
using System.Collections.Generic;

namespace TaldaRio
{
	/// <summary>
	/// Plays the video ads of the placements through VidCoin, with the game id of the global properties.
	/// </summary>
	public class AdController : PersistentSingleton<AdController, HideInHierarchy>
	{
		// The caller of the ad on screen, told when the player is back in the game
		private Action<bool> onAdClosed;

		public bool SceneAllowsAds
		{
			get { return IntegrationSettings.IsEnabled(IntegrationSettings.IntegrationType.VidCoin); }
		}

		protected override void Awake()
		{
			base.Awake();
			if (SceneAllowsAds)
			{
				VidCoinAndroid.StartWithGameId(GameController.GetGlobalString("vidcoin_game_id", string.Empty));
				VidCoinAndroid.UpdateUserDictionary(new Dictionary<string, string> {
					{ "userGameId", GameClient.Instance.Player.UserVariables.TalsavikId.ToString() }
				});
			}
		}

		public bool ShowingAd()
		{
			return onAdClosed != null;
		}

		// onDone gets whether an ad was shown
		public void PlayAd(string placement, bool animated, Action<bool> onDone)
		{
			if (!SceneAllowsAds || ShowingAd() || !VidCoinAndroid.VideoIsAvailableForPlacement(placement))
			{
				onDone(false);
				return;
			}
			onAdClosed = onDone;
			VidCoinAndroid.PlayAdForPlacementCode(placement, animated ? 1 : 0);
		}

		// The video's screen closes and the game has the focus again
		private void OnApplicationFocus(bool focus)
		{
			if (focus && onAdClosed != null)
			{
				Action<bool> done = onAdClosed;
				onAdClosed = null;
				done(true);
			}
		}
	}
}
