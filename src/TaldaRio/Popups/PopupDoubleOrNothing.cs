using TaldaRio.Extensions;

namespace TaldaRio
{
	/// <summary>
	/// After a win, offers to bet the prize on double or nothing; the server's answer shows the result and the next offer.
	/// </summary>
	public class PopupDoubleOrNothing : Popup
	{
		private Button buttonPlay;

		protected override void OnAwake()
		{
			base.OnAwake();
			buttonPlay = GetChildButton("ButtonPlay");
			buttonPlay.OnTouched = b => gameClient.RequestDoubleOrNothingExecute();
			GetChildButton("ButtonClose").OnTouched = b => Close();
		}

		public void Init(long prize, long nextPrize)
		{
			GetChildLabel("LabelPrize").text = prize.ToStringLocale();
			GetChildLabel("LabelNextPrize").text = nextPrize.ToStringLocale();
			GetChildLabel("LabelResult").text = string.Empty;
		}

		public void HandleResult(bool won, long win, long nextWin)
		{
			GetChildLabel("LabelResult").text = Locales.Instance.Get(won ? "PopupDoubleOrNothing.Won" : "PopupDoubleOrNothing.Lost");
			GetChildLabel("LabelPrize").text = win.ToStringLocale();
			GetChildLabel("LabelNextPrize").text = nextWin.ToStringLocale();
			buttonPlay.SetActive(won && nextWin > 0);
		}
	}
}
