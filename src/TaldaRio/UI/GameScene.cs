namespace TaldaRio
{
	/// <summary>
	/// The scene of a game table.
	/// </summary>
	public class GameScene : Scene
	{
		// The player is marked absent and the manual absence popup is up
		public bool ManualAbsentActive { get; protected set; }

		// The table waits for its players
		public bool IsWaitingForUsers { get; protected set; }
	}
}
