using UnityEngine;
using Galrovio;

/// <summary>
/// Sends each frame's touches to this object as TouchBegan, TouchMoved and TouchEnded messages;
/// a cancelled touch ends too, and a stationary one sends nothing.
/// </summary>
public class TouchReceiver : MonoBehaviour
{
	void Update()
	{
		foreach (_Touch touch in InputSystem.touches) {
			if (touch.phase == TouchPhase.Began) {
				gameObject.SendMessage("TouchBegan", touch, SendMessageOptions.DontRequireReceiver);
			}
			else if (touch.phase == TouchPhase.Moved) {
				gameObject.SendMessage("TouchMoved", touch, SendMessageOptions.DontRequireReceiver);
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				gameObject.SendMessage("TouchEnded", touch, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
