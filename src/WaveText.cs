/*
 * Holds the text mesh that the WaveText prefab builder assigns.
 */
using UnityEngine;

public class WaveText : MonoBehaviour {
	
	public tk2dTextMesh textMesh;
}
