/*
 * Instantiates a prefab on demand and optionally overrides its z and its x/y placement. Default
 * keeps the prefab's own position; the other modes compute x and y from the Util2 screen size.
 */
using UnityEngine;
using Galrovio;

[AddComponentMenu("My Components/CreateFunction")]
public class CreateFunction : MonoBehaviour 
{
	public GameObject targetPrefab;
	public bool adjustStartingZ = false;
	public float z = 0;
	public PositionType positionType = PositionType.Default;
	public float x = 0;
	public float y = 0;

	public void Create()
	{
		GameObject go = (GameObject) Instantiate(targetPrefab);
		// The z override runs first, and every later branch reuses the current z.
		if(adjustStartingZ) go.transform.position = new Vector3(go.GetX(), go.GetY(), z);

		if(positionType == PositionType.StagePercentage) 
		{
			// x and y are percentages: with a screen width of 960, x = 50 gives 480.
			go.transform.position = new Vector3(Util2.screenWidth * x/100, Util2.screenHeight * y/100, go.GetZ());
		}
		else if(positionType == PositionType.LowerLeft)
		{
			go.transform.position = new Vector3(x, y, go.GetZ());
		}
		else if(positionType == PositionType.LowerRight)
		{
			// For the right and upper corners, x and y are added to the screen edge, so negative
			// values move inward.
			go.transform.position = new Vector3(Util2.screenWidth + x, y, go.GetZ());
		}
		else if(positionType == PositionType.UpperLeft)
		{
			go.transform.position = new Vector3(x, Util2.screenHeight + y, go.GetZ());
		}
		else if(positionType == PositionType.UpperRight)
		{
			go.transform.position = new Vector3(Util2.screenWidth + x, Util2.screenHeight + y, go.GetZ());
		}
	}

	public enum PositionType
	{
		Default,
		StagePercentage,
		LowerLeft,
		LowerRight,
		UpperLeft,
		UpperRight
	}
}
