using TaldaRio.UI.UITypes;

namespace TaldaRio
{
	/// <summary>
	/// A button that toggles its checked state when touched, before OnTouched is called.
	/// </summary>
	public class CheckBox : Button
	{
		public bool Checked { get; private set; }

		public bool IsChecked()
		{
			return Checked;
		}

		public void SetChecked(bool value, bool immediate)
		{
			Checked = value;
		}

		public void Check()
		{
			Checked = true;
		}

		public void Uncheck()
		{
			Checked = false;
		}

		public void Uncheck(bool immediate)
		{
			Checked = false;
		}

		public void ToggleChecked()
		{
			Checked = !Checked;
		}

		public override void OnTouchEnded(InputData input)
		{
			if (!Disabled && ContainsPoint(input.TouchPos))
			{
				ToggleChecked();
			}
			base.OnTouchEnded(input);
		}
	}
}
