// Stand-in for UnityEngine.Application and LogType (Unity engine): a playing, non-editor player;
// Quit and OpenURL are recorded on Engine; the persistent data folder is a fresh one after each Engine.Reset.
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		// Each Debug log line, as the player reports it
		public static event LogCallback logMessageReceived;

		internal static void Logged(object message, string stackTrace, LogType type)
		{
			LogCallback callback = logMessageReceived;
			if (callback != null) callback(message == null ? "Null" : message.ToString(), stackTrace, type);
		}

		static string dataPath;

		// Drops the persistent data folder, so that the next run starts with none
		internal static void ResetData()
		{
			if (dataPath != null && Directory.Exists(dataPath))
			{
				try { Directory.Delete(dataPath, true); }
				catch (IOException) { }
			}
			dataPath = null;
		}

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string identifier { get { return "com.taldario.parchis"; } }
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					dataPath = Path.Combine(Path.GetTempPath(), "parchis-data-" + System.Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
		}

		public static void Quit() { Engine.QuitRequested = true; }
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
	}
}
