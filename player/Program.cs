// The start: loads the entry view Scenes/EntryScene (which holds GameController) and runs the engine stand-in's
// frames until the application quits or the seconds given as first argument (default 10) have passed.
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static int Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 10;
		SceneManager.LoadScene("EntryScene");
		Stopwatch clock = Stopwatch.StartNew();
		while (!Engine.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
		{
			double frameStart = clock.Elapsed.TotalSeconds;
			Engine.Frame();
			int rest = (int)((Engine.FrameStep - (clock.Elapsed.TotalSeconds - frameStart)) * 1000);
			if (rest > 0) Thread.Sleep(rest);
		}
		return 0;
	}
}
