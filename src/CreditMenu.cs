/*
 * Each A, B or C button press appends its letter to passwordVar, then compares the whole string
 * with secretKey, ignoring case. On a match the shared state gets 500000 more money and ads turned
 * off. The change is saved, a cash sound plays and an analytics event is logged.
 */
using System;
using UnityEngine;

public class CreditMenu : MonoBehaviour {
	
	private string secretKey = "AABCACBA"; //A, B, C
	private string passwordVar = string.Empty;
		
	public void A () {
		passwordVar = passwordVar + "A";
		passwordCheck();
	}
	
	public void B () {
		passwordVar = passwordVar + "B";
		passwordCheck();
	}
	
	public void C () {
		passwordVar = passwordVar + "C";
		passwordCheck();
	}
	
	private void passwordCheck () {
		if (string.IsNullOrEmpty(this.secretKey)) {
			return;
		}
		
		if (this.secretKey.ToLower() == this.passwordVar.ToLower()) {
			UnityEngine.Debug.Log("Secret Menu Activated - Free $500000");
			GameManager.SharedManager ().theMoney += 500000;
			GameManager.SharedManager ().isNoAds = true;
			GameManager.SharedManager ().SaveVariables ();
			Galrovio.SoundSystem.PlayEffect(Resources.Load("CashRegister_01") as AudioClip,1, 1, 0, 1, 0, false);
			
			GA.API.Design.NewEvent("UsedSecretMenu");
		}
		
	}

	
	
}
