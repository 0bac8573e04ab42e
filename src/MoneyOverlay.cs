/*
 * Credits in-game money. BuyButton1 grants a free 1000 once its named timer has run out, and
 * transactionComplete maps a purchase identifier to a package amount and logs a revenue event.
 * Both add to the shared money through BuyCurrency, which saves immediately.
 */
using UnityEngine;

public class MoneyOverlay : MonoBehaviour {
	
	public tk2dTextMesh text15000;
	public tk2dTextMesh text75000;
	public tk2dTextMesh text200000;
	public tk2dTextMesh text500000;
	
	public tk2dTextMesh bottomText;
	
	void Start () {
		
	}
	
	void BuyButton1 () {
		if (Galrovio.TimerSystem.TimeLeftInHour("_freeMoney1000") <= 0) {

			
			// The timer is restarted with 22 before crediting, so taps before it runs out fall to
			// the else branch and grant nothing.
			Galrovio.TimerSystem.SetupTimerInHour("_freeMoney1000", 22);
			int hourCeiling = Mathf.CeilToInt((float)Galrovio.TimerSystem.TimeLeftInHour("_freeMoney1000"));
			
			
			Galrovio.SoundSystem.PlayEffect(Resources.Load("CashRegister_01") as AudioClip,1, 1, 0, 1, 0, false);
			BuyCurrency(1000);
			
			GA.API.Design.NewEvent("ReceivedFree1000");
			
		} else {
			int hourCeiling = Mathf.CeilToInt((float)Galrovio.TimerSystem.TimeLeftInHour("_freeMoney1000"));
			
		}
	}
	
	void BuyCurrency (int amount) {
		GameManager.SharedManager ().theMoney += amount;
		GameManager.SharedManager ().SaveVariables ();
	}
	
	void transactionComplete (string identifier) {
		// Any completed transaction turns ads off and plays the cash sound, even if its identifier
		// matches no package; only a matched identifier credits money.
		GameManager.SharedManager().isNoAds = true;
		
		// Each package accepts two identifiers that credit the same amount.
		if (identifier == "15000_package1" || identifier == "15000_package2") {
			BuyCurrency(15000);
			GA.API.Business.NewEvent("15000_package", "USD", 2);
			
		} else if (identifier == "75000_package" || identifier == "75000_package2") {
			BuyCurrency(75000);
			GA.API.Business.NewEvent("75000_package", "USD", 8);
			
		}
		else if (identifier == "200000_package" || identifier == "200000_package2") {
			BuyCurrency(200000);
			GA.API.Business.NewEvent("200000_package", "USD", 20);
			
		} else if (identifier == "500000_package" || identifier == "500000_package2") {
			BuyCurrency(500000);
			GA.API.Business.NewEvent("500000_package", "USD", 30);
			
		}
		
	
		Galrovio.SoundSystem.PlayEffect(Resources.Load("CashRegister_01") as AudioClip,1, 1, 0, 1, 0, false);
	}
	
	void BuyButton2 () {
		
	}
	
	void BuyButton3 () {
		
	}
	
	void BuyButton4 () {
		
	}	
	
	void BuyButton5 () {
		
	}
	
	void OnDestroy () {

	}
	
}
