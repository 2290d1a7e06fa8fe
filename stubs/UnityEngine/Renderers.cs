// Stand-in for UnityEngine.Renderer (Unity engine): holds its sorting values and bounds; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Bounds bounds;
	}
}
