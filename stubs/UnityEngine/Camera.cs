// Stand-in for UnityEngine.Camera (Unity engine): a camera's screen is the world (a screen point is the world point);
// nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Camera.main takes the first camera found, with no check of the MainCamera tag that Unity
	/// makes.
	/// </summary>
	public class Camera : Behaviour
	{
		// The first camera of the scene
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}
}
