/*
 * Holds a text mesh reference; Start and Update do nothing.
 */
using UnityEngine;

public class FeedbackText : MonoBehaviour {
	
	public tk2dTextMesh theText;
	
	void Start () {
		
		
		
	}
	
	void Update () {
		
	}
}
