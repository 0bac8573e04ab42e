/*
 * Keeps this object positioned at an anchor point of a target sprite, plus an offset. In the
 * editor it repositions every frame so changes show live; while playing it positions once in Start
 * and once more on the first Update.
 */
using UnityEngine;

[AddComponentMenu("My Components/AttachToSprite")]
[ExecuteInEditMode()]
public class AttachToSprite : MonoBehaviour 
{
	public tk2dBaseSprite targetSprite;
	public Anchor anchor;
	public float xOffset;
	public float yOffset;

	private bool initialized = false;

	void Start() 
	{
		AdjustPosition();
	}

	void Update()
	{
		// While loading a level, this also counts as playing, so edit-mode tracking does not run
		// then.
		if(Application.isPlaying || Application.isLoadingLevel)
		{
			if(!initialized)
			{
				initialized = true;
				AdjustPosition();
			}
		}
		else
		{
			AdjustPosition();
		}
	}


	private void AdjustPosition()
	{
		// With no target the object stays where it is.
		if(targetSprite == null) return;

		Mesh theMesh = targetSprite.GetComponent<MeshFilter>().sharedMesh;

		// The mesh bounds are local, so adding the sprite's world position gives the world centre;
		// z is dropped because only x and y are used.
		Vector3 spriteCenter = new Vector3(theMesh.bounds.center.x + targetSprite.transform.position.x, theMesh.bounds.center.y + targetSprite.transform.position.y, 0);
		Vector3 spriteSize = targetSprite.GetBounds().size;

		// For a sliced sprite, its dimensions replace the bounds size.
		if(targetSprite is tk2dSlicedSprite)
		{
			spriteSize = new Vector3 (((tk2dSlicedSprite) targetSprite).dimensions.x, ((tk2dSlicedSprite) targetSprite).dimensions.y, 0);
		}
		
		// Example: centre (10, 5) and size (4, 2) give left 8, right 12, down 4, up 6, so
		// LowerLeft lands on (8, 4) before offsets.
		float left = spriteCenter.x - spriteSize.x / 2;
		float right = spriteCenter.x + spriteSize.x / 2;
		float middleX = spriteCenter.x;
		
		float up = spriteCenter.y + spriteSize.y / 2;
		float down = spriteCenter.y - spriteSize.y / 2;
		float middleY = spriteCenter.y;

		Vector3 curPosition = gameObject.transform.position;
		Vector3 newPosition = Vector3.zero;

		switch(anchor)
		{
		case Anchor.Center:
			newPosition = new Vector3(middleX, middleY, curPosition.z);
			break;
		case Anchor.CenterLeft:
			newPosition = new Vector3(left, middleY, curPosition.z);
			break;
		case Anchor.CenterRight:
			newPosition = new Vector3(right, middleY, curPosition.z);
			break;
		case Anchor.LowerLeft:
			newPosition = new Vector3(left, down, curPosition.z);
			break;
		case Anchor.LowerRight:
			newPosition = new Vector3(right, down, curPosition.z);
			break;
		case Anchor.LowerCenter:
			newPosition = new Vector3(middleX, down, curPosition.z);
			break;
		case Anchor.UpperLeft:
			newPosition = new Vector3(left, up, curPosition.z);
			break;
		case Anchor.UpperRight:
			newPosition = new Vector3(right, up, curPosition.z);
			break;
		case Anchor.UpperCenter:
			newPosition = new Vector3(middleX, up, curPosition.z);
			break;
		}

		// The offsets are added after the anchor is chosen, and the object's own z is kept.
		newPosition = new Vector3(newPosition.x + xOffset, newPosition.y + yOffset, newPosition.z);
		gameObject.transform.position = newPosition;
	}

	public enum Anchor
	{
		UpperLeft,
		UpperRight,
		UpperCenter,
		Center,
		CenterLeft,
		CenterRight,
		LowerLeft,
		LowerRight,
		LowerCenter,
	}
}
