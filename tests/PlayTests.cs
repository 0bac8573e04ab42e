/*
 * Plays PlayScene through the harness: each test opens the scene, steers it with scripted touch,
 * move, release, tap and wait lines, and checks the view controller's fields and the objects it
 * shows. Every helper except Wait, WaitFor, Do, Fling and Face works through the vc field, so Play
 * has to run first. Private members of PlayViewController are read with Get and invoked by
 * reflection in Call and Spawn, so renaming them breaks these tests at run time rather than at
 * compile time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galrovio;
using UnityEngine;
using Xunit;

// Playing a wave in PlayScene, through the player's layout and typed lines.
public class PlayTests : GameTest
{
	/// <summary>
	/// Set by Play and null until then; Touch, Call, Spawn and Walker all read it.
	/// </summary>
	PlayViewController vc;

	// Opens PlayScene at a saved level (0: first play, with the instruction overlay) and lets it start.
	void Play(int level = 0, float hp = 0)
	{
		// Level and hp are written to the shared GameManager after Open but before the 0.1 s wait,
		// so they are already in place during the scene's first frames.
		Open("PlayScene");
		GameManager.SharedManager().levelNum = level;
		GameManager.SharedManager().theHp = hp;
		Player.Run("wait 0.1");
		// Looked up only after the wait, once the scene's objects exist.
		vc = Find("ViewController").GetComponent<PlayViewController>();
	}

	// Game time run as fast as it goes: only throws need the wall clock.
	static void Wait(float s) { Player.Paced = false; Player.Run("wait " + s); Player.Paced = true; }

	/// <summary>
	/// Polls every step seconds and stops after 120 polls (60 s of game time at the default 0.5 s).
	/// It returns without failing, so the assertion that follows is what reports a timeout.
	/// </summary>
	static void WaitFor(Func<bool> done, float step = 0.5f) { for (int i = 0; i < 120 && !done(); i++) Wait(step); }

	/// <summary>
	/// Formats with the invariant culture, so fractional coordinates are always written with a dot,
	/// whatever the machine's locale.
	/// </summary>
	static void Do(FormattableString line) { Player.Run(FormattableString.Invariant(line)); }

	// Touches the enemy where it shows; gives the one picked up.
	GameObject Touch(GameObject e)
	{
		var p = e.transform.position;
		// Touches 24 units above the enemy's position. The result is whichever enemy reports
		// pickedUp, which may not be e. First throws if no enemy was picked up.
		Do($"touch {p.x} {p.y + 24}");
		return vc.enemyArray.First(o => o.GetComponent<Enemy>().pickedUp);
	}

	// Moves the finger through the points (two frames each), then lets go.
	static void Fling(params float[] xy)
	{
		// xy holds x,y pairs. An odd count throws when it reads the missing last y.
		for (int i = 0; i < xy.Length; i += 2) Do($"move {xy[i]} {xy[i + 1]}");
		Player.Run("release");
	}

	// Held still over the blender for a while, then let go: it drops in.
	static void DropInBlender() { Fling(60, 250, 60, 250, 60, 250, 60, 250); }

	static string Face() { return Find("BlenderFace").GetComponent<tk2dSprite>().spriteName; }

	object Call(string method, params object[] args)
	{
		// GetMethod returns null for a wrong name, so a misspelt method fails with a
		// NullReferenceException rather than a clear message.
		return typeof(PlayViewController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vc, args);
	}

	GameObject Spawn(string kind)
	{
		// Parses kind into the controller's private nested EnemyType. The new enemy is taken as
		// the last entry of enemyArray, which holds only if SetupEnemy appends to it.
		Call("SetupEnemy", Enum.Parse(typeof(PlayViewController).GetNestedType("EnemyType", BindingFlags.NonPublic), kind));
		return vc.enemyArray.Last();
	}

	GameObject Walker(float maxX = 540)
	{
		// Picks the first active, non-falling enemy left of maxX. It gives null when there is
		// none, and Touch(Walker()) does not guard against that.
		return vc.enemyArray.FirstOrDefault(o => o.activeSelf && o.transform.position.x < maxX && !o.GetComponent<Enemy>().falling);
	}

	[Fact]
	public void FirstPlayShowsTheGoalThenWaveOneWithTutorialPanels()
	{
		// Level 0 shows the instruction overlay, and the wave starts only after Continue is
		// tapped.
		Play();
		Assert.Equal("Wipe out all stick figures to win!", Text("GoalText"));
		Player.Run("tap ContinueBtn");
		Assert.Null(Find("InstructionOverlay(Clone)"));
		Wait(1);
		Assert.Equal("Wave 1", Text("WaveText(Clone)"));
		Wait(3);
		Assert.Null(Find("WaveText(Clone)"));
		// During wave one, panels 1 and 2 sit at y 175 and panel 3 at 325. The blend and slam
		// tests later see panels back at 325 once their step is done.
		Assert.Equal(175, Find("TutorialPanel1").transform.position.y);
		Assert.Equal(175, Find("TutorialPanel2").transform.position.y);
		Assert.Equal(325, Find("TutorialPanel3").transform.position.y);
		Assert.Equal(1, vc.levelNum);
	}

	[Fact]
	public void EnemiesWalkInFromTheRightAndAttackTheBlenderUntilGameOver()
	{
		Play();
		Player.Run("tap ContinueBtn");
		Wait(3);
		var e = vc.enemyArray[0].GetComponent<Enemy>();
		Assert.True(e.transform.position.x > 540 && e.dx < 0);
		WaitFor(() => e.attacking);
		// An attacking enemy stops at x = 84 plus its own attackRange, checked to 3 decimals.
		Assert.Equal(84 + e.attackRange, e.transform.position.x, 3);
		// Steps one frame at a time so the first hit is caught, then waits 0.1 s more. hp is 100 −
		// 4 × 1.22 = 95.12, and the HP bar's x scale 0.9512 is that value divided by 100.
		WaitFor(() => (float)Get(vc, "theHp") < 100, 1 / 60f);
		Wait(0.1f);
		Assert.Equal(100 - 4 * 1.22f, (float)Get(vc, "theHp"), 3);
		Assert.Equal(0.9512f, Find("HpBar").transform.localScale.x, 4);
		Assert.Equal("BlenderFace0004", Face());
		WaitFor(() => Engine.Scene != "PlayScene");
		Assert.Equal("GameOverScene", Engine.Scene);
		Assert.Equal("Game Over", Text("Title"));
	}

	[Fact]
	public void AnEnemyThrownIntoTheBlenderIsBlendedForMoney()
	{
		Play();
		Player.Run("tap ContinueBtn");
		Wait(4);
		var y = Walker().transform.position.y;
		// Picking the enemy up leaves its height unchanged to 0 decimals.
		Assert.Equal(y, Touch(Walker()).transform.position.y, 0);
		DropInBlender();
		Wait(0.8f);
		Assert.Equal("BlenderFace0003", Face());
		// Either of two feedback texts may appear, so the test accepts both.
		Assert.Contains(Text("FeedbackText(Clone)"), new[] { "Great Shot!", "Awesome!" });
		Assert.Contains(Engine.Objects, o => o.activeSelf && o.name == "BloodParticle(Clone)" && o.transform.parent.name == "Fx");
		Assert.True(Find("BlenderBloodTop").transform.position.y > 100);
		Wait(1);
		// One blended enemy pays 36, shown zero-padded to five digits.
		Assert.Equal("$00036", Text("MoneyText"));
		Assert.Equal(325, Find("TutorialPanel1").transform.position.y, 0);
		Assert.Equal(325, Find("TutorialPanel2").transform.position.y, 0);
		Assert.Equal(1, Get(vc, "enemyKilled"));
	}

	[Fact]
	public void SlammingAnEnemyIntoTheGroundKillsItsNeighbours()
	{
		// A saved level above 0 starts with no overlay, so no Continue tap is needed, and here
		// panel 3 is the one lowered to 175.
		Play(2);
		Wait(4);
		Assert.Equal(175, Find("TutorialPanel3").transform.position.y);
		WaitFor(() => vc.enemyArray.Count(o => o.GetComponent<Enemy>().attacking) >= 2);
		// enemySpawned must fall by at least two: the held enemy plus one or more of the attackers
		// beside it.
		var spawned = vc.enemySpawned;
		var held = Touch(vc.enemyArray.First(o => o.GetComponent<Enemy>().attacking));
		var z = held.transform.position.z;
		// Driving the held enemy down to y 20 kills it while the finger is still down. Release
		// comes only after the checks.
		Do($"move 110 100");
		Do($"move 110 20");
		Assert.False(held.activeSelf);
		Assert.True(held.GetComponent<Enemy>().dead);
		Assert.Equal(z, held.transform.position.z);
		Assert.True(vc.enemySpawned <= spawned - 2);
		Assert.Contains("Finished 3rd Tutorial", log.ToString());
		Player.Run("release");
		Wait(1);
		Assert.Equal(325, Find("TutorialPanel3").transform.position.y, 0);
		Assert.Equal("$00000", Text("MoneyText"));
	}

	[Fact]
	public void AFlickedEnemyFliesWithTheFlickAndDiesWhereItLands()
	{
		Play(1);
		Wait(3.5f);
		var p = Walker(600).transform.position;
		var e = Touch(Walker(600)).GetComponent<Enemy>();
		// A single move followed by release is a flick: 15 left and 39 above the start gives dx
		// below −100 and dy above 100.
		Fling(p.x - 15, p.y + 39);
		Assert.True(e.falling && e.dx < -100 && e.dy > 100);
		Wait(2);
		Assert.True(e.dead);
		// It lands right of x 84 and dies there, so no kill is counted and no money is paid.
		Assert.True(e.transform.position.x > 84);
		Assert.Equal(0, Get(vc, "enemyKilled"));
		Assert.Equal("$00000", Text("MoneyText"));
	}

	[Fact]
	public void PauseStopsTimeAndLowersMusicUntilResumeOrMenu()
	{
		Play(1);
		Wait(3);
		// Slot 1 of SoundSystem's private soundtrack dictionary is the track whose volume pause
		// lowers to 0.3 and resume raises to 0.7.
		var music = (AudioSource)((IDictionary)GetStatic(typeof(SoundSystem), "soundTrackDict"))[1];
		var e = vc.enemyArray[0].transform;
		Player.Run("tap PauseBtn");
		Wait(0.1f);
		// The position is sampled 0.1 s after the tap, once timeScale is 0, so exact equality
		// holds a second later.
		var x = e.position.x;
		Wait(1);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(x, e.position.x);
		Assert.Equal(0.3f, music.volume, 2);
		Player.Run("tap ResumeBtn");
		Wait(1);
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Find("PauseMenu(Clone)"));
		Assert.True(e.position.x < x);
		Assert.Equal(0.7f, music.volume, 2);
		Player.Run("tap PauseBtn");
		// Menu is tapped while still paused, and timeScale is back to 1 in MenuScene.
		Player.Run("tap MenuBtn");
		Wait(1);
		Assert.Equal("MenuScene", Engine.Scene);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void BlendingEveryEnemyOfWaveOneDrainsTheBlenderAndShowsTheBonus()
	{
		Play();
		Player.Run("tap ContinueBtn");
		Wait(3);
		// Capped at 200 rounds of 0.3 s. Each round blends the current walker, if there is one,
		// until the bonus overlay appears.
		for (int i = 0; i < 200 && Find("BonusOverlay(Clone)") == null; i++)
		{
			var e = Walker();
			if (e != null) { Touch(e); DropInBlender(); }
			Wait(0.3f);
		}
		Assert.NotNull(Find("BonusOverlay(Clone)"));
		Assert.Equal(5, Get(vc, "enemyKilled"));
		Assert.Null(Find("BlenderBloodTop"));
		Assert.Equal(1, SaveSystem.GetInt("levelNum"));
		// 5 enemies in wave one × 36 each = 180.
		Assert.Equal(180f, vc.theMoney);
	}

	[Fact]
	public void SetupWaveUnlocksEnemiesAndCountsThemByLevelAndAbilities()
	{
		Play(1);
		// Each case gives the expected enemyWaveTotal, enemyBurstQuantity, number of unlocked
		// kinds and last unlocked kind for a level and an ability count.
		var cases = new (int level, int abilities, int total, int burst, string last, int kinds)[] {
			(1, 0, 5, 1, "EnemyHammer", 1), (6, 0, 9, 4, "EnemyCow", 2), (17, 2, 19, 8, "EnemyHammerBig", 7), (37, 0, 52, 14, "EnemyFartingCow", 11) };
		foreach (var c in cases)
		{
			// The ability count is split evenly between Fist and Glue, so 2 sets each of them to
			// level 1.
			GameManager.SharedManager().abilityFistLevel = GameManager.SharedManager().abilityGlueLevel = c.abilities / 2;
			vc.levelNum = c.level;
			Call("SetupWave");
			var unlocked = (IList)Get(vc, "enemyUnlockArray");
			// Compared as one tuple, so a failure shows all four values together.
			Assert.Equal((c.total, c.burst, c.kinds, c.last), ((int)Get(vc, "enemyWaveTotal"), (int)Get(vc, "enemyBurstQuantity"), unlocked.Count, unlocked[unlocked.Count - 1].ToString()));
		}
	}

	[Fact]
	public void BlenderFaceFollowsHealingAttacksBlendsAndLowHp()
	{
		// Starting at hp 20 shows face 0002.
		Play(1, 20);
		Assert.Equal("BlenderFace0002", Face());
		var hp = Get(vc, "theHp");
		// This DamageMe call leaves hp unchanged, and 2 s later hp has risen to 100 with face
		// 0001.
		vc.DamageMe(10);
		Assert.Equal(hp, Get(vc, "theHp"));
		Wait(2);
		Assert.Equal(100f, Get(vc, "theHp"));
		Assert.Equal("BlenderFace0001", Face());
		vc.DamageMe(10);
		// A hit shows face 0004, which reverts to 0001 within 0.9 s as long as hp stays high.
		Assert.Equal("BlenderFace0004", Face());
		Wait(0.9f);
		Assert.Equal("BlenderFace0001", Face());
		vc.DamageMe(65);
		Wait(0.9f);
		Assert.Equal("BlenderFace0002", Face());
		// The controller's own object is passed as the entering enemy. The blend face 0003 then
		// stays in place through DamageMe(1), and 1.2 s later the low-hp face 0002 returns.
		vc.EnemyEnterBlender(vc.gameObject);
		vc.DamageMe(1);
		Assert.Equal("BlenderFace0003", Face());
		Wait(1.2f);
		Assert.Equal("BlenderFace0002", Face());
	}

	/// <summary>
	/// Pins every NextDouble draw at 0.99, so any random choice made through Math2.random comes out
	/// the same on every run.
	/// </summary>
	class Unlucky : System.Random { public override double NextDouble() { return 0.99; } }

	[Fact]
	public void ComboCountsBlendsAndResets1_5sAfterTheLastOne()
	{
		Play(1);
		// Math2.random is static, so the finally block restores it and later tests keep their
		// normal draws.
		var random = Math2.random;
		Math2.random = new Unlucky();
		try
		{
			vc.EnemyEnterBlender(vc.gameObject);
			// The second blend comes 1 s after the first. From then on, comboTotal is still 2 at
			// 1.2 s, has dropped to 0 by 1.7 s, and comboMax keeps the 2.
			Wait(1);
			vc.EnemyEnterBlender(vc.gameObject);
			Wait(0.2f);
			Assert.Equal("2 Combo", Text("ComboText(Clone)"));
			Wait(1);
			Assert.Equal(2, Get(vc, "comboTotal"));
			Wait(0.5f);
			Assert.Equal(0, Get(vc, "comboTotal"));
			Assert.Equal(2, vc.comboMax);
			Wait(0.7f);
			Assert.Null(Find("ComboText(Clone)"));
		}
		finally { Math2.random = random; }
	}

	[Fact]
	public void MoneyCountsUpInFiveDigitsAndPrintsLargerSumsInFull()
	{
		Play(1);
		vc.theMoney = 36;
		Wait(1 / 60f);
		// After one frame the shown sum has not yet reached 36, because the display counts up
		// toward theMoney.
		Assert.NotEqual("$00036", Text("MoneyText"));
		Wait(1);
		Assert.Equal("$00036", Text("MoneyText"));
		// Six digits do not fit the five-digit padding, so the sum is printed in full.
		vc.theMoney = 123456;
		Wait(2);
		Assert.Equal("$123456", Text("MoneyText"));
	}

	[Fact]
	public void ABomberExplodesOnceAndIsRemovedWhenItsClipEnds()
	{
		Play(1);
		var bomber = Spawn("EnemyGroundBomber");
		// Placed at x 100, next to the blender, where the bomber explodes.
		bomber.transform.position = new Vector3(100, 40, bomber.transform.position.z);
		Wait(0.5f);
		// 100 − 25 × 1.24 = 69. After the bomber has exploded, enemySpawned reads 0 even though
		// the bomber is still active.
		Assert.Equal(100 - 25 * 1.24f, (float)Get(vc, "theHp"), 3);
		Assert.Equal(0, vc.enemySpawned);
		Assert.True(bomber.activeSelf);
		Wait(1);
		Assert.False(bomber.activeSelf);
		Assert.DoesNotContain(bomber, vc.enemyArray);
		// hp is unchanged a second later, so the bomber struck only once before it was removed.
		Assert.Equal(100 - 25 * 1.24f, (float)Get(vc, "theHp"), 3);
	}

	[Fact]
	public void CloudsWrapRoundAndBloodBouncesOffTheBlenderAndReturnsToThePool()
	{
		Play(1);
		var cloud = Find("Cloud(Clone)").GetComponent<Cloud>();
		cloud.dx = 10;
		// Stepping right from 608.1 wraps to −40, and stepping left from −40.1 wraps to 608, both
		// exactly.
		cloud.transform.position = new Vector3(608.1f, 250, 40);
		Wait(1 / 60f);
		Assert.Equal(-40, cloud.transform.position.x);
		cloud.dx = -10;
		cloud.transform.position = new Vector3(-40.1f, 250, 40);
		Wait(1 / 60f);
		Assert.Equal(608, cloud.transform.position.x);

		// A kill fills particleArray with 12 blood particles.
		vc.KillMe(Spawn("EnemyHammer"), false, false);
		var particles = ((List<GameObject>)Get(vc, "particleArray")).Select(o => o.GetComponent<BloodParticle>()).ToList();
		Assert.Equal(12, particles.Count);
		var wall = particles[0];
		// One particle is sent left into the blender's side at x 88, the other to the left edge at
		// x 0.5.
		wall.transform.position = new Vector3(88, 100, -350);
		wall.dx = -50;
		wall.dy = 0;
		var edge = particles[1];
		edge.transform.position = new Vector3(0.5f, 250, -350);
		edge.dx = -50;
		Wait(1 / 60f);
		Assert.True(wall.transform.position.x > 90);
		// Both bounces reverse and shrink dx: −50 becomes 20 off the blender and 7.5 off the edge.
		// z stays at −350.
		Assert.Equal(20, wall.dx, 3);
		Assert.Equal(7.5f, edge.dx, 3);
		Assert.Equal(-350, edge.transform.position.z);
		Wait(3);
		// After 3 s every particle has left particleArray and is inactive.
		Assert.Empty((List<GameObject>)Get(vc, "particleArray"));
		Assert.All(particles, p => Assert.False(p.gameObject.activeSelf));
	}
}
