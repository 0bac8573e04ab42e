/*
 * Runs a chooser of abilities that pauses the game: Start sets Time.timeScale to 0, looks up the
 * scene's PlayViewController, and dims each listed toggle button whose ability is cooling down or
 * not yet bought. Each toggle fires SelectMe, which adds the button to selectedButtons or removes
 * it, then rebuilds the status line through RefreshMe and TextAdd. BackBtn and UseBtn both set the
 * time scale back to 1 and destroy the overlay. UseBtn first passes the selection, in the order it
 * was picked, to PlayViewController.ActivateAbility. Buttons are told apart only by their
 * GameObject names.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Galrovio;

public class AbilityOverlay : MonoBehaviour {

    public tk2dTextMesh statusText;
    public List<GameObject> buttonList;
    /// <summary>
    /// Holds the toggled-on button objects in the order they were picked; RefreshMe and
    /// ActivateAbilities both walk it in that order.
    /// </summary>
    List<GameObject> selectedButtons = new List<GameObject>();
    PlayViewController playScene;
    /// <summary>
    /// Count above which RefreshMe shows a different status text; Start raises it from 2 to 3 on
    /// screens at least as wide as iPhone5WidthRatio.
    /// </summary>
    int maxAbilities = 2;


	void Start () {
        // Cached for TimerCheckBtn; if no PlayViewController is found it stays null and no
        // cooldowns are shown.
        playScene = (PlayViewController)FindObjectOfType(typeof(PlayViewController));

        // Every button starts off, subscribed to SelectMe, with its object1 overlay hidden; the
        // level checks below turn object1 back on only for abilities not yet bought.
        foreach (GameObject btnObj in buttonList)
        {
            tk2dUIToggleButton toggleBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            toggleBtn.IsOn = false;
            toggleBtn.OnToggle += SelectMe;

            btnObj.properties().object1.SetActive(false);
        }

        GameManager gm = GameManager.SharedManager();

        tk2dUIToggleButton electricityBtn = null;
        tk2dUIToggleButton turretBtn = null;
        tk2dUIToggleButton fanBtn = null;
        tk2dUIToggleButton glueBtn = null;
        tk2dUIToggleButton catapultBtn = null;
        tk2dUIToggleButton fistBtn = null;
        tk2dUIToggleButton deathBtn = null;
        tk2dUIToggleButton blackholeBtn = null;
        // Names must match exactly; a button whose name matches none of these can still be
        // selected, but it gets no cooldown or level check here.
        foreach (GameObject btnObj in buttonList)
        {
            if (btnObj.name == "ElectricityBtn")
            {
                electricityBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
            if (btnObj.name == "TurretBtn")
            {
                turretBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
            if (btnObj.name == "FanBtn")
            {
                fanBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
            if (btnObj.name == "GlueBtn")
            {
                glueBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
            if (btnObj.name == "CatapultBtn")
            {
                catapultBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
            if (btnObj.name == "FistBtn")
            {
                fistBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
            if (btnObj.name == "DeathBtn")
            {
                deathBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
            if (btnObj.name == "BlackholeBtn")
            {
                blackholeBtn = btnObj.GetComponent<tk2dUIToggleButton>();
            }
        }

        // Runs before the level checks, so a locked ability that is also cooling down is dimmed by
        // both.
        TimerCheckBtn(electricityBtn, AbilityType.Electricity);
        TimerCheckBtn(turretBtn, AbilityType.Turret);
        TimerCheckBtn(fanBtn, AbilityType.Fan);
        TimerCheckBtn(glueBtn, AbilityType.Glue);
        TimerCheckBtn(catapultBtn, AbilityType.Catapult);
        TimerCheckBtn(fistBtn, AbilityType.Fist);
        TimerCheckBtn(deathBtn, AbilityType.Doom);
        TimerCheckBtn(blackholeBtn, AbilityType.Blackhole);          

        // Level 0 means the ability is not bought: the button is disabled, its object1 overlay is
        // shown and its brightness is set to 40/255.
        if (gm.abilityElectricityLevel < 1)
        {
            electricityBtn.SetEnabled(false);
            electricityBtn.properties().object1.SetActive(true);
            electricityBtn.SetBrightness(40f/255f);
        }
        if (gm.abilityTurretLevel < 1)
        {
            turretBtn.SetEnabled(false);
            turretBtn.properties().object1.SetActive(true);
            turretBtn.SetBrightness(40f/255f);
        }
        if (gm.abilityFanLevel < 1)
        {
            fanBtn.SetEnabled(false);
            fanBtn.properties().object1.SetActive(true);
            fanBtn.SetBrightness(40f/255f);
        }
        if (gm.abilityGlueLevel < 1)
        {
            glueBtn.SetEnabled(false);
            glueBtn.properties().object1.SetActive(true);
            glueBtn.SetBrightness(40f/255f);
        }
        if (gm.abilityCatapultLevel < 1)
        {
            catapultBtn.SetEnabled(false);
            catapultBtn.properties().object1.SetActive(true);
            catapultBtn.SetBrightness(40f / 255f);
        }
        if (gm.abilityFistLevel < 1)
        {
            fistBtn.SetEnabled(false);
            fistBtn.properties().object1.SetActive(true);
            fistBtn.SetBrightness(40f / 255f);
        }
        if (gm.abilityDoomLevel < 1)
        {
            deathBtn.SetEnabled(false);
            deathBtn.properties().object1.SetActive(true);
            deathBtn.SetBrightness(40f / 255f);
        }
        if (gm.abilityBlackholeLevel < 1)
        {
            blackholeBtn.SetEnabled(false);
            blackholeBtn.properties().object1.SetActive(true);
            blackholeBtn.SetBrightness(40f / 255f);
        }

        if (Util2.screenWidthRatio >= Util2.iPhone5WidthRatio)
        {
            maxAbilities = 3;
        }
        
        // Freezes game time while the overlay is open; both exit paths set it back to 1.
        Time.timeScale = 0;
	}

    void Update()
    {
        
    }

    /// <summary>
    /// Reads one ability's remaining cooldown from the dictionary owned by PlayViewController; when
    /// time is left, it shows the time on text1 and disables and dims the button.
    /// </summary>
    void TimerCheckBtn(tk2dUIToggleButton btn, AbilityType e)
    {
        Dictionary<AbilityType, float> cooldownDict = null;
        if (playScene != null)
        {
            cooldownDict = playScene.abilityCooldownDict;
        }
        else
        {
            return;
        }

        // Adds a zero entry for an ability with no cooldown yet, so the shared dictionary gains a
        // key for every ability checked.
        if (!cooldownDict.ContainsKey(e))
        {
            cooldownDict[e] = 0;
        }
        float timeLeft = cooldownDict[e];

        

        // Seconds round up, so 3.2 seconds left shows as "4s", and any time above 0 reads at least
        // "1s".
        if (timeLeft > 0)
        {
            btn.properties().text1.transform.gameObject.SetActive(true);
            btn.properties().text1.text = (Mathf.Ceil(timeLeft) + "s");
            btn.properties().text1.Commit();
            btn.SetEnabled(false);
            
            btn.SetBrightness(40f / 255f);
           
        }
        else
        {
            btn.properties().text1.transform.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// A button already in the list is removed and any other is appended; then the status text is
    /// rebuilt.
    /// </summary>
    private void SelectMe(tk2dUIToggleButton sender)
    {
        GameObject btnObj = sender.gameObject;

        if (selectedButtons.Contains(btnObj))
        {
            selectedButtons.Remove(btnObj);
        }
        else
        {
            selectedButtons.Add(btnObj);
        }

        RefreshMe();
    }

    /// <summary>
    /// Joins the display names in selection order, e.g. picking Turret then Fan gives "Gravity
    /// Turret + Typhoon Jet".
    /// </summary>
    void RefreshMe ()
    {
        string theString = string.Empty;
        foreach (GameObject selectedBtn in selectedButtons)
        {
            if (selectedBtn.name == "ElectricityBtn")
            {
                theString = TextAdd("Electricity Surge", theString);
            }
            if (selectedBtn.name == "TurretBtn")
            {
                theString = TextAdd("Gravity Turret", theString);
            }
            if (selectedBtn.name == "FanBtn")
            {
                theString = TextAdd("Typhoon Jet", theString);
            }
            if (selectedBtn.name == "GlueBtn")
            {
                theString = TextAdd("Emergency Repair", theString);
            }
            if (selectedBtn.name == "CatapultBtn")
            {
                theString = TextAdd("Stick Catapult", theString);
            }
            if (selectedBtn.name == "FistBtn")
            {
                theString = TextAdd("Fist Of God", theString);
            }
            if (selectedBtn.name == "DeathBtn")
            {
                theString = TextAdd("Doom Machine", theString);
            }
            if (selectedBtn.name == "BlackholeBtn")
            {
                theString = TextAdd("Black Hole Generator", theString);
            }
        }

        if (selectedButtons.Count == 0)
        {
            theString = "- Select any ability -";
        }
        // With maxAbilities at 2, a third pick replaces the joined names with this text; the list
        // still keeps every pick, and ActivateAbilities uses them all.
        if (selectedButtons.Count > maxAbilities)
        {
            theString = "A whole lot of pain";
        }

        statusText.text = theString;
        statusText.Commit();
    }

    /// <summary>
    /// Appends theString to baseString with " + " between them, except when baseString is empty, so
    /// the first name gets no leading separator.
    /// </summary>
    string TextAdd (string theString, string baseString) {
        string result = string.Copy(baseString);
        if (result != string.Empty)
        {
            result += " + ";
        }
        result += theString;

        return result;
    }

    /// <summary>
    /// Activates each selected ability in selection order, then adds the combo feedback when more
    /// than one was picked.
    /// </summary>
    void ActivateAbilities() {
        PlayViewController scene = (PlayViewController)FindObjectOfType(typeof(PlayViewController));

        foreach (GameObject selectedBtn in selectedButtons)
        {
            // Stays default(AbilityType) when the button name matches none of the cases below.
            AbilityType selectedAbility = default(AbilityType);
            if (selectedBtn.name == "ElectricityBtn")
            {
                selectedAbility = AbilityType.Electricity;
            }
            if (selectedBtn.name == "TurretBtn")
            {
                selectedAbility = AbilityType.Turret;
            }
            if (selectedBtn.name == "FanBtn")
            {
                selectedAbility = AbilityType.Fan;
            }
            if (selectedBtn.name == "GlueBtn")
            {
                selectedAbility = AbilityType.Glue;
            }
            if (selectedBtn.name == "CatapultBtn")
            {
                selectedAbility = AbilityType.Catapult;
            }
            if (selectedBtn.name == "FistBtn")
            {
                selectedAbility = AbilityType.Fist;
            }
            if (selectedBtn.name == "DeathBtn")
            {
                selectedAbility = AbilityType.Doom;
            }
            if (selectedBtn.name == "BlackholeBtn")
            {
                selectedAbility = AbilityType.Blackhole;
            }

            scene.ActivateAbility(selectedAbility);
        }
        if (selectedButtons.Count > 1)
        {
            scene.SetupFeedbackText("Ability Combo!");
        }
    }

    void BackBtn()
    {
        Time.timeScale = 1;
        Destroy(this.gameObject);
    }

	/// <summary>
	/// The time scale is restored before the abilities are activated and before the overlay
	/// destroys itself.
	/// </summary>
	void UseBtn()
	{
        Time.timeScale = 1;
        ActivateAbilities();
        Destroy(this.gameObject);
	}
}
