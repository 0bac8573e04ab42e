/*
 * Shows the goal message, using the shorter wording when the screen width ratio is below the named
 * reference ratio. Continue advances the scene's PlayViewController to its next checkpoint and
 * removes the overlay.
 */
using UnityEngine;

public class InstructionOverlay : MonoBehaviour {
	
	public tk2dTextMesh goalText;
	
	void Start () {
		
		if (Galrovio.Util2.screenWidthRatio < Galrovio.Util2.iPhone4WidthRatio) {
			goalText.text = "Kill all stick figures to win!";
		} else {
			goalText.text = "Wipe out all stick figures to win!";
		}
		
		goalText.Commit();
		
	}
	
	public void ContinueBtn () {
		
		PlayViewController p = (PlayViewController)FindObjectOfType(typeof(PlayViewController));
		p.NextCheckpoint();
		
		Destroy(gameObject);
		
	}
}
