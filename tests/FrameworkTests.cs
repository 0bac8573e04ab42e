/*
 * Checks the game's scheduler, save store, countdown timers and GameManager persistence by driving
 * the engine frame by frame and reading results through counters, the save keys and the captured
 * log. Scheduler tests queue delegates on Util2, step time with Frames and assert how often each
 * ran. Timer and save tests write values, call SaveSystem.Save and Engine.Reset to mimic a
 * restart, and read them back. Some tests write Now() minus a few seconds into a timer key to make
 * the timer look older.
 */
using System;
using System.Linq;
using Galrovio;
using UnityEngine;
using Xunit;

public class FrameworkTests : GameTest
{
	/// <summary>
	/// Counters bumped by the scheduled delegates. xUnit builds a new instance for each test, so
	/// each test starts them at zero.
	/// </summary>
	int a, b;

	[Fact]
	public void ScheduleRunsOnceOrWithIntervalDelayAndRepeat()
	{
		Action once = () => a++, rep = () => b++;
		Util2.ScheduleOnce(once, 0.5f);
		// Repeat 2 gives three runs in all. The checks below see one run by 1.1 s and three by 3.1
		// s, and then the timer is gone.
		Util2.Schedule(rep, 0.5f, 1f, 2);
		// Frames steps in 1/60 s, so 0.45 s is 27 frames, just short of the 0.5 s timers.
		Frames(0.45f);
		Assert.Equal((0, 0), (a, b));
		Frames(0.65f);
		Assert.Equal((1, 1), (a, b));
		Frames(2f);
		Assert.Equal((1, 3), (a, b));
		Assert.False(Util2.ContainsSelector(rep));
		int n = 0;
		// With no repeat count the timer keeps firing every 0.25 s. That is four firings in 1.02
		// s, but frame rounding can leave three.
		Util2.Schedule(() => n++, 0.25f);
		Frames(1.02f);
		Assert.InRange(n, 3, 4);
	}

	[Fact]
	public void EqualDelegateReplacesFirstButDuplicatesKeepBoth()
	{
		Action f = () => a++, g = () => b++;
		Util2.ScheduleOnce(f, 1f);
		Util2.scheduleOnceWithDuplicates(g, 1f);
		Frames(0.8f);
		// Calling ScheduleOnce again with the same delegate restarts its one timer at 1 s from now
		// (1.8 s), so f misses 1.0 s. The duplicate-allowing call adds a second timer for g
		// instead.
		Util2.ScheduleOnce(f, 1f);
		Util2.scheduleOnceWithDuplicates(g, 1f);
		Frames(0.5f);
		Assert.Equal((0, 1), (a, b));
		Frames(1f);
		Assert.Equal((1, 2), (a, b));
	}

	[Fact]
	public void UnscheduleStopsTimersAlsoFromInsideOne()
	{
		Action f = () => a++, self = null;
		// self removes itself from inside its own callback, and b ending at 1 shows it never runs
		// again.
		self = () => { b++; Util2.Unschedule(self); };
		Util2.Schedule(f, 0.1f);
		Util2.Schedule(self, 0.5f);
		Frames(0.35f);
		Assert.True(a > 0 && Util2.ContainsSelector(f));
		Util2.Unschedule(f);
		Assert.False(Util2.ContainsSelector(f));
		int left = a;
		Frames(1.5f);
		Assert.Equal((left, 1), (a, b));
		Assert.False(Util2.ContainsSelector(self));
		Action bad = () => throw new Exception();
		// A throwing delegate is cancelled and logged. Splitting the log on the message gives two
		// pieces, so it was logged exactly once.
		Util2.Schedule(bad, 0f);
		Frames(0.5f);
		Assert.False(Util2.ContainsSelector(bad));
		Assert.Equal(2, log.ToString().Split("GameScheduler: Error Caught - Cancelling Timer").Length);
	}

