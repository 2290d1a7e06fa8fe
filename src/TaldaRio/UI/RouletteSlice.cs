namespace TaldaRio
{
	/// <summary>
	/// A slice of a Roulette, labelled by its "Label" child.
	/// </summary>
	public class RouletteSlice : Node
	{
		public void UpdateSlice()
		{
			GetChildLabel("Label").text = GetLabelText();
		}

		protected virtual string GetLabelText()
		{
			return string.Empty;
		}
	}
}
