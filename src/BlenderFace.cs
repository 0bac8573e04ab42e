/*
 * Swaps the tk2dSprite on this object among four named frames so the blender shows a normal, sad,
 * happy or angry face.
 */
using UnityEngine;

public class BlenderFace : MonoBehaviour
{
	const string BlenderFaceNormal = "BlenderFace0001";
	const string BlenderFaceSad = "BlenderFace0002";
	const string BlenderFaceHappy = "BlenderFace0003";
	const string BlenderFaceAngry = "BlenderFace0004";
	
	/// <summary>
	/// Fetched lazily by whichever face method runs first, then cached and reused by all four.
	/// </summary>
	tk2dSprite sprite;
	
	public void GoToAngryFace ()
	{
		if (sprite == null)
		{
			sprite = GetComponent<tk2dSprite>();
		}
		
		sprite.SetSprite(BlenderFaceAngry);
	}
	
	public void GoToHappyFace ()
	{
		if (sprite == null)
		{
			sprite = GetComponent<tk2dSprite>();
		}
		
		sprite.SetSprite(BlenderFaceHappy);
	}
	
	public void GoToNormalFace ()
	{
		if (sprite == null)
		{
			sprite = GetComponent<tk2dSprite>();
		}
		
		sprite.SetSprite(BlenderFaceNormal);
	}
	
	public void GoToSadFace ()
	{
		if (sprite == null)
		{
			sprite = GetComponent<tk2dSprite>();
		}
		
		sprite.SetSprite(BlenderFaceSad);
	}
}
