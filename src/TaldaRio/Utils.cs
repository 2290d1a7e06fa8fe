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

		// The store page of the game itself
		public static void OpenAppPage()
		{
			Application.OpenURL("market://details?id=" + Application.identifier);
		}
	}
}
