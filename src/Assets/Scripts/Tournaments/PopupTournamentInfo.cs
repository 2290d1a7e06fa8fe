/*
 * Shows one tournament's details and decides which single action the player is offered: register,
 * train, play the current round, or a text-only notice. OnAwake caches the child widgets, wires
 * their touch handlers and hides the action buttons. Init then stores the tournament and next
 * round index, fills the fixed labels and calls ShowButtonInfo to pick what is visible. OnUpdate
 * then writes a countdown to the next round into all three time labels on each frame. Touching the
 * links opens PopupGeneric with the description or PopupTournamentWinners, and the register and
 * play buttons forward requests to gameClient.
 */
using UnityEngine;
using System;
using TaldaRio.Extensions;

namespace TaldaRio.Tournaments {
    /// <summary>
    /// Popup to show tournament info and buttons to interact
    /// </summary>
    public class PopupTournamentInfo : Popup {
        private Tournament tournament;

        // fixed label/button
        private tk2dTextMesh labelTitle;
        private tk2dTextMesh labelPrice;

        // button for register if not joined
        private Button buttonRegister;
        private Button buttonTrain;
        private Button buttonPlay;

        // label button disabled
        private tk2dTextMesh labelAvailablePlayers;
        private tk2dTextMesh labelTrainTimeRemaining;
        private tk2dTextMesh labelTrainNumRound;
        private tk2dTextMesh labelRegisterTimeRemaining;
        private tk2dTextMesh labelPlayNumRound;
        private tk2dTextMesh labelPlayTimeRemaining;
        private tk2dTextMesh labelNoButton;

        private Button labelTournamentBases;
        private Button labelTournamentWinners;

        /// <summary>
        /// Index into tournament.Rounds of the round the countdown and buttons refer to; -1, or
        /// anything past the last round, means there is no valid round, and each read checks the
        /// range first.
        /// </summary>
        int nextRound;

        public PopupTournamentInfo() {

        }

        protected override void OnAwake() {
            base.OnAwake();

            GetChildButton("ButtonClose").OnTouched = delegate(Button _) {
                Close();
            };

            // fixed label/button
            labelTitle = GetChildLabel("LabelTitle");
            labelPrice = GetChildLabel("LabelPrice");

            labelTournamentBases = GetChildButton("LabelTournamentBases");
            labelTournamentBases.OnTouched = delegate(Button _) {
                ShowTournamentBases();
            };
            labelTournamentWinners = GetChildButton("LabelTournamentWinners");
            labelTournamentWinners.OnTouched = delegate(Button _) {
                ShowTournamentWinners();
            };

            // button for register if not joined
                        
            buttonRegister = GetChildButton("ButtonRegister");
            buttonRegister.OnTouched = delegate(Button _) {
                JoinTournament();
            };
            buttonRegister.SetActive(false);

            labelAvailablePlayers = GetChildLabel("LabelAvailablePlayers");
            labelRegisterTimeRemaining = GetChildLabel("LabelRegisterTimeRemaining");

            buttonTrain = GetChildButton("ButtonTrain");
            buttonTrain.OnTouched = delegate(Button _) {
                Node.CurrentScene.OnPlayNowRequest();
            };
            buttonTrain.SetActive(false);

            labelTrainTimeRemaining = GetChildLabel("LabelTrainTimeRemaining");
            labelTrainNumRound = GetChildLabel("LabelTrainNumRound");

            buttonPlay = GetChildButton("ButtonPlay");
            buttonPlay.OnTouched = delegate(Button _) {
                PlayTournamentRound();
            };
            buttonPlay.SetActive(false);

            labelPlayNumRound = GetChildLabel("LabelPlayNumRound");
            labelPlayTimeRemaining = GetChildLabel("LabelPlayTimeRemaining");
            labelNoButton = GetChildLabel("LabelNoButton");

            // Starting at -1 makes the range check in OnUpdate fail before tournament is read, so
            // frames that run before Init never touch the still-null tournament.
            nextRound = -1;
        }

        public void Init(Tournament tournament, bool joined, bool playing, bool winner, bool free, int nextRound) {
            this.tournament = tournament;
            this.nextRound = nextRound;

            // Everything optional is hidden first, so a repeated Init on the same popup starts
            // from a known state before ShowButtonInfo turns on the elements for one case.
            buttonRegister.SetActive(false);
            buttonTrain.SetActive(false);
            buttonPlay.SetActive(false);
            labelAvailablePlayers.SetActive(false);
            labelNoButton.SetActive(false);

            labelTitle.text = Node.CurrentScene.HasTournamentNext ?
                tournament.Title :
                Locales.Instance.Get("PopupTournamentInfo.Tournaments");

            labelPrice.text = free ? Locales.Instance.Get("Generic.Free") : tournament.Coins.ToStringLocale();

            // Free seats over capacity: MaxPlayer 16 with CountPlayers 10 gives the arguments "6"
            // and "16". The label is only made visible in the register case.
            labelAvailablePlayers.text = Locales.Instance.Get("PopupTournamentInfo.AvailablePlayers", (tournament.MaxPlayer - tournament.CountPlayers).ToString(), tournament.MaxPlayer.ToString());

            // Without a next tournament the rules link is hidden and the winners link moves to x =
            // 0, so it sits alone in the center.
            if (!Node.CurrentScene.HasTournamentNext) {
                labelTournamentBases.SetActive(false);
                Vector3 lsPos = labelTournamentWinners.transform.localPosition;
                lsPos.x = 0;
                labelTournamentWinners.transform.localPosition = lsPos;
            }

            ShowButtonInfo(joined, playing);
        }

