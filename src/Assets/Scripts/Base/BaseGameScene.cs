/*
 * Base for in-game scenes. It keeps the turn, seat and game-state fields that subclasses fill in,
 * and exposes them through seat-checked player lookups and turn tests. It also wires the shared
 * in-game extras from server messages: stewardess tips (triggered by a currency deletion), the
 * double-or-nothing popup, the exit popup on back, and the leave-empty-game notice. OnStart
 * replays a player-status command the client cached before the scene existed, so subclasses
 * receive it through their normal handler.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RSG;
using Facebook;
using ModestTree;
using TalsaVik.Async.Coroutines;
using TalsaVik.SmartFox;
using TaldaRio.Extensions;
using Prime31;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Text.RegularExpressions;

namespace TaldaRio
{
    public abstract class BaseGameScene : Scene
    {
        public long turnTimeGoal { get; protected set; }

        public long turnTimeProgressLeft { get; protected set; }

        public long turnTimeStart { get; protected set; }
        protected byte currentGameState;

        protected byte currentTurn;

        protected byte currentStep;

        protected bool gameStarted;

        protected bool gameStopped = true;

        protected bool gameEnded;

        protected int playerPosition;

        protected int numPlayersGame;

        protected int maxPlayersGame;

        protected float roomTimeTurn;

        protected bool requestActive;

        protected bool bLogoutOnRoomExit = false;

        /// <summary>
        /// Inspector toggles. HasMultiLocaleChat is read by OnCheckValidMessage to accept toast
        /// chat from any locale.
        /// </summary>
        public bool HasManualAbsent = true;
        public bool HasChatButton = true;
        public bool HasMultiLocaleChat = true;

        /// <summary>
        /// Tip texts are filled lazily by UpdatePalomasMessages from localized keys.
        /// </summary>
        public List<string> PalomasMessages = new List<string>();

        #region Public Accessors
        public bool IsGameStarted()
        {
            return gameStarted;
        }

        public bool IsGameStopped()
        {
            return gameStopped;
        }

        public bool IsGameEnded()
        {
            return gameEnded;
        }

        public UserVariables LocalPlayer
        {
            // Yields null instead of throwing when playerPosition is outside PlayerList, for
            // example before a seat has been assigned.
            get { return playerPosition < 0 || playerPosition >= PlayerList.Count ? null : PlayerList[playerPosition]; }
        }

        public UserVariables CurrentPlayer
        {
            get { return currentTurn < 0 || currentTurn >= PlayerList.Count ? null : PlayerList[currentTurn]; }
        }

        /// <summary>
        /// Builds a new list of only the entries with a nonzero TalsavikId. Seats whose TalsavikId
        /// is 0 are left out, so the result can be shorter than PlayerList and indexes do not match
        /// seats.
        /// </summary>
        public List<UserVariables> GetUsableUserVariablesList()
        {
            List<UserVariables> arr = new List<UserVariables>();
            for (int i = 0; i < PlayerList.Count; i++)
            {
                if (PlayerList[i].TalsavikId != 0)
                {
                    arr.Add(PlayerList[i]);
                }
            }
            return arr;
        }

        protected override string GetChatWidgetName()
        {
            return "GameChat";
        }

        protected override bool OnCheckValidMessage(WidgetChat.LoggedChatMessage msg, string chatLocale)
        {
            // Parsed as (toast && HasMultiLocaleChat) || base. With the flag on, toast messages
            // pass whatever their locale, and every other message still goes through the base
            // check.
            return msg.Type == WidgetChat.CHAT_TYPES.TYPE_TOAST && HasMultiLocaleChat || base.OnCheckValidMessage(msg, chatLocale);
        }

        public override SceneType GetSceneType()
        {
            return SceneType.Game;
        }
        #endregion

        #region ONAWAKE

        protected override void OnAwake()
        {
            base.OnAwake();

            gameClient.RequestServerTimeUpdate();

            // The tips button is hidden when the configured tip price is zero or negative.
            // Otherwise a touch asks the client to pay a tip.
            GetChildButton("ButtonTips").Map(b =>
            {
                if (gameClient.GetPalomasTipPrice() <= 0)
                {
                    b.SetActive(false);
                }
                else
                {
                    b.OnTouched = bb => { gameClient.PalomasTips(); };
                }
            });
        }
        #endregion

        #region INITIALIZATION

        public int NumPlayers
        {
            get { return numPlayersGame; }
        }

        public int MaxPlayers
        {
            get { return maxPlayersGame; }
        }

        public int PlayerPosition
        {
            get { return playerPosition; }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Replays a status command the client stored before this scene subscribed, so the
            // first status is not lost.
            if (gameClient.CachedPlayerStatusCommand != null)
            {
                OnReceivedPlayerStatus(gameClient.CachedPlayerStatusCommand);
            }

            StartCoroutine(ShowCampaigns(CampaignZone.Game));
        }

        protected override void PlayWelcome(bool initialLogin)
        {
            base.PlayWelcome(initialLogin);
            if (CurrentShouter != null)
            {
                CurrentShouter.QueueShout(CommonShouterKeys.WelcomeGame);
            }
        }

        protected override void RegisterServerCommands()
        {
            base.RegisterServerCommands();
            SubscribeToServerExtension("doubleOrNothing.status", OnDoubleOrNothing);
            SubscribeToServerExtension("doubleOrNothing.execute", OnExecuteDoubleOrNothing);
            SubscribeToServerEvent("campaign.grantFastPromo", OnReceivedCampaignGrantFastPromo);
        }

        protected override bool OnReceivedDeleteCurrency(string reason, long amount)
        {
            bool warn = base.OnReceivedDeleteCurrency(reason, amount);
            // Only a deletion the base did not already warn about, and whose reason matches
            // "tipsStewardess" ignoring case, is treated as a tip. Returning true reports it as
            // handled.
            if (warn == false && reason.Equals("tipsStewardess", StringComparison.InvariantCultureIgnoreCase))
            {
                OnReceivedPalomasTips(amount);
                return true;
            }
            return warn;
        }

        protected virtual void UpdatePalomasMessages()
        {
            // Reloads only while the list is empty or null. If no locale key matches the wildcard,
            // the lookup repeats on every call.
            if (PalomasMessages == null
                || PalomasMessages.Count == 0)
            {
                PalomasMessages = Locales.Instance.GetMatching(new Wildcard("PalomaTips.Messages.*",
                    RegexOptions.IgnoreCase));
            }
        }

        public string GetPalomasMessage()
        {
            UpdatePalomasMessages();
            // Returns an empty string when no tip texts exist, which OnReceivedPlayasTips uses to
            // skip the toast.
            return PalomasMessages.Count > 0 ? PalomasMessages.PickRandom() : string.Empty;
        }

        protected virtual void OnReceivedPalomasTips(long amount)
        {
            AudioManager.Instance.PlaySound("launchTip", true);
            string tipMessage = GetPalomasMessage();
            if (!string.IsNullOrEmpty(tipMessage))
            {
                ToastManager.FireInfoToast(Locales.Instance.Get("PalomaTips.Title"), tipMessage);
            }
        }

        private void OnDoubleOrNothing(ISFSObject obj)
        {
            long lPrize = obj.GetLong("nextWinl");

            // A prize of zero or less opens nothing. Otherwise the popup opens after a one-second
            // delay.
            if (lPrize > 0)
            {
                StartCoroutine(OpenDoubleOrNothingPopup(lPrize, 1.0f));
            }
        }

        private void OnExecuteDoubleOrNothing(ISFSObject obj)
        {
            bool result = obj.GetBool("result");
            long Win = obj.GetLong("winl");
            long nextWin = obj.GetLong("nextWinl");

            // Forwards the round result to the already-open popup found by name.
            GetWidget<PopupDoubleOrNothing>("PopupDoubleOrNothing").HandleResult(result, Win, nextWin);
        }

        protected virtual IEnumerator OpenDoubleOrNothingPopup(long nextPrize, float delay)
        {
            yield return new WaitForSeconds(delay);

            // Skips opening when any GameObject named PopupDoubleOrNothing already exists, so
            // repeated status messages do not stack popups.
            GameObject popup = GameObject.Find("PopupDoubleOrNothing");
            if (popup == null)
            {
                OpenPopupUnique<PopupDoubleOrNothing>(p => { p.Init(nextPrize, nextPrize); });
            }
        }

        #endregion

        #region ON_DESTROY

        public override bool OnBackButtonPressed()
        {
            // Unhandled back presses open the exit popup instead of leaving, and are always
            // reported as handled.
            var handled = base.OnBackButtonPressed();
            if (handled == false)
            {
                ExitGame();
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// Displays the exit game popup
        /// </summary>
        public virtual void ExitGame(bool bPendingLogout = false)
        {
            // Stored so the room-exit handling can log out afterwards. Every call overwrites it,
            // so a later plain ExitGame() clears an earlier pending logout.
            bLogoutOnRoomExit = bPendingLogout;
            OpenPopupExitGame();
        }

        protected virtual void OpenPopupExitGame()
        {
            OpenPopup<PopupExitGame>((p) =>
            {
                // Passes gameStopped so the popup can tailor its content to a running or stopped
                // game.
                p.Init(gameStopped);
            });
        }

        #endregion

        #region IN_GAME_METHODS

        protected virtual void InitGame(int maxPlayers)
        {
        }

        public bool IsLocalPlayerTurn()
        {
            // currentTurn is a byte, so this resolves to the int overload, which compares seats,
            // not the long player-id overload.
            return IsLocalPlayerTurn(currentTurn);
        }

        public bool IsLocalPlayerTurn(int turn)
        {
            return playerPosition == turn;
        }

        public bool IsLocalPlayerTurn(long turn)
        {
            // Compares against the local player's id, not a seat index.
            return gameClient.GetPlayerTalsavikId() == turn;
        }

        #endregion

        #region ON_RECEIVED_LOBBY

        protected override void OnReceivedLobbyUserVariables(ServerCommand command)
        {
            // Parses the command into a throwaway UserVariables only to cache the id, player and
            // nickname mapping before the base handler runs.
            var userVariables = new UserVariables(0);
            userVariables.UpdateUser(command);
            gameClient.SetCachedTalsavikId(userVariables.PlayerId, userVariables.TalsavikId, userVariables.NickName);
            base.OnReceivedLobbyUserVariables(command);

            // The literal goes on the left, so a null EconomicLogType simply compares false.
            if ("LEAVE_EMPTY_GAME".Equals(userVariables.EconomicLogType))
            {
                ShowLeaveEmptyGamePopup();
            }
        }

        protected virtual void ShowLeaveEmptyGamePopup()
        {
            // Intended to be override by each game implementation, since we don't (yet) have
            // a base game for all games. This method will now be automatically called on reception of the
            // "LEAVE_EMPTY_GAME" economic log type, but each game should have the proper UI and logic
            // depending on the type of each room.
        }

        #endregion
    }
}
