/*
 * Quiz answer button: Init labels it with a letter for its slot and the answer text, and a touch
 * sends the response's Position to the quiz manager.
 */
using TaldaRio;
using TaldaRio.Model.Quiz;

public class WidgetQuizzAnswer : global::TaldaRio.Button
{
	public void Init(QuizResponse response, int pos)
	{
		GetChildLabel("LabelTitle").text = GetOptionText(pos);
		GetChildLabel("LabelAnswer").text = response.Text;
		base.OnTouched = delegate
		{
			Singleton<QuizManager, SingletonNoFeatures>.Instance.SendMiniGameAnswer(response.Position);
		};
	}

	private string GetOptionText(int pos)
	{
		// Slots 0 to 6 map to A) through G); any other slot gets A).
		switch (pos)
		{
		case 0:
			return "A)";
		case 1:
			return "B)";
		case 2:
			return "C)";
		case 3:
			return "D)";
		case 4:
			return "E)";
		case 5:
			return "F)";
		case 6:
			return "G)";
		default:
			return "A)";
		}
	}
}
