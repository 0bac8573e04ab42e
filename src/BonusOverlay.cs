/*
 * Runs the end-of-level bonus screen. Start reads the combo and cash from the scene's
 * PlayViewController, computes a cash bonus, credits and saves it at once, and lowers ability
 * levels to 1. After a one-second delay, HandleEnterFrame counts comboVar up to comboMax, then
 * bonusVar and cashVar up by the bonus, and refreshes both text meshes every frame. A repeating
 * bloop plays during the count and is unscheduled when the count ends or the object is destroyed.
 * Depending on the level, Start may also schedule a rating dialog or an ad content request.
 */
using System;
using UnityEngine;

public class BonusOverlay : MonoBehaviour {
	
	public tk2dTextMesh comboText;
	public tk2dTextMesh bonusText;
	
	protected float comboMax;
	protected float comboVar;
	protected float bonusMax;
	protected float bonusVar;
	protected float cashOrig;
	protected float cashVar;
	protected bool readyToCount;
	
	void Start () {
		
		// Levels 10 and up take the rating path. The ad request is only considered below level 10,
		// for odd levels from 5 (5, 7 and 9) with ads enabled and the named timer check passing.
		if (GameManager.SharedManager().levelNum >= 10) {
		
			Galrovio.Util2.ScheduleOnce(()=>{
				// The dialog appears at most once per session through askedToRateAlready, and
				// never again once the Rate button has saved alreadyRated.
				if (SaveSystem.GetBool("alreadyRated", -1) == false && GameManager.SharedManager().askedToRateAlready == false) {
					
					GameManager.SharedManager().askedToRateAlready = true;
					
				string myMessage = "Love Stick Blender? Rate it five stars to support free updates!";
					string rateUrl = "market://details?id=com.alratra.stickblender";
					
					var dialog = AndroidDialog.Create("Congratulations!", myMessage, "Rate it", "No, Thanks");
					dialog.OnComplete += (result)=> {
						switch (result) {
							case AndroidDialogResult.YES:
								Debug.Log("Rate button pressed");
								Application.OpenURL(rateUrl);
								SaveSystem.SetBool("alreadyRated", true, -1);
								break;
							case AndroidDialogResult.NO:
								Debug.Log("Decline button pressed");
								break;
						} 
					};
				}
			},.3f);
		} else if (!GameManager.SharedManager().isNoAds && GameManager.SharedManager().levelNum >= 5 && (GameManager.SharedManager().levelNum % 2 == 1) && Galrovio.Util2.TimerCheckMin("_mainMenuAd", 2)) {
			
			Debug.Log("TRYING TO SHOW CHARTBOOST");
			Galrovio.Util2.ScheduleOnce(()=>{
				Upsight.sendContentRequest("bonus_screen", true, true, null);
			},.4f);
		}
		
		
		int levelNum = GameManager.SharedManager().levelNum;
		PlayViewController p = (PlayViewController)FindObjectOfType(typeof(PlayViewController));
		comboMax = p.comboMax;
		cashOrig = cashVar = p.theMoney;
		
		
		// Example: levelNum 3 and comboMax 10 give (30 + 30*4 + 70) * 12 = 2640. Ceil only matters
		// when comboMax is fractional.
		bonusMax = (Mathf.Ceil((( 30 + 30*(levelNum+1) + 7*comboMax)) * 12));
		
		if (levelNum == 2) {
			bonusMax += 100;
		}
		
		comboVar = 0;
		bonusVar = 0;
		
		ResetUpgrades();
		
		// The full bonus is added and saved before the count animation starts. The count below
		// only changes this component's own fields.
		GameManager.SharedManager().theMoney = cashOrig + bonusMax;
		GameManager.SharedManager().SaveVariables();
		
		
		Galrovio.Util2.ScheduleOnce(()=>{
			readyToCount = true;
		},1f);
		
		
		Galrovio.Util2.ScheduleOnce(()=>{
			Galrovio.SoundSystem.PlayEffect(Resources.Load("cheer") as AudioClip,1, 1, 0, 1, 0, false);
		}, .433f);
		
		// Repeats every 0.0625 * 2/3 ≈ 0.042 seconds until unscheduled.
		Galrovio.Util2.Schedule(PlayBloop, 0.0625f * 2f/3f, 1, Galrovio.GalrovioConstants.kRepeatForever, false, true);
		
	}
	
