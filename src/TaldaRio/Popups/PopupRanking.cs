using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The ranking (or the friends): one row per player, in order.
	/// </summary>
	public class PopupRanking : Popup
	{
		public GameObject RowPrefab;

		public void Init(bool ranking, List<Friend> players)
		{
			Transform rows = GetChildTransform("Rows");
			for (int i = 0; i < players.Count; i++)
			{
				GameObject row = Instantiate(RowPrefab, rows);
				row.GetComponent<RankingPlayerWidget>().Init(players[i], defaultZ + 1, ranking, i);
			}
		}
	}
}
