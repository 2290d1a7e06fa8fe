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
	static int Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 10;
		GameServer.Server server = new GameServer.Server(new Uri(ProjectSettings.GetGameHost()).Port);
		server.UseLobbyZone();
		server.UseStore();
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