	/// <summary>
	/// Lowers each of the eight ability levels to 1 if it is above 1 and leaves the others
	/// unchanged. Start calls it before SaveVariables, so the reset is saved.
	/// </summary>
	void ResetUpgrades() {
		GameManager gm = GameManager.SharedManager();
		
		if (gm.abilityElectricityLevel > 1) {
			gm.abilityElectricityLevel = 1;
		}
		if (gm.abilityTurretLevel > 1) {
			gm.abilityTurretLevel = 1;
		}
		if (gm.abilityFanLevel > 1) {
			gm.abilityFanLevel = 1;
		}
		if (gm.abilityGlueLevel > 1) {
			gm.abilityGlueLevel = 1;
		}
		if (gm.abilityCatapultLevel > 1) {
			gm.abilityCatapultLevel = 1;
		}
		if (gm.abilityFistLevel > 1) {
			gm.abilityFistLevel = 1;
		}
		if (gm.abilityDoomLevel > 1) {
			gm.abilityDoomLevel = 1;
		}
		if (gm.abilityBlackholeLevel > 1) {
			gm.abilityBlackholeLevel = 1;
		}
	}
	
	void Update () {
		HandleEnterFrame(Time.deltaTime);
	}
	
	void RateReward () {
		

	}

	
	void PlayBloop() {
		Galrovio.SoundSystem.PlayEffect(Resources.Load("Menue_score_numbers_loop_fix") as AudioClip, .7f, 1, 0, 1, 0, false);
	}
	
	void HandleEnterFrame (float dt) {
		
		if (readyToCount == true) {
		
			if (comboVar < comboMax) {
				// Counts at half of comboMax per second, with a floor of 20 per second, so it
				// takes at most two seconds. For example, comboMax 10 counts at 20 per second and
				// finishes in 0.5 s.
				float scoreInterval = Mathf.Max(.5f * comboMax * dt, 20 * dt);
				
				comboVar += scoreInterval;
				if (comboVar > comboMax) {
					comboVar = comboMax;
				}
			} else if (bonusVar < bonusMax) {
				// A third of the bonus per second, so this phase takes about three seconds
				// whatever the bonus size. Overshoot is clamped below.
				bonusVar += .33f * bonusMax * dt;
				cashVar += .33f * bonusMax * dt;
				if (bonusVar > bonusMax) {
					bonusVar = bonusMax;
					cashVar = cashOrig + bonusMax;
					
					// Stops counting for good, then plays one last bloop after the repeat is
					// cancelled.
					readyToCount = false;
					Galrovio.Util2.Unschedule(PlayBloop);
					
					PlayBloop();
				}
			}
		
		}
		
		
		
		comboText.text = Math.Round(comboVar).ToString();
		// The "00000" format pads to five digits, so 2640 shows as $02640, while larger values
		// show all their digits.
		bonusText.text = "$" + Math.Round(bonusVar).ToString("00000");
		
		comboText.Commit();
		bonusText.Commit();
		
	}
	
	/// <summary>
	/// Cancels the repeating sound if the screen is left mid-count.
	/// </summary>
	void OnDestroy() {

		Galrovio.Util2.Unschedule(PlayBloop);
		
	}
	
	public void ContinueBtn () {
		
		Galrovio.Util2.TransitionScene("UpgradeScene");
		
	}
	
	public void MoreBtn () {
		// Requests "more_games" content, clears the notification badge and logs an analytics
		// event.
		Upsight.sendContentRequest("more_games", true, true, null);
		Galrovio.GlobalSystem.GetName<NotificationBadge>("NotificationBadge").Clear();
		
		GA.API.Design.NewEvent("ClickedMoreGames:BonusOverlay");
	}
}
