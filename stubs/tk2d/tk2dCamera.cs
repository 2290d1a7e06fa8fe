// Stand-in for tk2dCamera (2D Toolkit): the camera component beside it is the one that renders the screen.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }

	// The screen in world units, centred on the camera (one unit a pixel)
	public Rect ScreenExtents { get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); } }
}
