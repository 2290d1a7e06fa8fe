/*
 * Hosts a mini game web view and, for admin players, two debug buttons. On start it shows the
 * admin buttons only to admins. One opens the on-screen keyboard filled with the open popup's URL,
 * and the other toggles a tint. Each frame OnUpdate copies the typed text back into that popup
 * once the keyboard finishes. The web view opens only after the user config has loaded. It is
 * skipped for new players who get the welcome popup, on the 1x tk2d platform, and on the lobby
 * when the lobby web view flag is off.
 */
using System;
using System.Collections;
using TaldaRio.Extensions;
using TaldaRio.Scripts.Popups;
using UnityEngine;

namespace TaldaRio
{
    public class WidgetMiniGameView : Node
    {
        /// <summary>
        /// The popup whose URL is being edited; set when the edit button is touched and cleared
        /// once the keyboard finishes or is canceled.
        /// </summary>
        public PopupWebview minigamePopup { get; private set; }

        private TouchScreenKeyboard kb;

        private bool debugToggled;

        public bool ShowingOnLobbyScene = true;

        public PopupMiniGameWebview.MinigameType Type = PopupMiniGameWebview.MinigameType.MiniGameLobby;

        protected override void OnStart()
        {
            base.OnStart();
            bool isAdmin = GameClient.Instance.IsPlayerAdmin();
            var buttonEditUrl = GetChildButton("ButtonEditUrl");
            var buttonToggleColor = GetChildButton("ButtonToggleColor");
            buttonEditUrl.Map(b => b.SetActive(isAdmin));
            buttonToggleColor.Map(b => b.SetActive(isAdmin));
            if (isAdmin)
            {
                // Only admins need update callbacks, because only their keyboard is polled in
                // OnUpdate.
                GameController.RegisterUpdateCallback(this);
                buttonEditUrl.Map(
                    b =>
                    {
                        b.OnBeginTouch += bb =>
                        {
                            minigamePopup = GameController.Instance.CurrentScene.FindPopup<PopupMiniGameWebview>();
                            if (minigamePopup == null)
                            {
                                return;
                            }
                            kb = TouchScreenKeyboard.Open(minigamePopup.CurrentUrl);
                            kb.text = minigamePopup.CurrentUrl;
                        };
                    });
                buttonToggleColor.Map(
                    b =>
                    {
                        b.OnBeginTouch += bb =>
                        {
                            debugToggled = !debugToggled;
                            // A semi-transparent tint while toggled on; fully transparent when
                            // off.
                            var color = debugToggled ? new Color(0.4f, 0.4f, 0, 0.5f) : Color.clear;
                            GetComponent<tk2dBaseSprite>().color = color;
                        };
                    });
            }

            bool newPlayerWelcomePopup = gameClient.FeaturesWelcomePopup() && gameClient.IsNewPlayer;
            bool is1x = ScreenUtils.CurrentScreenTk2dPlatform() == "1x";

            // On the lobby the view also needs the lobby web view flag; on other scenes the flag
            // is not checked.
            if (!ShowingOnLobbyScene || GameController.GetGlobalFlag("game.conf.lobby_webview_show"))
            {
                if (!newPlayerWelcomePopup && !is1x)
                {
                    StartCoroutine(OpenMiniGameView());
                }
            }
        }

        // The mini game's URL carries the player's prefs (the sound), so it opens once they are there
        private IEnumerator OpenMiniGameView()
        {
            while (UserConfigManager.Instance.UserConfig == null)
            {
                yield return null;
            }
            Utils.OpenMiniGameView(Type, base.transform);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (kb != null && minigamePopup != null)
            {
                // The keyboard is polled each frame: done commits its text as the new URL, cancel
                // discards it, and both end the edit.
                if (kb.done)
                {
                    minigamePopup.CurrentUrl = kb.text;
                    kb = null;
                    minigamePopup = null;
                }
                else if (kb.wasCanceled)
                {
                    kb = null;
                    minigamePopup = null;
                }
            }
        }
    }
}
