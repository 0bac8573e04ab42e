/*
 * Checks the screens between waves: the bonus overlay that PlayScene's SetupBonusOverlay raises,
 * the UpgradeScene carousel and its buying, and GameOverScene. State is seeded into SaveSystem
 * before a scene opens, or into GameManager and PlayViewController after. Results are read from
 * shown text, sprite alphas, SaveSystem and the log, where Count tallies the log lines that hold a
 * marker. Frames advances game time between steps so counters and animations can run.
 */
using System.Linq;
using System.Reflection;
using Galrovio;
using UnityEngine;
using Xunit;

// Between waves: the bonus overlay, the upgrade shop and the game over screen.
public class ShopTests : GameTest
{
	static void Save(int level, float money, params string[] abilities)
	{
		SaveSystem.SetInt("levelNum", level);
		SaveSystem.SetFloat("theMoney", money);
		// Each ability is given as "Name=level" and stored under the key "ability" + Name +
		// "Level". An entry without '=' throws.
		foreach (var a in abilities) SaveSystem.SetInt("ability" + a.Split('=')[0] + "Level", int.Parse(a.Split('=')[1]));
	}

	// A wave cleared as the play scene does it: the blender drained, SetupBonusOverlay runs.
	static void Clear(int wave, int combo)
	{
		var vc = Find("ViewController");
		var p = vc.GetComponent<PlayViewController>();
		p.levelNum = wave;
		p.comboMax = combo;
		// SendMessage reaches the controller's method by name, whether or not it is public.
		vc.SendMessage("SetupBonusOverlay");
		Frames(0.5f);
	}

	static void Tap(string name, float wait = 1)
	{
		Player.Run("tap " + name);
		Frames(wait);
	}

	static void Swipe(float from, float to)
	{
		// Touches at from, moves through the midpoint to to, all at y 170, then releases. Dragging
		// leftward (400 to 150) goes to the next item, rightward goes back, and a 1-unit drag
		// changes nothing.
		foreach (var line in new[] { "touch " + from + " 170", "move " + (from + to) / 2 + " 170", "move " + to + " 170", "release" }) Player.Run(line);
		Frames(1);
	}

	static UpgradeScene Shop { get { return Find("ViewController").GetComponent<UpgradeScene>(); } }
	static StorageProperties Item { get { return Shop.theScrollingItems.currentItem.properties(); } }
	static string Shown(string name) { return Find(name).GetComponent<tk2dTextMesh>().committedText; }
	static string Label { get { return Shown("BuyText"); } }
	static string Price { get { return Shown("PriceText"); } }
	/// <summary>
	/// The alpha of the arrow's up-state sprite: 0.47 when the arrow is dimmed at an end of the
	/// carousel, 0.921 otherwise.
	/// </summary>
	static float Arrow(string name) { return Find(name).GetComponent<tk2dUIUpDownButton>().upStateGO.GetComponent<tk2dSprite>().color.a; }
	static int Dot()
	{
		var dots = Engine.Objects.Where(o => o.name == "ItemIndicator").ToList();
		// The index of the only indicator whose red channel is 1, or −1 when none or several are
		// lit.
		return dots.Count(d => d.GetComponent<tk2dSprite>().color.r == 1) == 1 ? dots.FindIndex(d => d.GetComponent<tk2dSprite>().color.r == 1) : -1;
	}
	static bool Playing(string clip) { return Engine.Objects.Any(o => o.name == "Audio: " + clip); }
	/// <summary>
	/// Counts log lines, so a message logged twice counts 2.
	/// </summary>
	int Count(string s) { return log.ToString().Split('\n').Count(l => l.Contains(s)); }

	[Fact]
	public void BonusOverlayCountsTheBonusCreditsItAndOpensTheShop()
	{
		Save(2, 100, "Turret=3", "Fan=1");
		Open("PlayScene");
		Frames(1);
		// Bonus = 12 × (30 + 30 × (wave + 1) + 7 × combo). Wave 3 with combo 5 gives 12 × 185 =
		// 2220.
		Clear(3, 5);
		Assert.Equal("0", Text("ComboValue"));
		Assert.Equal("$00000", Text("BonusValue"));
		// The bonus is saved at once (100 + 2220), while the overlay still shows 0 and counts up
		// afterwards.
		Assert.Equal(2320f, SaveSystem.GetFloat("theMoney"));
		// After the clear, Turret's saved level 3 reads 1, Fan stays 1 and Electricity stays 0.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { SaveSystem.GetInt("abilityTurretLevel"), SaveSystem.GetInt("abilityFanLevel"), SaveSystem.GetInt("abilityElectricityLevel") });
		Frames(0.6f);
		Assert.True(Playing("Menue_score_numbers_loop_fix"));
		Assert.Equal("2", Text("ComboValue"));
		Frames(4);
		Assert.Equal("5", Text("ComboValue"));
		// Once counting ends, the bonus is shown zero-padded to five digits.
		Assert.Equal("$02220", Shown("BonusValue"));
		Tap("MoreBtn");
		Assert.Equal(1, Count("more_games"));
		Assert.Equal(1, Count("ClickedMoreGames:BonusOverlay"));
		Assert.Null(Find("NotificationBadge"));
		Tap("ContinueBtn", 2);
		Assert.Equal("UpgradeScene", Engine.Scene);
		// The shop prints money without padding.
		Assert.Equal("$2320", Text("MoneyText"));
	}

