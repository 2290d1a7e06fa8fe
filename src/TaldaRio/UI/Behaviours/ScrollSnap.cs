using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio.UI.Behaviours
{
	/// <summary>
	/// Pages of content that snap one at a time, each with its tab: moving to a page makes its tab the current one.
	/// </summary>
	public class ScrollSnap : MonoBehaviour
	{
		public delegate void TabChangedDelegate(GameObject newTab, List<GameObject> tabs);

		public event TabChangedDelegate OnTabChanged;

		public List<GameObject> Tabs { get; set; }

		// The page shown when the pages are reloaded
		public int StartingScreen { get; set; }

		public void Reload()
		{
			MoveTo(StartingScreen, false);
		}

		public void MoveTo(int screen, bool animated)
		{
			if (Tabs != null && screen >= 0 && screen < Tabs.Count && OnTabChanged != null)
			{
				OnTabChanged(Tabs[screen], Tabs);
			}
		}
	}
}
