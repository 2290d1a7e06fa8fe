/*
 * Button that shows the current tournament and keeps its state in step with server events. Info
 * and next messages replace the tournament and show or hide the button. Join updates the joined
 * and playing flags, and a lost or won round asks the scene for fresh data. After each update the
 * next round index is recomputed and any open info popup is refreshed. Each frame it checks that
 * round's end or start time and requests data again once the time has passed.
 * tournamentDataRequested blocks repeat requests until a reply arrives.
 */
using TaldaRio;
using TaldaRio.Extensions;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace TaldaRio.Tournaments
{
	public class WidgetTournamentButton : global::TaldaRio.Button
	{
		private Tournament activeTournament;

		private bool joined;

		private bool playing;

		private bool winner;

		private bool free;

		/// <summary>
		/// -1 means there is no tournament or it has no rounds; it equals the round count once
		/// every round has ended.
		/// </summary>
		private int nextRound = -1;

		/// <summary>
		/// Set by each request and cleared when a reply is handled in UpdateTournamentInfo, so
		/// OnUpdate requests at most once per reply.
		/// </summary>
		private bool tournamentDataRequested;

		protected override void OnStart()
		{
			base.OnStart();
			base.OnTouched = delegate
			{
				OpenTournamentPopup();
			};
			RequestTournamentData();
		}

		protected override void RegisterServerCommands()
		{
			base.RegisterServerCommands();
			SubscribeToServerEvent("tournament.info", OnTournamentInfo);
			SubscribeToServerEvent("tournament.next", OnTournamentNext);
			SubscribeToServerEvent("tournament.join", OnTournamentJoin);
			SubscribeToServerEvent("tournament.loseRound", OnTournamentLoseRound);
			SubscribeToServerEvent("tournament.winRound", OnTournamentWinRound);
			SubscribeToServerEvent("tournament.winTournament", OnTournamentWinTournament);
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			long timeRemaining = 0L;
			// The bounds check skips the timer when no round is left (nextRound equals Count) or
			// there is none at all.
			if (Node.CurrentScene.HasTournamentNext && nextRound > -1 && nextRound < activeTournament.Rounds.Count && !tournamentDataRequested)
			{
				// An active round counts down to its end and an upcoming one to its start; e.g.
				// start 1000, server time 1200, not active gives -200, which triggers a request.
				timeRemaining = (activeTournament.Rounds[nextRound].Active ? activeTournament.Rounds[nextRound].End : activeTournament.Rounds[nextRound].Start) - gameClient.AdjustedServerTime;
				if (timeRemaining <= 0)
				{
					RequestTournamentData();
				}
			}
		}

		private void RequestTournamentData()
		{
			tournamentDataRequested = true;
			Node.CurrentScene.RequestTournamentData();
		}

		private void OpenTournamentPopup()
		{
			if (!this.IsPopupOpen<PopupTournamentInfo>())
			{
				this.OpenPopup(delegate(PopupTournamentInfo p)
				{
					p.Init(activeTournament, joined, playing, winner, free, nextRound);
				});
			}
		}

		private void OnTournamentNext(ServerCommand command)
		{
			SFSObject data = (SFSObject)command.SmartFoxEvent.Params["params"];
			ISFSObject tournamentData = data.GetSFSObject("tournament");
			if (tournamentData != null)
			{
				// Unlike info, next leaves the button and the tournament as they were when no
				// tournament is sent.
				ActivateButton(true);
				activeTournament = new Tournament(tournamentData);
			}
			joined = data.GetBool("joined");
			playing = data.GetBool("playing");
			winner = data.GetBool("winner");
			free = data.GetBool("free");
			UpdateTournamentInfo();
		}

		private void OnTournamentInfo(ServerCommand command)
		{
			SFSObject data = (SFSObject)command.SmartFoxEvent.Params["params"];
			ISFSObject tournamentData = data.GetSFSObject("tournament");
			if (tournamentData != null)
			{
				ActivateButton(true);
				activeTournament = new Tournament(tournamentData);
			}
			else
			{
				ActivateButton(false);
				activeTournament = null;
			}
			UpdateTournamentInfo();
		}

		private void OnTournamentJoin(ServerCommand command)
		{
			SFSObject data = (SFSObject)command.SmartFoxEvent.Params["params"];
			Debug.LogWarning("Tournament.join" + data.GetDump());
			ISFSObject tournamentData = data.GetSFSObject("tournament");
			if (tournamentData != null)
			{
				activeTournament = new Tournament(tournamentData);
			}
			else
			{
				activeTournament = null;
			}
			joined = data.GetBool("joined");
			playing = data.GetBool("playing");
			UpdateTournamentInfo();
		}

		private void OnTournamentLoseRound(ServerCommand command)
		{
			SFSObject data = (SFSObject)command.SmartFoxEvent.Params["params"];
			Debug.LogWarning("Tournament.loseRound" + data.GetDump());
			RequestTournamentData();
		}

		private void OnTournamentWinRound(ServerCommand command)
		{
			SFSObject data = (SFSObject)command.SmartFoxEvent.Params["params"];
			Debug.LogWarning("Tournament.winRound" + data.GetDump());
			RequestTournamentData();
		}

		private void OnTournamentWinTournament(ServerCommand command)
		{
			SFSObject data = (SFSObject)command.SmartFoxEvent.Params["params"];
			Debug.LogWarning("Tournament.winTournament" + data.GetDump());
		}

		private void UpdateTournamentInfo()
		{
			tournamentDataRequested = false;
			nextRound = GetNextRound();
			if (activeTournament != null && this.IsPopupOpen<PopupTournamentInfo>())
			{
				PopupTournamentInfo popupTournamentInfo = Node.CurrentScene.FindPopup<PopupTournamentInfo>();
				popupTournamentInfo.Init(activeTournament, joined, playing, winner, free, nextRound);
			}
		}

		private int GetNextRound()
		{
			nextRound = -1;
			if (activeTournament != null && activeTournament.Rounds != null && activeTournament.Rounds.Count > 0)
			{
				long adjustedServerTime = gameClient.AdjustedServerTime;
				nextRound = 0;
				// Picks the index after the highest-indexed round whose end has passed; e.g. ends
				// at 100, 200 and 300 with server time 250 give 2, and time 400 gives 3.
				for (int i = 0; i < activeTournament.Rounds.Count; i++)
				{
					TournamentRound tournamentRound = activeTournament.Rounds[i];
					if (tournamentRound.End < gameClient.AdjustedServerTime)
					{
						nextRound = i + 1;
					}
				}
			}
			return nextRound;
		}

		private void ActivateButton(bool active)
		{
			base.gameObject.SetActive(active);
		}
	}
}
