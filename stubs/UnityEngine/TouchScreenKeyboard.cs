// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): the on-screen keyboard holds its text; it is done
// only when a test types through Engine.SubmitKeyboard.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard current;

		public string text { get; set; }
		public bool done { get; internal set; }
		public bool wasCanceled { get; internal set; }

		public static TouchScreenKeyboard Open(string text)
		{
			current = new TouchScreenKeyboard { text = text };
			return current;
		}
	}
}
