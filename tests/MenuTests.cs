/*
 * Drives the menu, options and credits screens the way a player would: it taps buttons by name
 * through Player.Run, steps frames, and checks scenes, UI text, audio state, the save file and the
 * log. Saved progress is seeded through SaveSystem before Player.Start. Results are read from the
 * GameManager singleton, the PlayerPrefs.txt file and the log lines written by analytics and ad
 * calls. Ad timing is controlled by rewriting the stored _mainMenuAd time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galrovio;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Fetched on each use, so it always gives the current singleton.
	/// </summary>
	static GameManager gm { get { return GameManager.SharedManager(); } }

	// taps a button that changes scene and runs frames until the new scene has started
	static void Go(string button, string scene)
	{
		Player.Run("tap " + button);
		// Gives up after 60 frames (1 s), and the assert then reports the scene it got stuck on.
		for (int i = 0; i < 60 && Engine.Scene != scene; i++) Engine.Frame(1 / 60f);
		Assert.Equal(scene, Engine.Scene);
		Engine.Frame(1 / 60f);
	}

	int Count(string s)
	{
		// Counts matching log lines, one per line.
		return log.ToString().Split('\n').Count(l => l.Contains(s));
	}

	static string Saved()
	{
		// Reads this test's save file. Assertions search it for lines of key, tab, value.
		return File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
	}

	static void Progress()
	{
		// Set but not saved, so only the engine holds these values until something saves.
		SaveSystem.SetFloat("theMoney", 700);
		SaveSystem.SetInt("levelNum", 3);
		SaveSystem.SetInt("abilityFistLevel", 2);
	}

	[Fact]
	public void StartUpOpensTheMenuAndSavesOnPauseResumeAndQuit()
	{
		// Cleared first so the assertion below shows that Start sets the game key.
		GA.SettingsGA.GameKey = null;
		Player.Start();
		Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
		Assert.True(Screen.autorotateToLandscapeLeft && Screen.autorotateToLandscapeRight);
		Assert.False(Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown);
		Assert.Contains("Upsight init: YOUR_UPSIGHT_APP_TOKEN", log.ToString());
		Assert.Equal("YOUR_GA_GAME_KEY", GA.SettingsGA.GameKey);
		Assert.True(XTransitionToolkit.GetInstance() && (GameObject)Get(GetStatic(typeof(TransitionSystem), "_sharedInstance"), "activeLoadingScreen"));
		Assert.Equal("MenuScene", Engine.Scene);
		Player.Run("wait 0.1");
		SaveSystem.SetInt("levelNum", 4);
		Player.Run("pause");
		// Pausing writes pending values to the file, and resuming and quitting do the same below.
		Assert.Contains("levelNum\t4", Saved());
		SaveSystem.SetInt("levelNum", 5);
		Player.Run("resume");
		Assert.Contains("levelNum\t5", Saved());
		// By this point, after start, pause and resume, two app-open lines are expected.
		Assert.Equal(2, Count("Upsight: app open"));
		SaveSystem.SetInt("levelNum", 6);
		Assert.False(Player.Run("quit"));
		Assert.Contains("levelNum\t6", Saved());
	}

	[Fact]
	public void MainMenuLoadsProgressPulsesTitlePlaysMusicAndStartsANewGame()
	{
		SaveSystem.SetFloat("theMoney", 250);
		Player.Start();
		Engine.Frame(1 / 60f);
		// The manager picks up the saved money by the first frame.
		Assert.Equal(250, gm.theMoney);
		Assert.Null(Find("GameCenterBtn"));
		Assert.Null(Find("AchievementBtn"));
		var title = Find("Title").GetComponent<tk2dSprite>();
		Player.Run("wait 0.5");
		// The title pulses: its scale is a little above 1 at 0.5 s and a little below 1 at 1 s.
		Assert.InRange(title.scale.x, 1.015f, 1.03f);
		Player.Run("wait 0.5");
		Assert.InRange(title.scale.x, 0.97f, 0.985f);
		Assert.Equal("MenuLoop_Blender_01", ((Dictionary<int, AudioSource>)GetStatic(typeof(SoundSystem), "soundTrackDict"))[1].clip.name);
		Assert.Equal("9", Text("BadgeText"));
		Player.Run("tap MoreBtn");
		Assert.Contains("Upsight content request: more_games", log.ToString());
		Assert.Contains("GA design event: ClickedMoreGames:MenuScene", log.ToString());
		Assert.Null(Find("NotificationBadge"));
		Player.Run("tap PlayBtn");
		// Play starts a transition, so the scene changes only within the next second.
		Assert.Equal("MenuScene", Engine.Scene);
		Player.Run("wait 1");
		Assert.Equal("PlayScene", Engine.Scene);
		// No menu ad appears on the first visit.
		Assert.Equal(0, Count("menu_screen"));
	}

	[Fact]
	public void MenuAdComesFromTheSecondVisitAtMostOnceIn2MinutesAndNotWithNoAds()
	{
		Player.Start();
		Frames(1);
		Go("OptionBtn", "OptionScene");
		Go("BackBtn", "MenuScene");
		Frames(0.2f);
		// On the second visit the ad shows between 0.2 and 0.4 s after returning to the menu.
		Assert.Equal(0, Count("menu_screen"));
		Frames(0.2f);
		Assert.Equal(1, Count("menu_screen"));
		Go("OptionBtn", "OptionScene");
		Go("BackBtn", "MenuScene");
		Frames(0.4f);
		Assert.Equal(1, Count("menu_screen"));
		// Moving the stored ad time back by 121 s puts it past the 2-minute gap, so the next visit
		// shows a second ad.
		SaveSystem.SetDouble("_mainMenuAd", SaveSystem.GetDouble("_mainMenuAd") - 121);
		Go("OptionBtn", "OptionScene");
		Go("BackBtn", "MenuScene");
		Frames(0.4f);
		Assert.Equal(2, Count("menu_screen"));
		// Zero clears the gap, so only isNoAds is left to stop this ad.
		SaveSystem.SetDouble("_mainMenuAd", 0);
		SaveSystem.SetBool("isNoAds", true);
		Go("OptionBtn", "OptionScene");
		Go("BackBtn", "MenuScene");
		Frames(0.4f);
		Assert.Equal(2, Count("menu_screen"));
	}

	[Fact]
	public void PlayWithProgressGoesToTheShop()
	{
		SaveSystem.SetInt("levelNum", 1);
		Player.Start();
		Frames(0.5f);
		// A saved levelNum of 1 sends Play to UpgradeScene rather than PlayScene.
		Go("PlayBtn", "UpgradeScene");
		Assert.True(gm.startNewMusic);
	}

	[Fact]
	public void BadgeCountsFakeNotificationsFromTheLastClear()
	{
		// A last badge clear stored 55 min ago gives a count of 3. After the reload, one stored 5
		// min ago gives no badge.
		PlayerPrefs.SetString("qwe123", DateTime.Now.AddMinutes(-55).ToString());
		Player.Start();
		Engine.Frame(1 / 60f);
		Assert.Equal("3", Text("BadgeText"));
		PlayerPrefs.SetString("qwe123", DateTime.Now.AddMinutes(-5).ToString());
		Application.LoadLevel("MenuScene");
		Frames(0.1f);
		Assert.Null(Find("NotificationBadge"));
	}

	[Fact]
	public void OptionsToggleSoundAndMusicOpenCreditsResetAndGoBack()
	{
		Progress();
		Player.Start();
		Frames(0.5f);
		Go("OptionBtn", "OptionScene");
		var music = ((Dictionary<int, AudioSource>)GetStatic(typeof(SoundSystem), "soundTrackDict"))[1];
		Player.Run("tap SoundBtn");
		Assert.Equal("Sound Off", Text("SoundBtnText"));
		// Sound off works through AudioListener.volume, and music off through the mute flag of the
		// track 1 source.
		Assert.Equal(0, AudioListener.volume);
		Player.Run("tap MusicBtn");
		Assert.Equal("Music Off", Text("MusicBtnText"));
		Assert.True(music.mute);
		Player.Run("tap SoundBtn");
		Player.Run("tap MusicBtn");
		Assert.Equal("Sound On", Text("SoundBtnText"));
		Assert.Equal("Music On", Text("MusicBtnText"));
		Assert.Equal(1, AudioListener.volume);
		Assert.False(music.mute);
		Player.Run("tap CreditBtn");
		Assert.NotNull(Find("CreditMenu(Clone)"));
		Assert.Contains("GA design event: ClickedCredits", log.ToString());
		Player.Run("tap CloseBtn");
		Player.Run("tap ResetBtn");
		Assert.Equal("Reset Current Game", AndroidDialog.current.title);
		// Yes clears the manager and removes the levelNum key from the file, rather than writing
		// it as 0.
		Player.Run("answer yes");
		Assert.Equal(0, gm.theMoney);
		Assert.Equal(0, gm.levelNum + gm.abilityFistLevel);
		Assert.Equal(0, SaveSystem.GetInt("levelNum"));
		Assert.DoesNotContain("levelNum", Saved());
		Go("BackBtn", "MenuScene");
	}

	[Fact]
	public void ResetAnsweredNoKeepsProgress()
	{
		Progress();
		Player.Start();
		Frames(0.5f);
		Go("OptionBtn", "OptionScene");
		Player.Run("tap ResetBtn");
		Player.Run("answer no");
		// No closes the dialog and leaves both the manager and the save untouched.
		Assert.Null(AndroidDialog.current);
		Assert.Equal(700, gm.theMoney);
		Assert.Equal(3, SaveSystem.GetInt("levelNum"));
	}

	void Credits(string keys)
	{
		// Each letter taps the button named by that letter plus Btn.
		foreach (char c in keys) Player.Run("tap " + c + "Btn");
	}

	[Fact]
	public void CreditsCodeGivesMoneyAndNoAdsThenCloses()
	{
		SaveSystem.SetFloat("theMoney", 100);
		Player.Start();
		Frames(0.5f);
		Go("OptionBtn", "OptionScene");
		Player.Run("tap CreditBtn");
		Credits("AABCACBA");
		// The code adds 500000 to the saved 100, sets isNoAds and saves straight away.
		Assert.Equal(500100, gm.theMoney);
		Assert.True(gm.isNoAds);
		Assert.Equal(500100, SaveSystem.GetFloat("theMoney"));
		Assert.Contains("isNoAds\t1", Saved());
		Assert.NotNull(Find("Audio: CashRegister_01"));
		Assert.Contains("GA design event: UsedSecretMenu", log.ToString());
		Player.Run("tap CloseBtn");
		Frames(0.1f);
		Assert.Null(Find("CreditMenu(Clone)"));
	}

	[Fact]
	public void AnotherCreditsSequenceDoesNothing()
	{
		Player.Start();
		Frames(0.5f);
		Go("OptionBtn", "OptionScene");
		Player.Run("tap CreditBtn");
		// Even the correct code, typed right after a sequence ending in a wrong tap, gives
		// nothing.
		Credits("AABCACBB");
		Credits("AABCACBA");
		Assert.Equal(0, gm.theMoney);
		Assert.False(gm.isNoAds);
		Assert.DoesNotContain("UsedSecretMenu", log.ToString());
	}
}
