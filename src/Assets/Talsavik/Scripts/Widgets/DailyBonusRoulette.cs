/*
 * Puts server prizes on a roulette's slices and spins it on a tap while asking the game client to
 * collect the daily bonus. It then stops on the slice holding the prize it is given.
 */
using UnityEngine;
using System;

namespace TaldaRio
{
	public class DailyBonusRoulette : Roulette
	{
		public Button SpinButton {get; private set;}

		private int[] prizes;

		protected override void OnAwake ()
		{
			base.OnAwake ();

			SpinButton = GetChildButton ("SpinButton");
			SpinButton.Map(delegate(Button button) {
				button.OnTouched = (Button _) => {
					DoSpin();
				};
			});
		}

		public void Init( int[] prizes )
		{
			// A wrong-length array is only logged, and prizes keeps its earlier value.
			if (prizes.Length == Slices) {
				this.prizes = prizes;
				for (int i = 0; i < Slices; ++i) {
					DailyBonuRouletteSlice slice = SliceList [i] as DailyBonuRouletteSlice;
					if (slice != null) {
						slice.SetPrize (prizes [i]);
					}
				}
			} else {
				Debug.LogWarning (string.Format("Server gave us a wheel that has not the same number of slices that our Roulett! Server:{0} expected:{1}", prizes.Length, Slices));
			}
		}

		private void DoSpin()
		{
			// Does nothing until Init has stored prizes.
			if (prizes != null && prizes.Length > 0) {
				SpinButton.Disable ();

				SpinRandom (5, 10);
				gameClient.CollectDailyBonus ();
			}
		}

		public void StopAtPrize(int prize)
		{
			// Picks the first slice with that prize, or a random slice if none has it.
			int index = Array.IndexOf (prizes, prize);
			if( index != -1 ) {
				StopAt (index);
			}else{
				StopAtRandom();
			}
		}
	}
}
