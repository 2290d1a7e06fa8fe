/*
 * Stores one slice's prize, showing it as a localized label in play and as fixed sample text in
 * the editor.
 */
using UnityEngine;

namespace TaldaRio
{
	public class DailyBonuRouletteSlice : RouletteSlice
	{
		public int Prize { get; private set; }

		public void SetPrize( int prize )
		{
			Prize = prize;
			UpdateSlice ();
		}

		override protected string GetLabelText()
		{
			if (Application.isPlaying) {
				return Prize.ToStringLocale ();
			} else {
				return "100,000";
			}
		}
	}
}
