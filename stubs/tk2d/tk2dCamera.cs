// Stand-in for 2D Toolkit: the camera (one unit a pixel, so the screen extents are the screen size).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public Rect ScreenExtents
	{
		get { return new Rect(0, 0, Screen.width, Screen.height); }
	}
}
