// Stand-in for UnityEngine.Application, SystemInfo and their enums (Unity engine): a playing, non-editor player;
// Quit and OpenURL are recorded on Engine.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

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

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.taldario.parchis"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					dataPath = Path.Combine(Path.GetTempPath(), "parchis-data");
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
		}

		public static void Quit() { Engine.QuitRequested = true; }
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8"); } }
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
