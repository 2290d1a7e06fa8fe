using System;
using System.Globalization;
using TaldaRio.Events;
using UnityEngine;

namespace TaldaRio.UserSettings
{
	/// <summary>
	/// A setting of the player changed (Name is its key).
	/// </summary>
	public class SettingsChangedEvent : BaseEvent
	{
		public string Name { get; private set; }

		public SettingsChangedEvent(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// The player's settings on this device, by key; each change raises SettingsChangedEvent.
	/// </summary>
	public static class UserSettingsManager
	{
		public static T GetSettingsValue<T>(string key, T defaultValue)
		{
			if (!PlayerPrefs.HasKey(key))
				return defaultValue;
			return (T)Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T), CultureInfo.InvariantCulture);
		}

		public static void SetSettingsValue<T>(string key, T value)
		{
			PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
			GlobalEventManager.TriggerEvent(new SettingsChangedEvent(key));
		}
	}
}
