/*
 * Runs the shop screen where abilities are unlocked and boosted and victory trophies are bought.
 * Start copies a template into one scrolling item per entry and stores each ability in
 * properties().type1. RefreshUpgradeText then copies the levels from GameManager into int1, marks
 * level-locked items in bool1 and sets itemPrice for the item in view. BuyBtn spends GameManager
 * money at that itemPrice, raises the matching level and refreshes the screen. The money label is
 * redrawn every frame. The item scrolled to is kept in GameManager.lastSeenItem and saved before
 * the screen leaves for the play or menu scene.
 */
using UnityEngine;
using System;
using Galrovio;

public class UpgradeScene : MonoBehaviour {

    public tk2dTextMesh moneyText;
    public tk2dTextMesh priceText;
    public tk2dSprite checkmarkIcon;

    /// <summary>
    /// Price given to a fully boosted item; BuyItem buys only when the money is at least this much.
    /// </summary>
    const int unbuyablePrice = 99999999;

    public ScrollingItems theScrollingItems;
    public GameObject upgradeItemExample;

    public tk2dUIUpDownButton leftBtn;
    public tk2dUIUpDownButton rightBtn;
    public tk2dUIUpDownButton buyBtn;

    public tk2dSprite lockIcon;
    public tk2dSprite arrowIcon;

    string upgradeVarString;
    private int _itemPrice = 0;
    /// <summary>
    /// Setting the price also rewrites and commits priceText as "$" plus the number, so every
    /// assignment below updates the label.
    /// </summary>
    public int itemPrice {
        get { return _itemPrice;}
        set { 
            _itemPrice = value;
            priceText.text = "$"+_itemPrice;
            priceText.Commit();
        }
	}


    void Start() {

        GlobalSystem.GetName<GameObject>("MoneyButton").SetActive(false);

        SoundSystem.FadeSoundTrack(1, Constants.musicLow, 0.3f);

        // Loads saved values before any level, money or lastSeenItem is read below.
        GameManager.SharedManager().LoadVariables();

        // The ninth item, the trophy, is listed only once abilitiesUnlocked reaches 8.
        int itemNumber = 8;
        if (GameManager.SharedManager().abilitiesUnlocked >= 8)
        {
            itemNumber = 9;
        }
        
        for (int i = 0; i < itemNumber; i ++ )
        {
            GameObject itemObj = (GameObject)Instantiate(upgradeItemExample);
            tk2dTextMesh titleText = itemObj.properties().text1;
            tk2dTextMesh descriptionText = itemObj.properties().text2;
            tk2dSprite itemSprite = itemObj.properties().sprite1;

            if (i == 0)
            {
                titleText.text = "Electricity Surge";
                descriptionText.text = "Kill enemies that get too close.";
                itemSprite.SetSprite("Upgrade-Electricity");
                itemObj.properties().type1 = (int)AbilityType.Electricity;
            }
            else if (i == 1)
            {
                titleText.text = "Gravity Turret";
                descriptionText.text = "Suck up waves of enemies.";
                itemSprite.SetSprite("Upgrade-Turret");
                itemObj.properties().type1 = (int)AbilityType.Turret;
                // Some sprites are moved 4 units below the template's position.
                itemSprite.transform.position = new Vector3(itemSprite.GetX(), itemSprite.GetY() - 4, itemSprite.GetZ());
            }
            else if (i == 2)
            {
                titleText.text = "Typhoon Jet";
                descriptionText.text = "Unleash a strong typhoon.";
                itemSprite.SetSprite("Upgrade-Fan");
                itemObj.properties().type1 = (int)AbilityType.Fan;
            }
            else if (i == 3)
            {
                titleText.text = "Emergency Repair";
                descriptionText.text = "Gives you a fix when you need it most.";
                itemSprite.SetSprite("Upgrade-Glue");
                itemObj.properties().type1 = (int)AbilityType.Glue;
            }
            else if (i == 4)
            {
                titleText.text = "Stick Barrage";
                descriptionText.text = "Launch a barrage of captured sticks.";
                itemSprite.SetSprite("Upgrade-Catapult");
                itemObj.properties().type1 = (int)AbilityType.Catapult;
                itemSprite.transform.position = new Vector3(itemSprite.GetX(), itemSprite.GetY() - 4, itemSprite.GetZ());
            }
            else if (i == 5)
            {
                titleText.text = "Fist Of God";
                descriptionText.text = "Rain down a flurry of punches.";
                itemSprite.SetSprite("Upgrade-Fist");
                itemObj.properties().type1 = (int)AbilityType.Fist;
            }
            else if (i == 6)
            {
                titleText.text = "Doom Machine";
                descriptionText.text = "Unleash pulses of death and destruction.";
                itemSprite.SetSprite("Upgrade-Death");
                itemObj.properties().type1 = (int)AbilityType.Doom;
                itemSprite.transform.position = new Vector3(itemSprite.GetX(), itemSprite.GetY() - 4, itemSprite.GetZ());
            }
            else if (i == 7)
            {
                titleText.text = "Black Hole Generator";
                descriptionText.text = "Pull all enemies into your blender.";
                itemSprite.SetSprite("Upgrade-Blackhole");
                itemObj.properties().type1 = (int)AbilityType.Blackhole;
                itemSprite.transform.position = new Vector3(itemSprite.GetX(), itemSprite.GetY() - 4, itemSprite.GetZ());
            }
            else if (i == 8)
            {
                titleText.text = "Victory Trophy";
                descriptionText.text = "Spend and compete in global leaderboards.";
                itemSprite.SetSprite("Upgrade-Cash");
                itemObj.properties().type1 = (int)AbilityType.Trophy;
                itemSprite.transform.position = new Vector3(itemSprite.GetX(), itemSprite.GetY() - 4, itemSprite.GetZ());
            }

            titleText.Commit();
            descriptionText.Commit();
            theScrollingItems.AddItem(itemObj);
        }

        // The template is destroyed only after all the copies are made, so it does not remain on
        // screen beside them.
        Destroy(upgradeItemExample);


        // Scrolls back to the index that OnScrollingItemsChanged stored last time.
        theScrollingItems.MoveToItem(GameManager.SharedManager().lastSeenItem, false, 0);

        RefreshUpgradeText();
        RefreshButtons();
        // Draws the money label at once instead of waiting for the first Update.
        HandleEnterFrame(0);
    }

