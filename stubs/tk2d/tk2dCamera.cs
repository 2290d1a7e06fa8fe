// Stand-in for tk2dCamera and tk2dCameraAnchor (2D Toolkit): the camera wrapper (a fixed screen, 1 unit per pixel)
// and an anchor that holds its camera.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera Instance { get { return FindObjectOfType<tk2dCamera>(); } }
	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
	public Rect ScreenExtents { get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); } }
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Camera AnchorCamera { get; set; }
}
