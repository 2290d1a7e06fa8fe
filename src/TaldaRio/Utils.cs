using System.Collections;
using System.Collections.Generic;
using System.IO;
using TaldaRio.Extensions;
using TaldaRio.Scripts.Popups;
using UnityEngine;

namespace TaldaRio
{
	public static class Utils
	{
		public static void Destroy(GameObject target)
		{
			if (target != null)
			{
				Object.Destroy(target);
			}
		}

		public static void Destroy(GameObject target, float delay)
		{
			if (target != null)
			{
				Object.Destroy(target, delay);
			}
		}

		public static void DestroyNow(GameObject target)
		{
			if (target != null)
			{
				Object.DestroyImmediate(target);
			}
		}

		public static bool IsEnumFlagPresent(System.Enum value, System.Enum flag)
		{
			return value.HasFlag(flag);
		}

		// Resource or file path of the parts, joined by "/" (empty parts left out)
		public static string CombinePaths(params string[] parts)
		{
			return string.Join("/", System.Array.FindAll(parts, p => !string.IsNullOrEmpty(p)));
		}

		// URL of the parts, one "/" between each two
		public static string CombineURL(params string[] parts)
		{
			string url = string.Empty;
			foreach (string part in parts)
			{
				url = url.Length == 0 ? part : url.TrimEnd('/') + "/" + part.TrimStart('/');
			}
			return url;
		}

		// The store page of another game
		public static void OpenAppStore(string storeId)
		{
			Application.OpenURL("market://details?id=" + storeId);
		}

		public static long GetCurrentUnixTimestampSeconds()
		{
			return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public static T[] GetValues<T>()
		{
			return (T[])System.Enum.GetValues(typeof(T));
		}

		// Throws ArgumentException when the name is not one of the enum's
		public static T EnumFromString<T>(string name)
		{
			return (T)System.Enum.Parse(typeof(T), name);
		}

		public static void WriteToFile(string fileName, byte[] bytes)
		{
			File.WriteAllBytes(fileName, bytes);
		}

		public static bool WriteToFile(string fileName, Hashtable hash)
		{
			File.WriteAllText(fileName, hash.ToJSONString());
			return true;
		}

		// The file's bytes, or null when there is no such file
		public static byte[] ReadFromFile(string fileName)
		{
			return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
		}

		// The JSON object in the file, or null when there is no such file
		public static Hashtable ReadHashFromFile(string fileName)
		{
			return File.Exists(fileName) ? File.ReadAllText(fileName).FromJSONString() : null;
		}

		// A loaded texture as it is, or the image file's bytes loaded into a new texture (null if they are no image)
		public static Texture2D LoadOrCastTexture(object data, string url)
		{
			Texture2D texture = data as Texture2D;
			byte[] bytes = data as byte[];
			if (texture == null && bytes != null)
			{
				texture = new Texture2D(2, 2);
				if (!texture.LoadImage(bytes))
				{
					return null;
				}
			}
			return texture;
		}

		// The store page of the game itself
		public static void OpenAppPage()
		{
			Application.OpenURL("market://details?id=" + Application.identifier);
		}

		// The page in a web view popup
		public static void OpenInWebView(string url)
		{
			Node.CurrentScene.OpenPopup<PopupWebview>(p => p.Init(url));
		}

		// The HTML5 mini game in a web view over the box
		public static void OpenMiniGameView(PopupMiniGameWebview.MinigameType type, Transform box)
		{
			Node.CurrentScene.OpenPopup<PopupMiniGameWebview>(p => p.Init(type, box));
		}
	}
}
