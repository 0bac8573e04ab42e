/*
 * Sets the application's target frame rate once, in Awake, when the flag is on.
 */
using UnityEngine;

[AddComponentMenu("My Components/ApplicationFrameRate")]
public class ApplicationFrameRate : MonoBehaviour 
{
	public bool setFrameRateOnAwake = true;
	public int frameRate = 60;

	void Awake()
	{
		if(setFrameRateOnAwake) Application.targetFrameRate = frameRate;
	}
}