	[Fact]
	public void ShopBrowsesBuysAndPlaysTheNextWave()
	{
		Save(3, 9000);
		// The shop opens on the saved item index, here item 1.
		SaveSystem.SetInt("lastSeenItem", 1);
		Open("UpgradeScene");
		Frames(0.5f);
		Assert.False(Find("MoneyButton"));
		Assert.Equal("Gravity Turret", Item.text1.committedText);
		Assert.Equal("$25000", Price);
		Tap("LeftBtn");
		Assert.Equal("Electricity Surge", Item.text1.committedText);
		Assert.Equal("Kill enemies that get too close.", Item.text2.committedText);
		Assert.Equal("Unlock", Label);
		Assert.Equal("$8000", Price);
		// 9000 − 8000 leaves 1000. The unlocked item turns into a Boost at 2000.
		Tap("BuyBtn", 0.1f);
		Assert.True(Playing("CashRegister_01"));
		Assert.Equal(1, GameManager.SharedManager().abilityElectricityLevel);
		Assert.Equal("$1000", Text("MoneyText"));
		Assert.Equal("Boost", Label);
		Assert.Equal("$2000", Price);
		Assert.Equal("Reduce ability cooldown by 10%.", Item.text2.committedText);
		// The boost notice is logged only after a further 0.5 s.
		Assert.Equal(0, Count("Boosts are temporary"));
		Frames(0.5f);
		Assert.Equal(1, Count("Boosts are temporary"));
		Tap("NextBtn", 2);
		Assert.Equal("PlayScene", Engine.Scene);
		// Leaving the shop saves the item on show, here 0, and the next wave is 3 + 1.
		Assert.Equal(0, SaveSystem.GetInt("lastSeenItem"));
		Assert.Equal("$01000", Text("MoneyText"));
		Assert.True(Find("AbilityBtn"));
		Assert.Contains("LevelNum: 4", log.ToString());
	}

