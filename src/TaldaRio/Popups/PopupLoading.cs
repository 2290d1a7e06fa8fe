namespace TaldaRio
{
	/// <summary>
	/// Shows that something is on its way (connecting, loading...); only its opener closes it.
	/// </summary>
	public class PopupLoading : Popup
	{
		protected override void OnAwake()
		{
			base.OnAwake();
			Closable = false;
		}

		public void SetText(string text, string subtext)
		{
			GetChildLabel("LabelText").text = text;
			GetChildLabel("LabelSubtext").text = subtext;
		}
	}
}
