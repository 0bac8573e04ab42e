/*
 * Marks its own object to survive scene loads when the flag is set in Awake.
 */
using UnityEngine;

[AddComponentMenu("My Components/DontDestroyOnLoad")]
public class DontDestroyOnLoad : MonoBehaviour 
{
	public bool dontDestroyOnLoad = true;

	void Awake()
	{
		if(dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
	}
}
