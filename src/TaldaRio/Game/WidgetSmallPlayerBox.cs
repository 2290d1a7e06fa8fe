namespace TaldaRio
{
	/// <summary>
	/// A seat's small box at a table: the seat's player and the seat's position at the table.
	/// </summary>
	public class WidgetSmallPlayerBox : Node
	{
		public UserVariables UserVars { get; set; }

		public int TablePosition { get; set; }
	}
}
