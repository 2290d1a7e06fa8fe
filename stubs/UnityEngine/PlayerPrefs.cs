// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in memory for the run; Engine.Reset clears it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
		/// <summary>
		/// Does nothing, while Unity's Save writes the preferences to disk.
		/// </summary>
		public static void Save() { }
	}
}
