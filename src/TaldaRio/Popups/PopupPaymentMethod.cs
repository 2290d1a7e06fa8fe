/*
 * Offers two payment choices in a popup; choosing one closes the popup and then runs that choice's
 * action.
 */
using System;

namespace TaldaRio
{
	/// <summary>
	/// Asks the player which of two payment methods to pay with.
	/// </summary>
	public class PopupPaymentMethod : Popup
	{
		public static void Ask(string title, string optionA, string optionB, Action onA, Action onB, string infoA, string infoB)
		{
			Open<PopupPaymentMethod>(p =>
			{
				p.GetChildLabel("LabelTitle").text = title;
				p.SetOption("ButtonA", optionA, infoA, onA);
				p.SetOption("ButtonB", optionB, infoB, onB);
			}, null, null);
		}

		/// <summary>
		/// Sets one option button's text and info labels, and makes a touch close the popup and
		/// then run onChosen.
		/// </summary>
		private void SetOption(string name, string text, string info, Action onChosen)
		{
			Button button = GetChildButton(name);
			button.GetChildLabel("LabelText").text = text;
			button.GetChildLabel("LabelInfo").text = info;
			button.OnTouched = b =>
			{
				Close();
				onChosen();
			};
		}
	}
}