	[Fact]
	public void RealTimeRunsWhileGameTimeStopsAtTimeScaleZero()
	{
		// PauseGame works as a toggle: a's game-time timer runs only after the second call. The
		// third argument true makes b's timer count real time instead.
		Util2.PauseGame();
		Util2.ScheduleOnce(() => a++, 0.5f);
		Util2.ScheduleOnce(() => b++, 0.5f, true);
		Frames(1f);
		Assert.Equal((0, 1), (a, b));
		Util2.PauseGame();
		Frames(1f);
		Assert.Equal(1, a);
	}

	[Fact]
	public void ScheduleForDurationRepeatsThenStops()
	{
		Action f = () => a++, g = () => b++;
		Util2.ScheduleForDuration(f, 1f, 0.25f);
		// The zero timeScale also freezes f's duration: a stays 0 for 3 s, and f still gets its 3
		// or 4 runs (1 s at 0.25 s steps) once time resumes.
		Time.timeScale = 0;
		Util2.ScheduleForDuration(g, 1f, 0.25f, true);
		Frames(3f);
		Assert.Equal(0, a);
		Assert.InRange(b, 3, 4);
		Assert.False(Util2.ContainsSelector(g));
		Time.timeScale = 1;
		Frames(3f);
		Assert.InRange(a, 3, 4);
		Assert.False(Util2.ContainsSelector(f));
	}

	[Fact]
	public void SceneLoadDropsOnlyTimersFlaggedDeleteOnLevelChange()
	{
		Engine.AddScene("Empty", () => { });
		Util2.ScheduleOnce(() => a++, 0.5f);
		// The fourth argument false keeps b's timer across the level load, while a's timer with
		// default arguments is dropped.
		Util2.ScheduleOnce(() => b++, 0.5f, false, false);
		Action kept = () => { };
		Util2.ScheduleForDuration(kept, 1f, 0.1f, false, false);
		Application.LoadLevel("Empty");
		Frames(1.5f);
		Assert.Equal((0, 1), (a, b));
		Assert.False(Util2.ContainsSelector(kept));
	}

	[Fact]
	public void SaveSystemKeepsSavedValuesThroughARestart()
	{
		// Keys never set read back as zero values.
		Assert.Equal((0, 0f, 0.0, false), (SaveSystem.GetInt("i"), SaveSystem.GetFloat("f"), SaveSystem.GetDouble("d"), SaveSystem.GetBool("b")));
		SaveSystem.SetInt("i", 7);
		SaveSystem.SetFloat("f", 2.5f, -1);
		// Checked with exact equality later, so the double must survive the save at full
		// precision.
		SaveSystem.SetDouble("d", 1234567.8901234567);
		SaveSystem.SetBool("b", true);
		Assert.Equal(7, SaveSystem.GetInt("i", -1));
		SaveSystem.Save();
		// Set after the save, so the restart discards it and it reads as 0.
		SaveSystem.SetInt("lost", 3);
		Engine.Reset();
		Assert.Equal((7, 2.5f, 1234567.8901234567, true, 0), (SaveSystem.GetInt("i"), SaveSystem.GetFloat("f"), SaveSystem.GetDouble("d"), SaveSystem.GetBool("b"), SaveSystem.GetInt("lost")));
		SaveSystem.DeleteAllSaves();
		SaveSystem.Save();
		Engine.Reset();
		Assert.Equal((0, 0f, 0.0, false), (SaveSystem.GetInt("i"), SaveSystem.GetFloat("f"), SaveSystem.GetDouble("d"), SaveSystem.GetBool("b")));
	}

	static double Now()
	{
		// Seconds since a fixed UTC point, the same unit the timer keys hold, so subtracting from
		// it backdates a timer.
		return DateTime.UtcNow.Subtract(new DateTime(2013, 1, 1)).TotalSeconds;
	}

