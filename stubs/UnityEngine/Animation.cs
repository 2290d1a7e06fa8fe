// Stand-in for UnityEngine.Animation (Unity engine): it holds no clips, so Play starts nothing.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public bool Play()
		{
			return false;
		}
	}
}
