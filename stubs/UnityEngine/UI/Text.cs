// Stand-in for UnityEngine.UI.Text (Unity UI): holds its text; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text;
	}
}
