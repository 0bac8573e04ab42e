/*
 * While open, the menu pauses the game by setting Time.timeScale to 0 and fades the music low.
 * Resume restores both and destroys the menu. OnDestroy also restores the time scale, so leaving
 * through the menu button does not leave the next scene frozen.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour {
	
	void Start () {
		Galrovio.SoundSystem.FadeSoundTrack(1, Constants.musicLow, .3f);
		Time.timeScale = 0;
	}
	
	public void ResumeBtn () {
		Time.timeScale = 1;
		Destroy(gameObject);
		Galrovio.SoundSystem.FadeSoundTrack(1, Constants.musicHigh, .3f);
	}
	
	public void MenuBtn () {
		
		GameManager.SharedManager().startNewMusic = true;

		Galrovio.Util2.TransitionScene("MenuScene");
		
	}
	
	void OnDestroy () {
		Time.timeScale = 1;
	}
}