        protected override void OnUpdate() {
            base.OnUpdate();

            long timeRemaining = 0L;

            // The countdown targets the round's End while it is active and its Start otherwise,
            // and the difference is divided by 1000 before formatting. With End 1,000,000 and
            // adjusted server time 940,000 the formatter gets 60. A negative result leaves the
            // previous text in place rather than clearing it.
            if (Node.CurrentScene.HasTournamentNext && nextRound > -1 && nextRound < tournament.Rounds.Count) {
                timeRemaining = (tournament.Rounds[nextRound].Active ? tournament.Rounds[nextRound].End : tournament.Rounds[nextRound].Start) - gameClient.AdjustedServerTime;
                if (timeRemaining >= 0) {
                    string time = TimeUtils.ParseTime(timeRemaining / 1000, TimeUtils.DisplayType.OneDataLocalized);
                    UpdateLabelTimeRemaining(Locales.Instance.Get("PopupTournamentInfo.TimeRemaining", time));
                }
            }
            else {
                UpdateLabelTimeRemaining(string.Empty);
            }
        }

        private void UpdateLabelTimeRemaining(string value) {
            // All three time labels get the same text because only the group that belongs to the
            // visible button is on screen.
            labelTrainTimeRemaining.text = labelPlayTimeRemaining.text = labelRegisterTimeRemaining.text = value;
        }

        /// <summary>
        /// Joined with a next tournament: Play with the round ordinal if that round is active,
        /// otherwise Train with a wait message, or the Lose notice if no longer playing. Not joined
        /// with a next tournament: Register while nextRound is 0 or less and seats remain,
        /// otherwise Closed when a later round is next, otherwise Full. No next tournament: Train
        /// with a wait-for-next-tournament message.
        /// </summary>
        private void ShowButtonInfo(bool joined, bool playing) {
            // se hai giaa giocato
            if (joined && Node.CurrentScene.HasTournamentNext) {
                if (playing) {
                    if (nextRound > -1 && nextRound < tournament.Rounds.Count && tournament.Rounds[nextRound].Active) {
                        buttonPlay.SetActive(true);
                        // Ordinal keys are one-based, so nextRound 1 looks up "Generic.Ordinal.2".
                        labelPlayNumRound.text = Locales.Instance.Get("PopupTournamentInfo.Round", Locales.Instance.Get("Generic.Ordinal." + (nextRound + 1).ToString()));
                    }
                    else {
                        buttonTrain.SetActive(true);
                        // A nextRound of 0 or below means the tournament has not started, which is
                        // why ToStart is shown instead of a round ordinal.
                        labelTrainNumRound.text = nextRound > 0 ?
                            Locales.Instance.Get("PopupTournamentInfo.ToNextRound", Locales.Instance.Get("Generic.Ordinal." + (nextRound + 1).ToString())) :
                            Locales.Instance.Get("PopupTournamentInfo.ToStart");
                    }

                }
                else {
                    labelNoButton.SetActive(true);
                    labelNoButton.text = Locales.Instance.Get("PopupTournamentInfo.Lose");
                }
            }
            else {
                if (Node.CurrentScene.HasTournamentNext) {
                    // se devi registrarti perchè sei e' il round zero e ci sono ancora playes
                    if (nextRound <= 0 && tournament.MaxPlayer > tournament.CountPlayers) {
                        buttonRegister.SetActive(true);
                        labelAvailablePlayers.SetActive(true);
                    }
                    else {
                        if (nextRound > 0) {
                            labelNoButton.SetActive(true);
                            labelNoButton.text = Locales.Instance.Get("PopupTournamentInfo.Closed");
                        }
                        else {
                            labelNoButton.SetActive(true);
                            labelNoButton.text = Locales.Instance.Get("PopupTournamentInfo.Full");
                        }
                    }
                }
                else {
                    buttonTrain.SetActive(true);
                    labelTrainNumRound.text = Locales.Instance.Get("PopupTournamentInfo.ToNextTournament");
                }
            }
        }

        private void ShowTournamentBases() {
            OpenPopup<PopupGeneric>((PopupGeneric p) => {
                p.Init("INFO", tournament.Description);
            });
        }

        private void ShowTournamentWinners() {
            OpenPopup<PopupTournamentWinners>((PopupTournamentWinners p) => {
                p.Init(tournament, nextRound);
            });
        }

        private void JoinTournament() {
            gameClient.RequestTournamentJoin();
        }

        private void PlayTournamentRound() {
            gameClient.RequestRoomPlayTournament();
        }
    }
}
