/*
 * Handles the end of a sprite animation: when destroyOnFinish is set, Start assigns a completion
 * callback that deactivates the object, returns it to the named pool, or destroys it, in that
 * order of preference.
 */
using UnityEngine;
using Galrovio;
using tk2dRuntime.TileMap;

[ExecuteInEditMode()]
[AddComponentMenu("My Components/AnimationHelper")]
[RequireComponent(typeof(tk2dSpriteAnimator))]
public class AnimationHelper : MonoBehaviour 
{
	public bool destroyOnFinish = false;
	public bool useInactiveInstead = false;
	public bool useDespawnInstead = false;
	public string despawnPoolName = string.Empty;

	public tk2dSpriteAnimator theAnimator;

	void Start () 
	{
		theAnimator = GetComponent<tk2dSpriteAnimator>();
		if(destroyOnFinish)
		{
			theAnimator.AnimationCompleted = (arg1, arg2) => { 
				if(useInactiveInstead) gameObject.SetActive(false);
				else if(useDespawnInstead)
				{
					// The frame is reset before despawning so that a reused instance starts from
					// its first frame.
					theAnimator.StopAndResetFrame();
					PoolManager.Pools[despawnPoolName].Despawn(gameObject);
				}
				else Destroy(gameObject);
			};
		}
	}

	/// <summary>
	/// Restarts the animation each time the pool hands this object out again.
	/// </summary>
	void OnSpawned()
	{
		theAnimator.Play();
	}
}
