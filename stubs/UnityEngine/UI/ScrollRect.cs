// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the content the items are placed under; nothing scrolls.
// Without an inspector link, the content is the scroll rect's own transform.
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content
		{
			get { return transform as RectTransform; }
		}
	}
}
