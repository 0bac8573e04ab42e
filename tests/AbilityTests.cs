/*
 * Drives PlayScene through the player's taps to check the ability overlay and each of the eight
 * abilities. Play writes the wave and every ability's level into saved progress, then opens
 * PlayScene, going through MenuScene first when PlayScene is already open; Own gives a single
 * ability level 1. Use opens the overlay, selects buttons and taps UseBtn. Each test then lets
 * time run and checks enemies, hit points, kills and cooldowns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovio;
using UnityEngine;
using Xunit;

// The ability overlay and the eight abilities, fired through the overlay in a wave of PlayScene.
public class AbilityTests : GameTest
{
	/// <summary>
	/// The order here matches the levels passed to Play and the cooldown table below; each name
	/// also forms a save key and a button name.
	/// </summary>
	static readonly string[] names = { "Electricity", "Turret", "Fan", "Glue", "Catapult", "Fist", "Doom", "Blackhole" };

	/// <summary>
	/// Index 6, Doom, uses the button DeathBtn; every other button is the name plus Btn, so Btn(1)
	/// is TurretBtn.
	/// </summary>
	static string Btn(int i) { return (i == 6 ? "Death" : names[i]) + "Btn"; }

	// Saved progress owns the abilities at these levels (in names order); the wave is levelNum + 1.
	static PlayViewController Play(int wave, params int[] levels)
	{
		// Saved levelNum is one less than the wave, so Play(2) stores 1.
		SaveSystem.SetInt("levelNum", wave - 1);
		// Abilities with no level given are written as 0, so a level from an earlier call does not
		// carry over.
		for (int i = 0; i < names.Length; i++) SaveSystem.SetInt("ability" + names[i] + "Level", i < levels.Length ? levels[i] : 0);
		if (Engine.Scene != "PlayScene") Open("PlayScene");
		else { Application.LoadLevel("MenuScene"); Frames(0.05f); Application.LoadLevel("PlayScene"); }
		Frames(0.05f);
		return Find("ViewController").GetComponent<PlayViewController>();
	}

	static PlayViewController Own(int i, int wave = 2)
	{
		var levels = new int[8];
		levels[i] = 1;
		return Play(wave, levels);
	}

	// Opens the overlay, selects these buttons, taps UseBtn.
	static void Use(params string[] buttons)
	{
		Player.Run("tap AbilityBtn");
		foreach (var b in buttons) Player.Run("tap " + b);
		Player.Run("tap UseBtn");
	}

	static List<Enemy> Enemies(PlayViewController p) { return p.enemyArray.Select(e => e.GetComponent<Enemy>()).ToList(); }

	static float Hp(PlayViewController p) { return (float)Get(p, "theHp"); }

	static int Kills() { return GameManager.SharedManager().allTimeKilled; }

	[Fact]
	public void OverlayPausesSelectsAndFiresWithCooldowns()
	{
		Play(2);
		// With every ability at level 0, the overlay's button is absent.
		Assert.Null(Find("AbilityBtn"));
		// Levels in names order: Electricity 3, Turret 0, Fan 1, Glue 2, Catapult 1, Fist 1, Doom
		// 1, Black Hole 4.
		var p = Play(2, 3, 0, 1, 2, 1, 1, 1, 4);
		Player.Run("tap AbilityBtn");
		Assert.Equal(0f, Time.timeScale);
		var turret = Find("TurretBtn");
		// Turret, at level 0, has its collider off, so the tap below only logs that it is
		// disabled.
		Assert.False(turret.GetComponent<BoxCollider>().enabled);
		Assert.True(turret.properties().object1.activeSelf);
		Assert.Equal(40f / 255f, turret.GetComponent<tk2dUIToggleButton>().offStateGO.GetComponent<tk2dSprite>().color.r, 4);
		Assert.False(Find("FanBtn").properties().object1.activeSelf);
		Player.Run("tap TurretBtn");
		Assert.Contains("TurretBtn is disabled", log.ToString());
		Player.Run("tap ElectricityBtn");
		Assert.Equal("Electricity Surge", Text("StatusText"));
		Player.Run("tap ElectricityBtn");
		Assert.Equal("- Select any ability -", Text("StatusText"));
		foreach (var b in new[] { "FistBtn", "DeathBtn", "BlackholeBtn" }) Player.Run("tap " + b);
		Assert.Equal("Fist Of God + Doom Machine + Black Hole Generator", Text("StatusText"));
		// With four abilities selected, the status shows this line instead of the joined names.
		Player.Run("tap FanBtn");
		Assert.Equal("A whole lot of pain", Text("StatusText"));
		Player.Run("tap BackBtn");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Find("AbilityOverlay(Clone)"));
		Assert.DoesNotContain(p.abilityCooldownDict.Values, v => v > 0);

		p = Play(2, 3, 2, 1, 2, 1, 1, 1, 4);
		Use(Enumerable.Range(0, 8).Select(Btn).ToArray());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Ability Combo!", Text("FeedbackText(Clone)"));
		// Each cooldown is 21 s plus 3 s per place in names, times 0.8 at level 3, 0.9 at level 2
		// and 0.7 at level 4 (Black Hole: 42 x 0.7 = 29.4); level 1 keeps the full time.
		var cooldowns = new[] { 21 * 0.8f, 24 * 0.9f, 27, 30 * 0.9f, 33, 36, 39, 42 * 0.7f };
		// The lower bound allows for the time that passes in the frame after firing.
		for (int i = 0; i < 8; i++) Assert.InRange(p.abilityCooldownDict[(AbilityType)Enum.Parse(typeof(AbilityType), names[i])], cooldowns[i] - 0.1f, cooldowns[i]);
		Frames(1);
		Player.Run("tap AbilityBtn");
		// After 1 s, Electricity's 16.8 s has about 15.8 s left, which shows as 16s.
		Assert.Equal("16s", Find("ElectricityBtn").properties().text1.text);
		Assert.False(Find("ElectricityBtn").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void ElectricityKillsMeleeAtTheBlenderAndBlocksDamageFor6s()
	{
		var p = Own(0);
		Frames(16);
		Use("ElectricityBtn");
		Assert.True(p.theBlenderElectricity.activeSelf);
		Assert.Contains(Enemies(p), e => e.attacking);
		Frames(0.1f);
		Assert.DoesNotContain(Enemies(p), e => e.attacking);
		Assert.True(Kills() > 0);
		var hp = Hp(p);
		// Damage taken while the electricity is on leaves hit points unchanged.
		p.DamageMe(10);
		Assert.Equal(hp, Hp(p));
		Frames(6);
		Assert.False(p.theBlenderElectricity.activeSelf);
		hp = Hp(p);
		p.DamageMe(10);
		Assert.Equal(hp - 10, Hp(p));
	}

	[Fact]
	public void GravityTurretBubblesEnemiesIntoTheBlender()
	{
		var p = Own(1, 10);
		Frames(6);
		Use("TurretBtn");
		Assert.Contains(Enemies(p), e => e.falling && e.autoPickedUp);
		Frames(6);
		var blended = (int)Get(p, "enemyKilled");
		// At least 8 enemies are blended in 6 s, and the count no longer rises 3 s later.
		Assert.True(blended >= 8);
		Assert.True(p.theMoney > 0);
		Frames(3);
		Assert.Equal(blended, Get(p, "enemyKilled"));
	}

	[Fact]
	public void TyphoonJetSlowsWalkersGustsThemBackAndStopsAfter8s()
	{
		var p = Own(2);
		Frames(8);
		var walkers = Enemies(p);
		var speed = walkers[0].dx;
		Use("FanBtn");
		Assert.True(p.windParticleSystem.isPlaying);
		// Every walker moves at 0.3 of its speed while the fan runs, and exactly one is gusted.
		Assert.All(walkers, e => Assert.Equal(speed * 0.3f, e.dx, 3));
		var gusted = walkers.Single(e => e.isGusted);
		var x = gusted.transform.position.x;
		Frames(0.4f);
		Assert.True(gusted.transform.position.x > x + 10);
		Frames(3);
		Assert.True(Kills() > 0);
		Frames(5);
		Assert.False(p.windParticleSystem.isPlaying);
		// After 8 s in all, the fan stops and walkers that were not gusted are back at full speed.
		Assert.All(Enemies(p).Where(e => !e.isGusted), e => Assert.Equal(speed, e.dx, 3));
	}

	[Fact]
	public void EmergencyRepairHeals66PercentOfMaxHpOver115s()
	{
		var p = Own(3);
		Frames(3);
		p.DamageMe(80);
		Use("GlueBtn");
		Frames(0.5f);
		Assert.InRange(Hp(p), 55, 100);
		Frames(1);
		// The bounds take max hp as 120: 80 damage leaves 40, and 66% of 120 is 79.2, so about
		// 119.2, with slack for the frame steps.
		Assert.InRange(Hp(p), 40 + 0.66f * 120 - 1.5f, 40 + 0.66f * 120 + 0.5f);
		var hp = Hp(p);
		Frames(1);
		Assert.Equal(hp, Hp(p));
	}

	[Fact]
	public void StickBarrageDropsEnemiesThatKillWhereTheyLand()
	{
		var p = Own(4);
		Frames(8);
		var walkers = Enemies(p);
		Use("CatapultBtn");
		Frames(0.5f);
		Assert.Contains(Enemies(p), e => e.isCatapulted && e.falling && e.pickupImmune);
		Frames(7);
		Assert.DoesNotContain(Enemies(p), e => e.isCatapulted);
		Assert.Contains(walkers, e => e.dead);
		Assert.True(Kills() > 30);
	}

	[Fact]
	public void FistOfGodFallsFromThePoolKillsAndReturns()
	{
		var p = Own(5);
		Frames(8);
		Use("FistBtn");
		var first = Enemies(p)[0];
		var fist = Find("GodFist(Clone)");
		Assert.Equal("Fx", fist.transform.parent.name);
		Frames(0.5f);
		Assert.True(first.dead);
		Frames(4.5f);
		// After 5 s the fists are back in the pool: inactive, renamed GodFist, and fewer than four
		// copies, so copies are reused.
		Assert.Empty((List<GameObject>)Get(p, "fistArray"));
		var fists = Engine.Objects.Where(o => o && o.name.StartsWith("GodFist")).ToList();
		Assert.All(fists, f => { Assert.False(f.activeSelf); Assert.Equal("GodFist", f.name); });
		Assert.True(fists.Count < 4);
		Assert.True(Kills() >= 5);
	}

	[Fact]
	public void DoomMachineSweepsThreeTimesAndPausesSpawning()
	{
		var p = Own(6);
		Frames(8);
		Use("DeathBtn");
		var walkers = Enemies(p);
		Frames(0.7f);
		// The first sweep kills every walker within 0.7 s; two more sweeps follow about 2.2 s
		// apart, each adding kills.
		Assert.All(walkers, e => Assert.True(e.dead));
		var kills = Kills();
		Frames(2.2f);
		Assert.True(Kills() > kills);
		kills = Kills();
		Frames(2.2f);
		Assert.True(Kills() > kills);
		// Spawning stays paused through the sweeps and resumes about 1 s after the last one.
		Assert.True((bool)Get(p, "noSpawn"));
		Assert.Empty(p.enemyArray);
		Frames(1);
		Assert.False((bool)Get(p, "noSpawn"));
		kills = Kills();
		Frames(2);
		Assert.Equal(kills, Kills());
		Assert.NotEmpty(p.enemyArray);
	}

	[Fact]
	public void BlackHoleBubblesEnemiesAgainAndAgain()
	{
		var p = Own(7, 10);
		Frames(6);
		Use("BlackholeBtn");
		// These are the enemies already left of x 558 when the black hole opens.
		var first = Enemies(p).Where(e => e.transform.position.x < 558).ToList();
		Frames(2.5f);
		Assert.All(first, e => Assert.True(e.blenderInside && e.dead));
		var blended = (int)Get(p, "enemyKilled");
		Assert.True(blended >= first.Count);
		Assert.NotEmpty(p.enemyArray);
		Frames(3);
		Assert.True((int)Get(p, "enemyKilled") > blended);
	}
}
