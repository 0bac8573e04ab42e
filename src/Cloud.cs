/*
 * Background cloud that drifts horizontally at dx units per second and wraps around the screen.
 * Its sprite is picked at random on Awake from names built as "Cloud000" plus a number from
 * Math2.IntegerBetween(1, 9).
 */
using UnityEngine;
using Galrovio;

public class Cloud : MonoBehaviour
{
	[HideInInspector] public float dx;
	
	private tk2dSprite sprite;
	
	void Awake ()
	{
		int cloudImageNumber = Math2.IntegerBetween(1, 9);
		sprite = GetComponent<tk2dSprite>();
		sprite.SetSprite("Cloud000" + cloudImageNumber);
	}
	
	void Start ()
	{

	}
	
	void Update ()
	{
	}
	
	public void HandleEnterFrame (float dt)
	{
		transform.position = new Vector3(transform.position.x + dx * dt,
											transform.position.y,
											transform.position.z);
		
		// When the left edge passes screenWidth, the cloud is placed so its right edge sits at 0,
		// re-entering from the left; the next test handles the leftward case symmetrically.
		if (transform.position.x - sprite.GetBounds().size.x/2 > Util2.screenWidth)
		{
			transform.position = new Vector3(0 - sprite.GetBounds().size.x/2,
												transform.position.y,
												transform.position.z);
		}
		
		if (transform.position.x + sprite.GetBounds().size.x/2 < 0)
		{
			transform.position = new Vector3(Util2.screenWidth + sprite.GetBounds().size.x/2,
												transform.position.y,
												transform.position.z);
		}
	}
}
