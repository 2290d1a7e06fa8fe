using System;
using UnityEngine;

namespace TaldaRio
{
	// Extensions that files without TaldaRio.Extensions call
	public static class UnityExt
	{
		public static T GetOrAddComponent<T>(this Component component) where T : Component
		{
			T found = component.GetComponent<T>();
			return found != null ? found : component.gameObject.AddComponent<T>();
		}

		public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
		{
			return obj.transform.GetOrAddComponent<T>();
		}

		/// <summary>
		/// Runs the action on the object unless it is null.
		/// </summary>
		public static void Map<T>(this T obj, Action<T> action) where T : class
		{
			if (obj != null)
				action(obj);
		}

		// "RRGGBB"
		public static string ColorToHex(this Color color)
		{
			Color32 c = color;
			return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
		}
	}
}
