/*
 * Blood droplet that extends the basic Particle motion with collisions. Each frame it keeps the
 * droplet off the left screen edge and notices when it drops into the blender's opening. It then
 * bounces it off the slanted wall on the correct side and flags it dead when it settles inside or
 * falls off screen.
 */
using UnityEngine;

public class BloodParticle : Particle
{
	public tk2dSprite theSprite;
	
	private PlayViewController theViewController;
	
	public bool blenderInside;
	public bool blenderAbove;
	
	/// <summary>
	/// Pooled droplets are reused, so the blender flags and the dead flag must be cleared on every
	/// spawn.
	/// </summary>
	void OnSpawned ()
	{
		blenderInside = false;
		blenderAbove = false;
		
		dead = false;
	}
	
	float width
	{
		get
		{
			return Mathf.Abs(theSprite.GetBounds().size.x);
		}
	}
	
	float height
	{
		get
		{
			return Mathf.Abs(theSprite.GetBounds().size.y);
		}
	}
	
	
	public override void HandleEnterFrame(float dt)
	{
		base.HandleEnterFrame(dt);
		
		// Lets a third of the width overlap the left edge, then reflects dx at 15% strength, so
		// -100 becomes 15.
		if (transform.position.x - (width/3) < 0)
		{
			transform.position = new Vector3(0 + (width/3), transform.position.y, transform.position.z);
			if (dx < 0)
			{
				dx = dx * -0.15f;
			}
		}
		
		// An entry counts only when the droplet crosses downward past blenderHeight while x lies
		// in (-24.5, 94.5); it is then reparented under the map.
		if (transform.position.y > Constants.blenderHeight) {
			blenderAbove = true;
		} else {
			if (blenderAbove) {
				if (transform.position.x > -24.5f) {
					if (transform.position.x < 94.5f) {
						blenderInside = true;
						theViewController = (PlayViewController)FindObjectOfType(typeof(PlayViewController));
						theViewController.MoveToUnderMap(gameObject);
					}
				}
			}
			blenderAbove = false;
		}
		
		if (blenderInside) {
			Vector2 topLeft = new Vector2(99, 204);
			Vector2 botRight = new Vector2(87, 79);
			
			// The wall runs from (87,79) to (99,204), so slope = 125/12 ≈ 10.42; at y=100 the wall
			// sits at x ≈ 99 - 104/10.42 ≈ 89.
			float slope = (topLeft.y - botRight.y) / (topLeft.x - botRight.x);
			
			float distToFace = topLeft.x - transform.position.x;
			float height = topLeft.y - transform.position.y;
			// Inside the blender, crossing the wall pushes the droplet to wallX - width/3 and
			// flips a rightward dx at 40%; above y=202 it has cleared the rim and stops counting
			// as inside.
			if (distToFace - (width/3) < height * (1/slope)) {
				
				if (transform.position.y > 202) {
					blenderInside = false;
				} else {
					transform.position = new Vector3(-(height /slope - topLeft.x) - (width/3), transform.position.y, transform.position.z);
					if (dx > 0) {
						dx = dx * -0.4f;
					}
				}
			}
			
			
			// Droplets that sink below y=85 are parked at killHeight and removed.
			if (transform.position.y < 85) {
				transform.position = new Vector3(transform.position.x, Constants.killHeight, transform.position.z);
				dead = true;
			}
		} else {
			Vector2 topLeft = new Vector2(99, 204);
			Vector2 botRight = new Vector2(87, 79);
		
			float slope = (topLeft.y - botRight.y) / (topLeft.x - botRight.x);
		
			float distToFace = topLeft.x - transform.position.x;
			float height = topLeft.y - transform.position.y;
		
			// Outside, the same wall pushes droplets back to wallX + width/3, but only below
			// blenderHeight so they can still fall in over the rim.
			if (distToFace + (width/3) > height * (1/slope)) {
				if(transform.position.y < Constants.blenderHeight) {
					transform.position = new Vector3(-(height /slope - topLeft.x) + (width/3), transform.position.y, transform.position.z);
					if (dx < 0) {
						dx = dx * -0.4f;
					}
				}
			}
		}
		

		
		// Dead once the sprite is fully below the screen bottom.
		if (transform.position.y < 0 - height/2)
		{
			dead = true;
		}
	}
}
