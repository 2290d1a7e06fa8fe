// The start: loads the entry view Scenes/EntryScene (which holds GameController) and runs the engine stand-in's
// frames until the application quits or the seconds given as first argument (default 10) have passed.
// The game server stand-in runs on this machine, at the game host's port from the project settings, with one
// TalsaVik account whose user name and password the device has saved.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using TaldaRio;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	// The options menu's tiles, as the admin's global property metro_properties gives them
	const string MetroProperties = "{\"version\":1,\"height\":3,\"elements\":["
		+ "{\"type\":\"popup\",\"name\":\"coins_store\",\"title\":\"Coins\",\"column_size\":2},"
		+ "{\"type\":\"popup\",\"name\":\"credits_store\",\"title\":\"Credits\"},"
		+ "{\"type\":\"popup\",\"name\":\"powerup_store\",\"title\":\"PowerUps\"},"
		+ "{\"type\":\"popup\",\"name\":\"friends\",\"title\":\"Friends\",\"has_notifications\":true,\"notification_type\":\"friends\"},"
		+ "{\"type\":\"popup\",\"name\":\"invite_friends\",\"title\":\"InviteFriends\",\"scene\":\"lobby\"},"
		+ "{\"type\":\"popup\",\"name\":\"ranking\",\"title\":\"Ranking\",\"scene\":\"lobby\"},"
		+ "{\"type\":\"popup\",\"name\":\"more_games\",\"title\":\"MoreGames\",\"scene\":\"lobby\"},"
		+ "{\"type\":\"popup\",\"name\":\"notifications\",\"title\":\"Inbox\",\"has_notifications\":true,\"notification_type\":\"inbox\"},"
		+ "{\"type\":\"popup\",\"name\":\"options\",\"title\":\"Options\"},"
		+ "{\"type\":\"checkbox\",\"name\":\"effects\",\"title\":\"Effects\"},"
		+ "{\"type\":\"checkbox\",\"name\":\"music\",\"title\":\"Music\"},"
		+ "{\"type\":\"action\",\"name\":\"changeRoom\",\"title\":\"ChangeRoom\"},"
		+ "{\"type\":\"action\",\"name\":\"exit\",\"title\":\"Exit\"}]}";

	static int Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 10;
		GameServer.Server server = new GameServer.Server(new Uri(ProjectSettings.GetGameHost()).Port);
		server.UseLobbyZone();
		server.UseStore();
		server.UseMenuRequests();
		server.Data.GlobalProperties["metro_properties"] = MetroProperties;
		server.Data.Accounts["player"] = "parchis";
		server.Start();
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "player");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "parchis");
		SceneManager.LoadScene("EntryScene");
		Stopwatch clock = Stopwatch.StartNew();
		while (!Engine.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
		{
			double frameStart = clock.Elapsed.TotalSeconds;
			Engine.Frame();
			int rest = (int)((Engine.FrameStep - (clock.Elapsed.TotalSeconds - frameStart)) * 1000);
			if (rest > 0) Thread.Sleep(rest);
		}
		server.Stop();
		return 0;
	}
}
