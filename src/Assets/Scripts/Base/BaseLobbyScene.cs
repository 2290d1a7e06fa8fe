/*
 * Base lobby scene. On awake it seeds the player and game counters and schedules the special-offer
 * widget. Arriving travel first waits briefly for the campaign list. When the travel transition
 * finishes, it plays an ad chosen by the previous scene type, shows throttled campaigns and runs
 * PostDelayedStart. Server events open popups for system messages, room invites and rankings.
 * Joining a room travels to a game scene picked by device shape. Every frame checks idle time to
 * play an idle ad.
 */
using UnityEngine;
using System.Collections;
using TaldaRio.Extensions;
using Facebook;
using Sfs2X.Util;
using System;
using System.Collections.Generic;
using nway.av;
using TalsaVik.Async.Coroutines;
using TalsaVik.SmartFox;
using TaldaRio.UI.Widgets;
using TaldaRio.User;
using TaldaRio.UI.Behaviours;
using Prime31;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace TaldaRio
{
    public class BaseLobbyScene : Scene
    {
        /// <summary>
        /// Inspector defaults. OnStart overwrites all three from ProjectSettings, and OnRoomJoin
        /// falls back to "GameScene" if the chosen one is empty.
        /// </summary>
        public string GameSceneName = "GameScene";
        public string TabletGameSceneName = "GameScene";
        public string AspectRatio4x3GameSceneName = "GameScene";
        private tk2dTextMesh labelNumPlayers;
        private tk2dTextMesh labelNumGames;
        protected WidgetSpecialOffer specialOffer;

        public override SceneType GetSceneType()
        {
            return SceneType.Lobby;
        }

        protected override string GetChatWidgetName()
        {
            return "LobbyChat";
        }

        /// <summary>
        /// Time.time of the last touch, click or visible ad, used by CheckForIdleAd.
        /// </summary>
        private float lastInteraction;

        protected override void OnAwake()
        {
            base.OnAwake();
            lastInteraction = Time.time;
            labelNumPlayers = this.GetChildWidget<tk2dTextMesh>("LabelNumPlayers");
            labelNumGames = this.GetChildWidget<tk2dTextMesh>("LabelNumGames");
            // Both labels must exist. They start from the client's last known counts until
            // OnReceivedLobbyPong refreshes them.
            if (labelNumPlayers != null && labelNumGames != null)
            {
                labelNumPlayers.text = gameClient.LastPLayers.ToString();
                labelNumGames.text = gameClient.LastGames.ToString();                
            }

            specialOffer = this.GetChildWidget<WidgetSpecialOffer>("WidgetSpecialOffer");
            if (specialOffer != null)
            {
                // Invoke calls by method name, so renaming ShowSpecialOfferWidget silently stops
                // the widget.
                Invoke("ShowSpecialOfferWidget", 1.0f);
            }
        }

        private void ShowSpecialOfferWidget()
        {
            specialOffer.ShowWidgetWhenReady();
        }

        protected virtual IEnumerator WaitForCampaigns()
        {
            float timer = 0f;
            // Polls once per frame for up to about 4 seconds of frame time. If the list never
            // arrives, it is set to empty so later code can treat it as present.
            while (campaignList == null && timer < 4f)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (campaignList == null)
            {
                campaignList = new List<ISFSObject>();
            }
        }

        protected override List<IEnumerator> GetTravelCompleteTasks()
        {
            var travelTasks = base.GetTravelCompleteTasks();
            // Put first so the campaign wait finishes before the base travel-complete tasks run.
            travelTasks.Insert(0, WaitForCampaigns());
            return travelTasks;
        }

        protected override void PlayWelcome(bool initialLogin)
        {
            base.PlayWelcome(initialLogin);

            // The lobby welcome shout plays only on the first login, not when returning from a
            // game.
            if (initialLogin && CurrentShouter != null)
            {
                CurrentShouter.Shout(CommonShouterKeys.Welcome);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            ProjectSettings projectSettings = ProjectSettings.GetInstance();
            GameSceneName = projectSettings.SceneSettings.GameSceneName;
            TabletGameSceneName = projectSettings.SceneSettings.TabletGameSceneName;
            AspectRatio4x3GameSceneName = projectSettings.SceneSettings.AspectRatio4x3GameSceneName;

            OpenPopupWelcome();
            OpenPopupRateApp();
            // Requests the match list with arguments 0 and 20, only when friends are enabled, the
            // previous scene was a game and the match list is already non-empty.
            if (GameClient.Instance.FeaturesFriends()
                && Utils.IsEnumFlagPresent(GameController.Instance.PreviousSceneType, SceneType.Game)
                && FriendListManager.Instance.MatchList.Count() > 0)
            {
                FriendListManager.Instance.RequestMatchList(0,20);
            }
        }

        public override bool OnBackButtonPressed()
        {
            var handled = base.OnBackButtonPressed();
            if (handled == false)
            {
                // On Android an unhandled back moves the app task to the background through the
                // current activity rather than quitting.
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    bool result = currentActivity.Call<bool>("moveTaskToBack", true);
                }
                handled = true;
            }
            return handled;
        }

        #region ON_ENABLE

        protected override void RegisterServerCommands()
        {
            base.RegisterServerCommands();
            SubscribeToServerEvent("lobby.window", OnReceivedLobbyWindow);
            SubscribeToServerEvent("campaign.grantFastPromo", OnReceivedCampaignGrantFastPromo);
            SubscribeToServerEvent("room.invite", OnReceivedRoomInvite);

            SubscribeToServerEvent("ranking.ranking", OnReceivedRanking);
            SubscribeToServerExtension("store.itemsByEquipmentType", parms =>
            {
            });
        }

        private void OnReceivedLobbyWindow(ServerCommand command)
        {
            BaseEvent e = command.SmartFoxEvent;
            SFSObject data = (SFSObject)e.Params["params"];

            string type = data.GetString("t", String.Empty);
            string[] parms = data.GetStringArray("x", null);
            // Needs a type "t" and at least one string in "x". The first string is shown and the
            // optional second is only logged.
            if (string.IsNullOrEmpty(type) || parms == null || parms.Length < 1)
            {
                return;
            }
            string msg = parms[0];
            string value = parms.Length > 1 ? parms[1] : string.Empty;
            Debug.Log(string.Format("Type {0} -  Msg {1} - Value {2}", type, msg, value));

            OpenPopup<PopupSystem>((p) =>
            {
                p.Init(msg, PopupSystem.CustomType.SimpleMessage);
            });
        }

        private void OnReceivedRoomInvite(ServerCommand command)
        {
            BaseEvent e = command.SmartFoxEvent;
            SFSObject data = (SFSObject)e.Params["params"];

            string inviter = data.GetUtfString("inviter");
            long coins = data.GetLong("coinsl", 0L);
            int players = data.GetInt("players");
            OpenPopup<PopupGeneric>((p) =>
            {
                p.Init(Locales.Instance.Get("PopupGeneric.ChallengeReceiveTitle"), Locales.Instance.Get("PopupGeneric.ChallengeReceiveDesc", inviter, players, coins), PopupGeneric.InitializationType.TwoButtons);
                // Accepting only sends the response. Cancel and close both decline, close this
                // popup and show the discard notice.
                p.buttonAccept.OnTouched = _ =>
                {
                    gameClient.RequestInviteResponse(inviter, true);
                };
                p.buttonCancel.OnTouched = _ =>
                {
                    gameClient.RequestInviteResponse(inviter, false);
                    p.Close();
                    OpenPopup<PopupError>((pp) =>
                    {
                        pp.SetText(Locales.Instance.Get("PopupGeneric.ChallengeReceiveDiscard"));
                        pp.SetFeedback(PopupError.FeedbackType.Error);
                    });
                };
                p.buttonClose.OnTouched = _ =>
                {
                    gameClient.RequestInviteResponse(inviter, false);
                    p.Close();
                    OpenPopup<PopupError>((pp) =>
                    {
                        pp.SetText(Locales.Instance.Get("PopupGeneric.ChallengeReceiveDiscard"));
                        pp.SetFeedback(PopupError.FeedbackType.Error);
                    });
                };
            });
        }

        private void OnReceivedRanking(ServerCommand command)
        {
            BaseEvent e = command.SmartFoxEvent;
            SFSObject data = (SFSObject)e.Params["params"];

            ISFSArray rankings = data.GetSFSArray("rt");
            if (rankings == null)
            {
                ShowErrorMessage(
                    "Ranking is out of service",
                    PopupError.FeedbackType.Neutral, false, null);
                return;
            }
            // Rank is the 1-based array position. An entry that fails to parse is logged and
            // skipped without renumbering, so if index 1 fails, index 2 still gets rank 3.
            List<Friend> listPlayers = new List<Friend>(rankings.Size());

            for (int i = 0; i < rankings.Size(); i++)
            {
                ISFSArray rankingData = rankings.GetSFSArray(i);
                try
                {
                    Friend player = new Friend(rankingData, (i + 1));
                    listPlayers.Add(player);
                }
                catch (Exception ex)
                {
                    Debug.Log(":FRIEND: bad ranking friend = " + rankingData.GetDump());
                }
            }
            OpenPopup<PopupRanking>((p) =>
            {
                p.Init(true, listPlayers);
            });
        }

        #endregion

        protected virtual void ShowCampaigns()
        {
            // Seconds between shows, default 60. With the last show at 1000 s and now 1045 s,
            // elapsed is 45 and nothing shows.
            int seconds = GameController.GetGlobalInt("seconds_between_campaigns", 60);
            long elapsedCampaign = TimeUtils.CurrentTimeMillis() / 1000 - gameClient.lastCampaignShowSeconds;
            if (elapsedCampaign >= seconds)
            {
                bool showGameEndLeaveCampaign = gameClient.PendingShowLeaveGameCampaign;
                // The pending leave-game flag is consumed here even when the chain ends up showing
                // nothing.
                gameClient.PendingShowLeaveGameCampaign = false;  // Clear it regardles of campaigns actually showed
                // Runs the Login, Lobby and optional GameEndLeave zones in sequence. When there is
                // no pending leave campaign, a null entry takes its place.
                StartCoroutine(this.Chain(new IEnumerator[]
                {
                    ShowCampaigns(CampaignZone.Login), ShowCampaigns(CampaignZone.Lobby),
                    showGameEndLeaveCampaign ? ShowCampaigns(CampaignZone.GameEndLeave) : null
                }));
                // The timestamp is set when the chain starts, not when it completes.
                gameClient.lastCampaignShowSeconds = TimeUtils.CurrentTimeMillis() / 1000;
            }
        }

        public override void OnReceivedLobbyPong(int games, int players, int gifts)
        {
            base.OnReceivedLobbyPong(games, players, gifts);
            if (labelNumPlayers != null && labelNumGames != null)
            {
                labelNumPlayers.text = players.ToString();
                labelNumGames.text = games.ToString();
            }
        }

        public override void TravelTransitionFinished()
        {
            base.TravelTransitionFinished();
            SceneType cur = GameController.Instance.PreviousSceneType;
            switch (cur)
            {
                case SceneType.Login:
                    AdController.Instance.PlayAd("login", false, ok =>
                    {
                    });
                    break;
                case SceneType.Game:
                    {
                        AdController.Instance.PlayAd("back", false, ok =>
                        {
                        });
                    }
                    break;
                case SceneType.Lobby:
                default:
                    break;
            }
            // Campaigns and the frontend error check run only after the transition finishes, so
            // they appear over the settled scene.
            ShowCampaigns();
            PostDelayedStart();
        }

        protected virtual void PostDelayedStart()
        {
            CheckForFrontendError();
        }

        protected override void OnLobbyJoin()
        {
            base.OnLobbyJoin();

            // Refreshes an open create-game popup's social UI, then drops any loading popup left
            // from the join.
            var popupCreateGame = FindPopup<PopupCreateGame>();
            if (popupCreateGame != null)
            {
                popupCreateGame.RefreshSocialUI();
            }
            ClosePopup<PopupLoading>();
        }

        protected override void OnRoomJoin()
        {
            base.OnRoomJoin();
            string gameSceneName = "GameScene";

            // Square is checked before tablet, so a device reporting both gets the 4:3 scene.
            if (ScreenUtils.IsSquareDevice())
            {
                if (!string.IsNullOrEmpty(AspectRatio4x3GameSceneName))
                {
                    gameSceneName = AspectRatio4x3GameSceneName;
                }
            }
            else if (ScreenUtils.IsTabletDevice())
            {
                if (!string.IsNullOrEmpty(TabletGameSceneName))
                {
                    gameSceneName = TabletGameSceneName;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(GameSceneName))
                {
                    gameSceneName = GameSceneName;
                }
            }

            TravelToScene(gameSceneName);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            CheckForIdleAd();
        }

        protected virtual void OpenPopupWelcome()
        {
            if (gameClient.FeaturesWelcomePopup() && gameClient.IsNewPlayer)
            {
                OpenPopup<PopupWelcome>((p) =>
                {
                    p.InitPopup(gameClient.InitialCoins);
                });
            }
        }

        protected virtual void OpenPopupRateApp()
        {
            if ( gameClient.FeaturesRatePopup() && gameClient.ShowRatePopup )
            {
                // Shows the rate popup when no version was stored or the stored one differs from
                // the current GameVersion.
                if ( PlayerPrefs.HasKey("popupRateShowed") )
                {
                    if ( PlayerPrefs.GetInt("popupRateShowed") != gameClient.GameVersion )
                    {
                        OpenPopup<PopupRate>();
                    }
                }
                else
                {
                    OpenPopup<PopupRate>();
                }
    
                // Cleared whether or not the popup opened, so it is checked once per request.
                gameClient.ShowRatePopup = false;
            }
        }

        private void CheckForIdleAd()
        {
            if (AdController.Instance.SceneAllowsAds == false)
            {
                return;
            }

            // A touch, a held left mouse button or an ad on screen counts as interaction.
            if (Input.touchCount > 0 || Input.GetMouseButton(0) || AdController.Instance.ShowingAd())
            {
                lastInteraction = Time.time;
            }
            // With lastInteraction at 10 s and the default 60 s, the ad plays at Time.time 70.1.
            // Resetting the timer afterwards spaces idle ads at least that far apart.
            if (Time.time - lastInteraction > GameController.GetGlobalInt("idle_ad_timer", 60))
            {
                AdController.Instance.PlayAd("idle", false, ok => { });
                lastInteraction = Time.time;
            }
        }
    }
}
