/*
 * Wraps Unity's PlayerPrefs so that callers read a typed value with a default for missing keys,
 * and write ints or strings under string keys.
 */
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// Typed access to the player preferences.
    /// </summary>
    public static class Prefs
    {
        public static T Get<T>(string key, T def)
        {
            // A missing key returns def unchanged: IntegrationSettings asks for
            // "integrations.Facebook" with def 1, so an integration never switched stays enabled.
            if (!PlayerPrefs.HasKey(key))
            {
                return def;
            }
            if (typeof(T) == typeof(int))
            {
                return (T)(object)PlayerPrefs.GetInt(key);
            }
            // Any T other than int is read as a string and cast to T.
            return (T)(object)PlayerPrefs.GetString(key);
        }

        public static void Set(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static void Set(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