    void Update() {
        HandleEnterFrame(Time.deltaTime);
    }
  

	/// <summary>
	/// Both arrows start at 0.921 opacity, and the one at an end of the list drops to 0.47; on item
	/// 0 the left arrow is dimmed, and with a single item both are.
	/// </summary>
	void RefreshButtons() {
        leftBtn.SetOpacity(0.921f);
        rightBtn.SetOpacity(0.921f);

        if (theScrollingItems.itemNum >= (theScrollingItems.itemArray.Count - 1))
        {
            rightBtn.SetOpacity(0.47f);
        }
        if (theScrollingItems.itemNum <= 0)
        {
            leftBtn.SetOpacity(0.47f);
        }
    }

    /// <summary>
    /// Fires on each scroll; reprices the new current item, updates the arrows and remembers its
    /// index for NextBtn and MenuBtn to save.
    /// </summary>
    void OnScrollingItemsChanged (ScrollingItems sender) {
        RefreshUpgradeText();
        RefreshButtons();
        GameManager.SharedManager().lastSeenItem = sender.itemNum;
    }

    /// <summary>
    /// Refreshes every item, not only the current one: copies its level into int1, rewrites its
    /// texts and sets bool1 when the player's levelNum is below the ability's unlock level.
    /// </summary>
    void RefreshScrollingItems()
    {
        bool timeToUnlock = false;

        // first, refresh levels
        for (int i = 0; i < theScrollingItems.itemArray.Count; i++ )
        {
            GameManager gm = GameManager.SharedManager();
            GameObject upgradeItemObj = theScrollingItems.itemArray[i];
            
            tk2dTextMesh titleText = upgradeItemObj.properties().text1;
            tk2dTextMesh descriptionText = upgradeItemObj.properties().text2;

            AbilityType ability = (AbilityType)upgradeItemObj.properties().type1;


            if (ability == AbilityType.Electricity)
            {
                upgradeItemObj.properties().int1 = gm.abilityElectricityLevel;
            }
            if (ability == AbilityType.Turret)
            {
                upgradeItemObj.properties().int1 = gm.abilityTurretLevel;
            }
            if (ability == AbilityType.Fan)
            {
                upgradeItemObj.properties().int1 = gm.abilityFanLevel;
            }
            if (ability == AbilityType.Glue)
            {
                upgradeItemObj.properties().int1 = gm.abilityGlueLevel;
            }
            if (ability == AbilityType.Catapult)
            {
                upgradeItemObj.properties().int1 = gm.abilityCatapultLevel;
            }
            if (ability == AbilityType.Fist)
            {
                upgradeItemObj.properties().int1 = gm.abilityFistLevel;
            }
            if (ability == AbilityType.Doom)
            {
                upgradeItemObj.properties().int1 = gm.abilityDoomLevel;
            }
            if (ability == AbilityType.Blackhole)
            {
                upgradeItemObj.properties().int1 = gm.abilityBlackholeLevel;
            }
            if (ability == AbilityType.Trophy)
            {
                upgradeItemObj.properties().int1 = gm.numVictoryTrophies;
                if (gm.numVictoryTrophies <= 0)
                {
                    titleText.text = "Victory Trophies";
                }
                else
                {
                    titleText.text = "Victory Trophies x" + gm.numVictoryTrophies;
                }
            }
            
            // Levels above 5 count as 5 in the text, so the reduction shown stops at 50%; level 3
            // reads "Reduce ability cooldown by 30%."
            int iLevel = upgradeItemObj.properties().int1;
            if (iLevel > 5)
            {
                iLevel = 5;
            }

            if (iLevel >= 1 && ability != AbilityType.Trophy )
            {
                descriptionText.text = "Reduce ability cooldown by " + (10 * iLevel) + "%."; 
            }
            

            // The lock flag and the object1 overlay are reset on each refresh, so an item unlocked
            // since the last call loses its locked state.
            upgradeItemObj.properties().object1.SetActive(false);
            upgradeItemObj.properties().bool1 = false;

            // Keeps 999 for abilities with no level gate; only Glue, Catapult, Fist, Doom and
            // Blackhole are checked, at levelNum 5, 10, 15, 20 and 25.
            int unlockLevel = 999;

            
            if (ability == AbilityType.Glue)
            {
                unlockLevel = 5;
                if (GameManager.SharedManager().levelNum < unlockLevel)
                {
                    disableUpgradeItem(upgradeItemObj);
                }
            }
            if (ability == AbilityType.Catapult)
            {
                unlockLevel = 10;
                if (GameManager.SharedManager().levelNum < unlockLevel)
                {
                    disableUpgradeItem(upgradeItemObj);
                }
            }
            if (ability == AbilityType.Fist)
            {
                unlockLevel = 15;
                if (GameManager.SharedManager().levelNum < unlockLevel)
                {
                    disableUpgradeItem(upgradeItemObj);
                }
            }
            if (ability == AbilityType.Doom)
            {
                unlockLevel = 20;
                if (GameManager.SharedManager().levelNum < unlockLevel)
                {
                    disableUpgradeItem(upgradeItemObj);
                }
            }
            if (ability == AbilityType.Blackhole)
            {
                unlockLevel = 25;
                if (GameManager.SharedManager().levelNum < unlockLevel)
                {
                    disableUpgradeItem(upgradeItemObj);
                }
            }

            if (upgradeItemObj.properties().bool1 == true)
            {
                titleText.text = "Special Ability";
                int diff = unlockLevel - GameManager.SharedManager().levelNum;

                // Only the first locked item in list order gets a count. At levelNum 7, Catapult
                // (unlock 10) reads "Reveal this ability in 3 levels.", and the locked items after
                // it read "soon".
                if (timeToUnlock == false)
                {
                    descriptionText.text = "Reveal this ability in *0* levels.".Replace("*0*", diff + "");
                    timeToUnlock = true;
                }
                else
                {
                    descriptionText.text = "Reveal this ability soon.";
                }

            }

        }

    }

