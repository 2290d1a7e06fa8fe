// Stand-in for UnityEngine.Renderer and Camera (Unity engine): a renderer holds its sorting values, bounds and whether it is
// shown; nothing is drawn. A camera's screen is the world (a screen point is the world point).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Bounds bounds;
		public bool enabled = true;
	}

	public class Camera : Behaviour
	{
		// The first camera of the scene
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}
}
