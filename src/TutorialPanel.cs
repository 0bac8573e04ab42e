/*
 * Animates a panel that starts parked just above the top of the screen. DropMe lets it fall under
 * gravity to rest at y 175, and RetractMe raises it at a constant speed until it is parked again.
 * dead is true while the panel is parked, retracting or not yet dropped.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour {
	
    public bool dead { get; private set; }

	
	protected bool isDropping;
	protected float dy;
	/// <summary>
	/// Starts true, so nothing moves until DropMe or RetractMe clears it.
	/// </summary>
	protected bool isStopped = true;
	
	void Start () {
		transform.position = new Vector3(transform.position.x, Galrovio.Util2.screenHeight + 5, transform.position.z);
		dead = true;
	}
	
	void Update () {
		HandleEnterFrame(Time.deltaTime);
	}
	
	public void DropMe () {
		isDropping = true;
		isStopped = false;
		dy = 0;
		dead = false;
	}
	
	public void RetractMe () {
		isDropping = false;
		isStopped = false;
		dead = true;
	}
	
	void HandleEnterFrame (float dt) {

		
		// Any position below 175 snaps to 175 and stops motion. A falling panel is first clamped
		// to 173 below, then snapped to 175 and stopped on the next frame.
		if (transform.position.y < 175) {
			transform.position = new Vector3(transform.position.x, 175, transform.position.z);
			isStopped = true;
		}
		
		
		if (!isStopped && isDropping) {
			transform.position = new Vector3(transform.position.x, transform.position.y + dy * dt, transform.position.z);
			// Position is updated before dy, so the first frame after DropMe does not move. After
			// that, dy loses 900 per second, accelerating the fall.
			dy -= 900 * dt;
			
			if (transform.position.y < 173) {
				transform.position = new Vector3(transform.position.x, 173, transform.position.z);
			}
		} else if (!isStopped && !isDropping) {
			// Retracting rises at 400 units per second until it reaches screenHeight + 5, where it
			// is clamped and stops.
			transform.position = new Vector3(transform.position.x, transform.position.y + 400 * dt, transform.position.z);
			
			if (transform.position.y >= Galrovio.Util2.screenHeight + 5) {
				transform.position = new Vector3(transform.position.x, Galrovio.Util2.screenHeight + 5, transform.position.z);
				isStopped = true;
			}
			
		}
		
	}
}