	[Fact]
	public void UtilTimerPassesOnceThenCountsDownThroughASave()
	{
		// The first check on an unused key passes and starts the timer, and the next check fails.
		// Time left is measured against whatever length each call passes: 120 s, 2 min or 1 h.
		Assert.True(Util2.TimerCheckMin("t", 2));
		Assert.False(Util2.TimerCheckSec("t", 120));
		Assert.InRange(Util2.TimerTimeLeftInSec("t", 120), 119, 120);
		Assert.InRange(Util2.TimerTimeLeftInMin("t", 2), 1.98, 2);
		Assert.InRange(Util2.TimerTimeLeftInHour("t", 1), 0.99, 1);
		SaveSystem.Save();
		Engine.Reset();
		Assert.False(Util2.TimerCheckHour("t", 1));
		// Backdating by 121 s passes the 120 s length. Time left clamps to 0, the check passes
		// once, and the following check fails again.
		SaveSystem.SetDouble("t", Now() - 121);
		Assert.Equal(0, Util2.TimerTimeLeftInSec("t", 120));
		Assert.True(Util2.TimerCheckSec("t", 120));
		Assert.False(Util2.TimerCheckSec("t", 120));
	}

	[Fact]
	public void TimerSystemCountsDownThroughASave()
	{
		Assert.Equal(0, TimerSystem.TimeLeftInSec("x"));
		Assert.Contains("x - Timer Time Left: not setup", log.ToString());
		TimerSystem.SetupTimerInHour("x", 22);
		TimerSystem.SetupTimerInMin("y", 2);
		TimerSystem.SetupTimerInSec("z", 30);
		SaveSystem.Save();
		Engine.Reset();
		Assert.InRange(TimerSystem.TimeLeftInHour("x"), 21.99, 22);
		// 22 h is 1320 min, so both reads come from the same saved key.
		Assert.InRange(TimerSystem.TimeLeftInMin("x"), 1319.9, 1320);
		Assert.InRange(TimerSystem.TimeLeftInSec("y"), 119, 120);
		Assert.InRange(TimerSystem.TimeLeftInSec("z"), 29, 30);
		SaveSystem.SetDouble("z", Now() - 31);
		Assert.Equal(0, TimerSystem.TimeLeftInSec("z"));
	}

	[Fact]
	public void GameManagerSavesLoadsAndResetsProgress()
	{
		GameManager gm = GameManager.SharedManager();
		Assert.Same(gm, GameManager.SharedManager());
		gm.abilityNukeLevel = gm.abilityMoneyLevel = 3;
		Assert.Equal(0, gm.abilitiesUnlocked);
		gm.abilityFistLevel = gm.abilityGlueLevel = 1;
		Assert.Equal(2, gm.abilitiesUnlocked);
		// Every public int field except numberTimesLoaded gets a distinct value from 1 upward. A
		// field saved under the wrong key, or not saved at all, then fails the check after the
		// reload.
		var ints = typeof(GameManager).GetFields().Where(f => f.FieldType == typeof(int) && f.Name != "numberTimesLoaded").ToList();
		ints.ForEach(f => f.SetValue(gm, ints.IndexOf(f) + 1));
		(gm.theMoney, gm.theHp, gm.isNoAds) = (1500, 40, true);
		gm.SaveVariables();
		Engine.Reset();
		// Clearing the singleton forces a new manager that can only get its values from the save.
		SetStatic(typeof(GameManager), "_sharedManager", null);
		gm = GameManager.SharedManager();
		gm.LoadVariables();
		Assert.All(ints, f => Assert.Equal(ints.IndexOf(f) + 1, f.GetValue(gm)));
		Assert.Equal((1500f, 40f, true, 8), (gm.theMoney, gm.theHp, gm.isNoAds, gm.abilitiesUnlocked));
		// With savingDisabled set, SaveVariables writes nothing, so the reload still gives 1500.
		// The flag reads false afterwards.
		gm.savingDisabled = true;
		gm.theMoney = 1;
		gm.SaveVariables();
		gm.LoadVariables();
		Assert.Equal((1500f, false), (gm.theMoney, gm.savingDisabled));
		int trophies = gm.numVictoryTrophies;
		// ResetVariables zeroes progress but keeps isNoAds and the trophy count.
		gm.ResetVariables();
		gm.LoadVariables();
		Assert.Equal((0f, 0, 0, true, trophies), (gm.theMoney, gm.levelNum, gm.abilitiesUnlocked, gm.isNoAds, gm.numVictoryTrophies));
	}
}
