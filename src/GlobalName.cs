/*
 * Registers an object under a global name with GlobalSystem at play time and removes it when this
 * component is destroyed. In the editor, the target defaults to this object, and the object is
 * renamed to the instance name.
 */
using UnityEngine;
using Galrovio;

[ExecuteInEditMode()]
[AddComponentMenu("My Components/GlobalName")]
public class GlobalName : MonoBehaviour 
{
	public Object targetObject;
	public string instanceName = string.Empty;

	void Awake()
	{
		// The default target is only filled in outside play mode, so at run time it comes from the
		// saved scene value.
		if(!Application.isPlaying && !Application.isLoadingLevel)
		{
			if(targetObject == null) targetObject = gameObject;
		}

		if(Application.isPlaying)
		{
			if(instanceName != string.Empty && targetObject != null)
			{
				GlobalSystem.SetName(instanceName, targetObject);
			}
		}
	}
	
	void Update () 
	{
		if(!Application.isPlaying && !Application.isLoadingLevel)
		{
			
			// Renaming happens only when the target is this component's own object.
			if(targetObject == gameObject)
			{
				if(instanceName != string.Empty)
				{
					gameObject.name = instanceName;
				}
			}
		}
	}

	void OnDestroy()
	{
		if(instanceName != string.Empty && targetObject != null)
		{
			GlobalSystem.RemoveName(instanceName);
		}
	}
}