    /// <summary>
    /// Sets the lock flag, which RefreshUpgradeText turns into an unbuyable price, and dims the
    /// item's sprite to 40/255.
    /// </summary>
    void disableUpgradeItem(GameObject obj)
    {
        obj.properties().bool1 = true;
        obj.properties().sprite1.SetBrightness(40f/255f);
    }
    void RefreshUpgradeText() {
        

        // Must run first, because the int1 level and bool1 lock flag read below come from it.
        RefreshScrollingItems();

        GameObject upgradeItemObj = theScrollingItems.currentItem;
        int level = upgradeItemObj.properties().int1;
        AbilityType ability = (AbilityType)upgradeItemObj.properties().type1;

        // Level 0 shows the lock and "Unlock"; trophies always show the lock with "Buy"; bought
        // abilities show the arrow and "Boost".
        if (level == 0 || ability == AbilityType.Trophy)
        {
            lockIcon.SetVisible(true);
            arrowIcon.SetVisible(false);

            buyBtn.GetComponentInChildren<tk2dTextMesh>().text = "Unlock";
            if (ability == AbilityType.Trophy)
            {
                buyBtn.GetComponentInChildren<tk2dTextMesh>().text = "Buy";
            }

        }
        else
        {
            lockIcon.SetVisible(false);
            arrowIcon.SetVisible(true);

            buyBtn.GetComponentInChildren<tk2dTextMesh>().text = "Boost";   
        }
            
            
        // A level above 5 means fully boosted: the price is hidden and a checkmark is shown
        // instead.
        if (level > 5 && ability != AbilityType.Trophy)
        {
            priceText.SetVisible(false);
            // Plays only when the checkmark was hidden, so a refresh on a maxed item does not
            // replay it; the icon shrinks from 1.2 back to its own scale over 0.4 seconds.
            if (checkmarkIcon.GetVisible() == false)
            {
                checkmarkIcon.SetVisible(true);
                Vector3 origScale = checkmarkIcon.scale;

                checkmarkIcon.scale = new Vector3(1.2f, 1.2f, 1f);
                Holoville.HOTween.TweenParms animParams = new Holoville.HOTween.TweenParms();
                animParams.Prop("scale", origScale);
                animParams.Ease(Holoville.HOTween.EaseType.EaseInOutSine, 0f, 0.58f);
                Holoville.HOTween.HOTween.To(checkmarkIcon, 0.4f, animParams);
            }
			// The early return skips the price table and the lock override below.
			itemPrice = unbuyablePrice;
            return;
        }
        else
        {
            priceText.SetVisible(true);
            checkmarkIcon.SetVisible(false);
        }

        

        // Each ability has a one-time unlock price at level 0, then a boost price that rises by
        // 1000 per level; Turret at level 3 costs 3000 + 2 * 1000 = 5000.
        if (ability == AbilityType.Electricity)
        {
            itemPrice = 8000;
			if (level >= 1)
            {

                itemPrice = 2000 + ((level - 1) * 1000);
            }
        }
        if (ability == AbilityType.Turret)
        {
            itemPrice = 25000;
			if (level >= 1)
            {

                itemPrice = 3000 + ((level - 1) * 1000);
            }
		}
		if (ability == AbilityType.Fan)
		{
            itemPrice = 40000;
			if (level >= 1)
            {

                itemPrice = 4000 + ((level - 1) * 1000);
            }
		}
		if (ability == AbilityType.Glue)
		{
			itemPrice = 60000;
			if (level >= 1)
			{
				
				itemPrice = 5000 + ((level - 1) * 1000);
			}
		}
		if (ability == AbilityType.Catapult)
		{
			itemPrice = 80000;
			if (level >= 1)
			{
				
				itemPrice = 6000 + ((level - 1) * 1000);
			}
		}
		if (ability == AbilityType.Fist)
        {
            itemPrice = 100000;
            if (level >= 1)
            {

                itemPrice = 7000 + ((level - 1) * 1000);
            }
        }
        if (ability == AbilityType.Doom)
        {
            itemPrice = 150000;
            if (level >= 1)
            {

                itemPrice = 8000 + ((level - 1) * 1000);
            }
        }
        if (ability == AbilityType.Blackhole)
        {
            itemPrice = 200000;
            if (level >= 1)
            {
                // Black Hole boosts rise by 2000 per level, so level 2 costs 10000 + 2000 = 12000.
                itemPrice = 10000 + ((level - 1) * 2000);
            }
        }
        if (ability == AbilityType.Trophy)
        {
            // Trophies have a flat price and no level cap.
            itemPrice = 12000;
        }
        

        // Locked items are priced one below unbuyablePrice, and the "$" label the setter just
        // wrote is replaced with question marks.
        if (upgradeItemObj.properties().bool1 == true)
        {
            itemPrice = unbuyablePrice - 1;
            priceText.text = "?????";
           
        }

        // This is for newer phone edge cases.
        if (Util2.screenWidthRatio < Util2.iPhone4WidthRatio)
        {
            // Move $ to the left
            if (priceText.text.Length >= 7)
            {
                // On narrow screen ratios, a label of seven or more characters such as "$100000"
                // sits at x 44; shorter ones such as "?????" sit at x 47.
                priceText.transform.localPosition = new Vector3(44, priceText.transform.localPosition.y, priceText.transform.localPosition.z);
            }
            else
            {
                priceText.transform.localPosition = new Vector3(47, priceText.transform.localPosition.y, priceText.transform.localPosition.z);
            }
        }

        

    }

