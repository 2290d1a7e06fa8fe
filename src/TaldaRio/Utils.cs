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

		// The store page of the game itself
		public static void OpenAppPage()
		{
			OpenAppStore(Application.identifier);
		}

		public static void OpenAppStore(string storeId)
		{
			Application.OpenURL("market://details?id=" + storeId);
		}
	}
}
