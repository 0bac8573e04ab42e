/*
 * Destroys its object when KillMe is called, unless responding is turned off.
 */
using UnityEngine;

[AddComponentMenu("My Components/KillMeFunction")]
public class KillMeFunction : MonoBehaviour 
{
	public bool respondToKillMe = true;

	public void KillMe()
	{
		if(!respondToKillMe) return;
		Destroy(gameObject);
	}
}