	[Fact]
	public void GameOverPulsesReportsAndContinues()
	{
		Open("PlayScene");
		Frames(0.5f);
		// hp is forced to 0 by reflection. The loop that follows steps frames until the scene
		// changes, with no cap.
		typeof(PlayViewController).GetField("theHp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Find("ViewController").GetComponent<PlayViewController>(), 0f);
		while (Engine.Scene != "GameOverScene") Engine.Frame(1 / 60f);
		Frames(0.25f);
		Assert.Equal(1, Count("DeathLevel:0"));
		// death_screen is logged between 0.25 s and 0.35 s after GameOverScene loads, while
		// DeathLevel is logged on arrival.
		Assert.Equal(0, Count("death_screen"));
		var title = Find("Title").transform;
		var scale = title.localScale.x;
		Frames(0.1f);
		Assert.Equal(1, Count("death_screen"));
		Assert.NotEqual(scale, title.localScale.x);
		Frames(1);
		// After the pulse starts, the title scale stays within 1.15 ± 2.5%, plus a 0.001 margin.
		Assert.InRange(title.localScale.x, 0.975f * 1.15f - 0.001f, 1.025f * 1.15f + 0.001f);
		Tap("MoreBtn");
		Assert.Equal(1, Count("ClickedMoreGames:GameOverScene"));
		Tap("ContinueBtn", 2);
		Assert.Equal("PlayScene", Engine.Scene);
		// Level 0 again, so PlayScene shows the instruction overlay.
		Assert.True(Find("InstructionOverlay(Clone)"));
	}

	[Fact]
	public void GameOverAdsAtMostEveryTwoMinutesAndContinueReloadsProgress()
	{
		Save(4, 500);
		Open("GameOverScene");
		// Set after the scene opens, and Continue still shows the saved 500, so the 9999 is not
		// carried into the shop.
		GameManager.SharedManager().theMoney = 9999;
		Frames(1);
		Assert.Equal(1, Count("death_screen"));
		Application.LoadLevel("GameOverScene");
		Frames(1);
		Assert.Equal(2, Count("DeathLevel:4"));
		// A second load logs DeathLevel again but not death_screen.
		Assert.Equal(1, Count("death_screen"));
		// Even with the stored ad time pushed far back, isNoAds keeps death_screen from being
		// logged again.
		SaveSystem.SetDouble("_deathScreenAd", -1000);
		GameManager.SharedManager().isNoAds = true;
		Application.LoadLevel("GameOverScene");
		Frames(1);
		Assert.Equal(1, Count("death_screen"));
		Tap("ContinueBtn", 2);
		Assert.Equal("UpgradeScene", Engine.Scene);
		Assert.Equal("$500", Text("MoneyText"));
	}

	[Fact]
	public void BonusFormulaRatingPromptAndAds()
	{
		Open("PlayScene");
		Frames(0.5f);
		Clear(2, 4);
		// Wave 2 with combo 4: 12 × (30 + 90 + 28) = 1776, plus 100.
		Assert.Equal(12 * (30 + 30 * 3 + 7 * 4) + 100f, GameManager.SharedManager().theMoney);
		Clear(5, 0);
		// Wave 5 with no combo leaves exactly 12 × 210 = 2520, with nothing added to it.
		Assert.Equal(12 * (30 + 30 * 6f), GameManager.SharedManager().theMoney);
		Assert.Equal(1, Count("bonus_screen"));
		Clear(7, 0);
		// Neither later clear logs bonus_screen again, and neither does wave 9 once isNoAds is
		// set.
		Clear(6, 0);
		Assert.Equal(1, Count("bonus_screen"));
		SaveSystem.SetDouble("_mainMenuAd", -1000);
		GameManager.SharedManager().isNoAds = true;
		Clear(9, 0);
		Assert.Equal(1, Count("bonus_screen"));
		Assert.Null(AndroidDialog.current);
		Clear(10, 0);
		// The rating prompt appears on clearing wave 10 but not wave 9.
		Assert.Equal("Congratulations!", AndroidDialog.current.title);
		Player.Run("answer no");
		Assert.False(SaveSystem.GetBool("alreadyRated"));
		// After an answer of no, askedToRateAlready keeps the prompt away until the test clears
		// it.
		Clear(11, 0);
		Assert.Null(AndroidDialog.current);
		GameManager.SharedManager().askedToRateAlready = false;
		Clear(12, 0);
		Player.Run("answer yes");
		// Yes logs one OpenURL line and saves alreadyRated, which keeps the prompt away even after
		// askedToRateAlready is cleared again.
		Assert.Equal(1, Count("OpenURL: market://details?id=com.alratra.stickblender"));
		Assert.True(SaveSystem.GetBool("alreadyRated"));
		GameManager.SharedManager().askedToRateAlready = false;
		Clear(13, 0);
		Assert.Null(AndroidDialog.current);
	}

	[Fact]
	public void ShopPricesGatesLabelsAndBuying()
	{
		Save(12, 100000, "Electricity=5");
		Open("UpgradeScene");
		Frames(0.5f);
		Assert.Equal("Boost", Label);
		// Boost price and cut follow the owned level: 1000 × (5 + 1) = 6000 at level 5, against
		// 2000 at level 1; the cut is 10% per level.
		Assert.Equal("$6000", Price);
		Assert.Equal("Reduce ability cooldown by 50%.", Item.text2.committedText);
		Tap("BuyBtn");
		Assert.Equal(6, GameManager.SharedManager().abilityElectricityLevel);
		// At level 6 the price is hidden and the checkmark shown. A further Buy changes neither
		// level nor money (100000 − 6000 = 94000).
		Assert.Equal(0, Find("PriceText").GetComponent<tk2dTextMesh>().color.a);
		Assert.Equal(1, Find("Checkmark").GetComponent<tk2dSprite>().color.a);
		Tap("BuyBtn");
		Assert.Equal(6, GameManager.SharedManager().abilityElectricityLevel);
		Assert.Equal(94000f, GameManager.SharedManager().theMoney);
		Tap("RightBtn");
		Assert.Equal(0, Find("Checkmark").GetComponent<tk2dSprite>().color.a);
		Assert.Equal(1, Find("PriceText").GetComponent<tk2dTextMesh>().color.a);
		Assert.Equal("$25000", Price);
		Assert.Equal("Unlock", Label);
		for (int i = 0; i < 4; i++) Tap("RightBtn");
		Assert.Equal("Special Ability", Item.text1.committedText);
		Assert.Equal("Reveal this ability in 3 levels.", Item.text2.committedText);
		// Item 5 is still locked at level 12, so it shows ????? and Buy does nothing.
		Assert.Equal("?????", Price);
		Tap("BuyBtn");
		Assert.Equal(0, GameManager.SharedManager().abilityFistLevel);
		Assert.Equal(94000f, GameManager.SharedManager().theMoney);
		Tap("LeftBtn");
		Assert.Equal("Stick Barrage", Item.text1.committedText);
		Assert.Equal("$80000", Price);
		var items = Shop.theScrollingItems.itemArray;
		Assert.Equal(8, items.Count);
		// Items 5 to 7 all read as Special Ability, and only item 5 gives a level count. Item 5's
		// sprite is tinted to 40/255 red.
		Assert.Equal(new[] { "Special Ability", "Special Ability", "Special Ability" }, items.Skip(5).Select(o => o.properties().text1.committedText));
		Assert.Equal(new[] { "Reveal this ability soon.", "Reveal this ability soon." }, items.Skip(6).Select(o => o.properties().text2.committedText));
		Assert.Equal(40f / 255, items[5].properties().sprite1.color.r, 3);
		Assert.Equal("Emergency Repair", items[3].properties().text1.committedText);
	}

	[Fact]
	public void VictoryTrophyOnceAllEightAreUnlocked()
	{
		Save(30, 30000, "Electricity=1", "Turret=1", "Fan=1", "Glue=1", "Catapult=1", "Fist=1", "Doom=1", "Blackhole=3");
		SaveSystem.SetInt("lastSeenItem", 8);
		Open("UpgradeScene");
		Frames(0.5f);
		// With all eight unlocked there are 9 items, the last being Victory Trophies.
		Assert.Equal(9, Shop.theScrollingItems.itemArray.Count);
		Assert.Equal("Victory Trophies", Item.text1.committedText);
		Assert.Equal("Buy", Label);
		Assert.Equal("$12000", Price);
		Tap("BuyBtn");
		Tap("BuyBtn");
		Tap("BuyBtn");
		// 30000 pays for two trophies at 12000 each, leaving 6000. The third Buy is refused, and
		// the title counts the two.
		Assert.Equal("Victory Trophies x2", Item.text1.committedText);
		Assert.Equal(6000f, GameManager.SharedManager().theMoney);
		Assert.Equal("Buy", Label);
		Assert.Equal("$12000", Price);
		Tap("LeftBtn");
		Assert.Equal("$14000", Price);
		Assert.Equal(1, Count("Boosts are temporary"));
	}

	[Fact]
	public void CarouselSwipesStepsDimsArrowsAndMovesTheDot()
	{
		// With no Blackhole there are only 8 items, and the shop opens on item 0 despite the saved
		// 8.
		Save(1, 0, "Electricity=1", "Turret=1", "Fan=1", "Glue=1", "Catapult=1", "Fist=1", "Doom=1");
		SaveSystem.SetInt("lastSeenItem", 8);
		Open("UpgradeScene");
		Frames(0.5f);
		Assert.Equal(0, Shop.theScrollingItems.itemNum);
		Assert.Equal(new[] { 0.47f, 0.921f }, new[] { Arrow("LeftBtn"), Arrow("RightBtn") });
		Assert.Equal(0, Dot());
		Swipe(400, 150);
		Assert.Equal(1, Shop.theScrollingItems.itemNum);
		Assert.Equal(new[] { 0.921f, 0.921f }, new[] { Arrow("LeftBtn"), Arrow("RightBtn") });
		Assert.Equal(1, Dot());
		Assert.Equal("$3000", Price);
		Swipe(300, 301);
		Assert.Equal(1, Shop.theScrollingItems.itemNum);
		Swipe(150, 400);
		Swipe(150, 400);
		Assert.Equal(0, Shop.theScrollingItems.itemNum);
		// Eight taps from item 0 stop at item 7, the last, where the right arrow dims.
		for (int i = 0; i < 8; i++) Tap("RightBtn");
		Assert.Equal(7, Shop.theScrollingItems.itemNum);
		Assert.Equal(new[] { 0.921f, 0.47f }, new[] { Arrow("LeftBtn"), Arrow("RightBtn") });
		Assert.Equal(7, Dot());
		Assert.Equal("Special Ability", Item.text1.committedText);
		Tap("MenuBtn", 2);
		Assert.Equal("MenuScene", Engine.Scene);
		// Leaving for the menu also saves the item on show.
		Assert.Equal(7, SaveSystem.GetInt("lastSeenItem"));
	}
}
