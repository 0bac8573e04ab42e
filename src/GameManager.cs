/*
 * Process-wide game state reached through SharedManager: money, hp, level, per-ability levels and
 * lifetime stats. LoadVariables and SaveVariables move the same set of fields to and from
 * SaveSystem under keys equal to the field names. ResetVariables zeroes progress and saves
 * immediately. savingDisabled blocks only the full SaveVariables; LoadVariables clears it.
 */
using UnityEngine;
using Galrovio;

public class GameManager
{
	private static GameManager _sharedManager;
	
	//Main Variables
	public float theMoney = 0, theHp = 0;
	public int levelNum;
	
	//Abilities
	public int abilityElectricityLevel,
				abilityTurretLevel;
	public int abilityFistLevel,
				abilityGlueLevel,
				abilityNukeLevel,
				abilityCatapultLevel,
				abilityFanLevel,
				abilityBlackholeLevel,
				abilityDoomLevel,
				abilityMoneyLevel;
	
	/// <summary>
	/// Counts eight abilities with level above zero; nuke and money levels are not counted, so the
	/// result runs 0 to 8.
	/// </summary>
	public int abilitiesUnlocked {
		get {
			int temp = 0;
			if (abilityBlackholeLevel > 0) {
				temp += 1;
			}
			if (abilityDoomLevel > 0) {
				temp += 1;
			}
			if (abilityFistLevel > 0) {
				temp += 1;
			}
			if (abilityCatapultLevel > 0) {
				temp += 1;
			}
			if (abilityGlueLevel > 0) {
				temp += 1;
			}
			if (abilityFanLevel > 0) {
				temp += 1;
			}
			if (abilityTurretLevel > 0) {
				temp += 1;
			}
			if (abilityElectricityLevel > 0) {
				temp += 1;
			}
			return temp;
		}
	}
	
	//Stats
	public bool isNoAds;
	public int lastSeenItem;	
	public int allTimeKilled;
	public int numberTimesLoaded;
	public int numVictoryTrophies;
	
	public bool startNewMusic = true;
	
	public bool savingDisabled = false;
	
	public bool askedToRateAlready = false;
	
	/// <summary>
	/// Created on first call and shared afterward; the class keeps no other instances.
	/// </summary>
	public static GameManager SharedManager()
	{
		if(_sharedManager == null)
		{
		    _sharedManager = new GameManager();
		}
		return _sharedManager;
	}
	
	public void LoadVariables ()
	{
		savingDisabled = false;
		
		theHp = SaveSystem.GetFloat("theHp", -1);
		theMoney = SaveSystem.GetFloat("theMoney", -1);
		levelNum = SaveSystem.GetInt("levelNum", -1);
		lastSeenItem = SaveSystem.GetInt("lastSeenItem", -1);
		
		abilityElectricityLevel = SaveSystem.GetInt("abilityElectricityLevel", -1);
		abilityTurretLevel = SaveSystem.GetInt("abilityTurretLevel", -1);
		abilityFistLevel = SaveSystem.GetInt("abilityFistLevel", -1);
		abilityBlackholeLevel = SaveSystem.GetInt("abilityBlackholeLevel", -1);
		abilityGlueLevel = SaveSystem.GetInt("abilityGlueLevel", -1);
		abilityNukeLevel = SaveSystem.GetInt("abilityNukeLevel", -1);
		abilityCatapultLevel = SaveSystem.GetInt("abilityCatapultLevel", -1);
		abilityDoomLevel = SaveSystem.GetInt("abilityDoomLevel", -1);
		abilityFanLevel = SaveSystem.GetInt("abilityFanLevel", -1);
		abilityMoneyLevel = SaveSystem.GetInt("abilityMoneyLevel", -1);
		numVictoryTrophies = SaveSystem.GetInt("numVictoryTrophies", -1);
		
		isNoAds = SaveSystem.GetBool("isNoAds", -1);
		
		allTimeKilled = SaveSystem.GetInt("allTimeKilled", -1);
	}
	
	/// <summary>
	/// Writes the one key without calling SaveSystem.Save, unlike SaveVariables; SaveNoAds below
	/// does the same.
	/// </summary>
	public void SaveLastSeen ()
	{
		SaveSystem.SetInt("lastSeenItem", lastSeenItem, -1);
	}
	
	public void SaveNoAds ()
	{
		SaveSystem.SetBool("isNoAds", isNoAds, -1);
	}
	
	public void SaveVariables ()
	{
		if (savingDisabled)
		{
			return;
		}
		
		SaveSystem.SetFloat("theHp", theHp, -1);
		SaveSystem.SetFloat("theMoney", theMoney, -1);
		SaveSystem.SetInt("levelNum", levelNum, -1);
		SaveSystem.SetInt("lastSeenItem", lastSeenItem, -1);
		
		SaveSystem.SetInt("abilityElectricityLevel", abilityElectricityLevel, -1);
		SaveSystem.SetInt("abilityTurretLevel", abilityTurretLevel, -1);
		SaveSystem.SetInt("abilityFistLevel", abilityFistLevel, -1);
		SaveSystem.SetInt("abilityBlackholeLevel", abilityBlackholeLevel, -1);
		SaveSystem.SetInt("abilityGlueLevel", abilityGlueLevel, -1);
		SaveSystem.SetInt("abilityNukeLevel", abilityNukeLevel, -1);
		SaveSystem.SetInt("abilityCatapultLevel", abilityCatapultLevel, -1);
		SaveSystem.SetInt("abilityDoomLevel", abilityDoomLevel, -1);
		SaveSystem.SetInt("abilityFanLevel", abilityFanLevel, -1);
		SaveSystem.SetInt("abilityMoneyLevel", abilityMoneyLevel, -1);
		
		SaveSystem.SetInt("numVictoryTrophies", numVictoryTrophies, -1);
		
		SaveSystem.SetBool("isNoAds", isNoAds, -1);
		
		SaveSystem.SetInt("allTimeKilled", allTimeKilled, -1);
		
		SaveSystem.Save();
	}
	
	/// <summary>
	/// numVictoryTrophies and isNoAds keep their values through a reset, and the SaveVariables call
	/// is skipped if savingDisabled is set.
	/// </summary>
	public void ResetVariables ()
	{
		theHp = 0;
		theMoney = 0;
		levelNum = 0;
		lastSeenItem = 0;
		
		abilityElectricityLevel = 0;
		abilityTurretLevel = 0;
		abilityFistLevel = 0;
		abilityGlueLevel = 0;
		abilityNukeLevel = 0;
		abilityCatapultLevel = 0;
		abilityBlackholeLevel = 0;
		abilityDoomLevel = 0;
		abilityFanLevel = 0;
		abilityMoneyLevel = 0;
		
		allTimeKilled = 0;
		
		SaveVariables();
	}
}