    /// <summary>
    /// Called from Start with 0 and from Update with the frame time.
    /// </summary>
    void HandleEnterFrame(float dt) {
        DisplayHandler(dt);
    }

    void DisplayHandler(float dt) {
        // Money is rounded to a whole number for display, e.g. 1234.6 shows as "$1235".
        moneyText.text = "$"+((int)Math.Round(GameManager.SharedManager().theMoney));
        moneyText.Commit();
    }

    /// <summary>
    /// Buys first; then, once per save, it schedules a note about boosts half a second later if
    /// abilitiesUnlocked is above 0, and the boostPrompted flag keeps it from showing again.
    /// </summary>
    void BuyBtn()
    {
        BuyItem();

        if (GameManager.SharedManager().abilitiesUnlocked > 0 && !SaveSystem.GetBool("boostPrompted"))
        {
            Debug.Log("Telling player about boosts");
            Util2.ScheduleOnce(() => 
                               {
                AndroidMessage.Create("New in 2.0 - Boosts", "Boosts are temporary powerups that last for one wave. They become more useful later in the game!", "Thanks");
            }, 0.5f);

            SaveSystem.SetBool("boostPrompted", true);
        }
    }

    private void BuyItem()
    {
        // itemPrice is whatever RefreshUpgradeText last set for the current item, so maxed items
        // (99999999) and locked ones (99999998) are refused unless the money reaches that much.
        if (GameManager.SharedManager().theMoney >= itemPrice)
        {
            GameObject upgradeItemObj = theScrollingItems.currentItem;
            
            GameManager gm = GameManager.SharedManager();
            AbilityType ability = (AbilityType)upgradeItemObj.properties().type1;
            

        

            if (ability == AbilityType.Electricity)
            {
                gm.abilityElectricityLevel += 1;
            }
            if (ability == AbilityType.Turret)
            {
                gm.abilityTurretLevel += 1;
            }
            if (ability == AbilityType.Catapult)
            {
                gm.abilityCatapultLevel += 1;
            }
            if (ability == AbilityType.Glue)
            {
                gm.abilityGlueLevel += 1;
            }
            if (ability == AbilityType.Doom)
            {
                gm.abilityDoomLevel += 1;
            }
            if (ability == AbilityType.Fan)
            {
                gm.abilityFanLevel += 1;
            }
            if (ability == AbilityType.Fist)
            {
                gm.abilityFistLevel += 1;
            }
            if (ability == AbilityType.Blackhole)
            {
                gm.abilityBlackholeLevel += 1;
            }
            // Trophies raise a count instead of a level; RefreshScrollingItems shows the count in
            // the title as "x" plus the number.
            if (ability == AbilityType.Trophy)
            {
                gm.numVictoryTrophies += 1;
            }
           

            gm.theMoney -= itemPrice;

            // The register sound plays only for a price above 0.
            if (itemPrice > 0)
            {
                SoundSystem.PlayEffect((AudioClip)Resources.Load("CashRegister_01"), 1, 1, 0, 1, 0);
            }

            
            // Rereads the new level so the next tap is charged the next level's price.
            RefreshUpgradeText();
            RefreshButtons();
        }
    }


    /// <summary>
    /// Stores the last seen item index before the play scene loads.
    /// </summary>
    void NextBtn()
    {
        GameManager.SharedManager().SaveLastSeen();
        Util2.TransitionScene("PlayScene");
    }

    void MenuBtn()
    {
        GameManager.SharedManager().startNewMusic = true; // lets game know to change music
        GameManager.SharedManager().SaveLastSeen();
        Util2.TransitionScene("MenuScene");
    }
}
