using Sfs2X.Entities.Data;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The daily bonus: a calendar of the days' rewards, and the wheel the player spins to collect today's prize.
	/// </summary>
	public class PopupDailyBonus : Popup
	{
		// The server's answer to GameClient.CollectDailyBonus, with the "prize" won
		public const string COLLECT = "dailyBonus.collect";

		// The view of a day of the calendar
		public GameObject DayWidget;

		private DailyBonusRoulette roulette;

		protected override void OnAwake()
		{
			base.OnAwake();
			// Found in Awake, which Unity runs before OnEnable, so the roulette is set before the
			// COLLECT handler can be called.
			roulette = GetChildWidget<DailyBonusRoulette>("Roulette");
		}

		protected override void RegisterServerCommands()
		{
			base.RegisterServerCommands();
			// The wheel stops only when the server's answer arrives; the prize is the server's
			// "prize", not one picked here.
			SubscribeToServerExtension(COLLECT, data => roulette.StopAtPrize(data.GetInt("prize")));
		}

		// The server's daily bonus: "day", today's number (from 1); "days", each day's reward ("t" its type, "v" its
		// amount); "wheel", the prizes of the wheel
		public void Init(ISFSObject data)
		{
			int today = data.GetInt("day");
			ISFSArray days = data.GetSFSArray("days");
			for (int i = 0; i < days.Size(); i++)
			{
				ISFSObject day = days.GetSFSObject(i);
				GameObject widget = Instantiate(DayWidget, GetChildTransform("Calendar"));
				widget.name = "Day" + (i + 1);
				// The first argument is the day's offset from today. With today 3, day 1 gets -2,
				// day 3 gets 0 and day 5 gets 2.
				widget.GetComponent<DailyBonusDayWidget>().updateInfo(i + 1 - today, day.GetInt("v"), day.GetUtfString("t"), i + 1);
			}
			ISFSArray wheel = data.GetSFSArray("wheel");
			int[] prizes = new int[wheel.Size()];
			for (int i = 0; i < prizes.Length; i++)
			{
				prizes[i] = wheel.GetInt(i);
			}
			roulette.Init(prizes);
		}
	}
}
