namespace TaldaRio.Model.Quiz
{
	/// <summary>
	/// An answer of a quiz question: its text and the position the server knows it by.
	/// </summary>
	public class QuizResponse
	{
		public string Text { get; set; }

		public int Position { get; set; }
	}
}
