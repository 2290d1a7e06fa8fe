namespace TaldaRio
{
	/// <summary>
	/// The quiz mini-game's link to the server.
	/// </summary>
	public class QuizManager : Singleton<QuizManager, SingletonNoFeatures>
	{
		public void SendMiniGameAnswer(int position)
		{
			GameClient.Instance.RequestMiniGameAnswer(position);
		}
	}
}
