// Stand-in for tk2dCamera (2D Toolkit): the camera component beside it is the one that renders the screen.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
}
