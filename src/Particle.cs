/*
 * Base moving particle: each frame it moves by velocity times dt, then, if enabled, lowers dy by
 * 900 per second, so gravity shows from the next frame.
 */
using UnityEngine;

public class Particle : MonoBehaviour
{
	public float dx, dy;
	public float dir, speed;
	
	public bool dead;
	public bool affectedByGravity;
	
	public virtual void HandleEnterFrame(float dt)
	{
		transform.position = new Vector3(transform.position.x + dx * dt, transform.position.y + dy * dt, transform.position.z);
		
		if (affectedByGravity)
		{
			dy = dy - 900 * dt;
		}
	}
}
