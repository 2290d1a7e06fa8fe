// Stand-in for UnityEngine.UI.InputField (Unity UI): holds its text; no keyboard reaches it.
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public string text = "";
	}
}
