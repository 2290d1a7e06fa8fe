namespace TaldaRio
{
	/// <summary>
	/// An achievement of the player: its image, title, points and what it gives.
	/// </summary>
	public class Achievement
	{
		public string ImageUrl;

		public string Title;

		public int Points;

		public Benefit[] benefits;
	}
}
