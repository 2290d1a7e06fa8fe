// Stand-in for UnityEngine.Camera and Screen (Unity engine): a fixed-size screen and an orthographic camera that
// maps world points to screen pixels; nothing is drawn.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public class Camera : Behaviour
	{
		// Half the height of the view in world units
		public float orthographicSize = 5f;

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float pixelsPerUnit = Screen.height / (2f * orthographicSize);
			Vector3 offset = position - transform.position;
			return new Vector3(Screen.width / 2f + offset.x * pixelsPerUnit, Screen.height / 2f + offset.y * pixelsPerUnit, offset.z);
		}
	}
}
