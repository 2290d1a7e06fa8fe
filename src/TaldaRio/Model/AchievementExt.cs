namespace TaldaRio
{
	/// <summary>
	/// An achievement in the player's list: whether the player has achieved it.
	/// </summary>
	public class AchievementExt : Achievement
	{
		public bool Achieved;
	}
}
