/*
 * Drives the static helper systems directly, mostly outside any scene: SoundSystem's soundtrack
 * slots and capped effects, TransitionSystem's scene transitions, faders and loading screen,
 * InputSystem's touches, mouse emulation and emulated axes, and GlobalSystem's name registry.
 * Tests advance time with Frames or single Engine.Frame calls and read private statics by
 * reflection. A destroyed Unity object compares equal to null, which is how most tests see that a
 * sound has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovio;
using UnityEngine;
using Xunit;

public class SystemsTests : GameTest
{
	/// <summary>
	/// Read by reflection and boxed, so it is compared with int literals.
	/// </summary>
	static object Playing { get { return GetStatic(typeof(SoundSystem), "effectsPlayingNum"); } }

	static AudioClip Clip(float seconds) { return new AudioClip("Clip", seconds); }

	[Fact]
	public void SoundTrackFadesInAndCrossfades()
	{
		// A 1 s fade-in puts volume between 0.4 and 0.6 at 0.5 s and at exactly 1 after 1.1 s.
		var a = SoundSystem.PlaySoundTrack(Clip(1), 1, 0, 1, 1f);
		Assert.True(a.isPlaying && a.loop && a.ignoreListenerVolume);
		Frames(0.5f);
		Assert.InRange(a.volume, 0.4f, 0.6f);
		Frames(0.6f);
		Assert.Equal(1f, a.volume);
		// With timeScale 0 the crossfade still runs, so fades follow real frame time rather than
		// scaled time.
		Time.timeScale = 0;
		var b = SoundSystem.PlaySoundTrack(Clip(1), 1, 0, 1, 1f, 0, 1f);
		Frames(0.5f);
		Assert.InRange(a.volume, 0.4f, 0.6f);
		Assert.InRange(b.volume, 0.4f, 0.6f);
		Frames(0.6f);
		// The faded-out track is destroyed once the crossfade ends.
		Assert.True(a == null);
		Assert.Equal(1f, b.volume);
		SoundSystem.FadeSoundTrack(1, 0.2f, 0.5f);
		Frames(0.6f);
		Assert.Equal(0.2f, b.volume, 4);
		// Starting a track in slot 1 with no fade replaces b within one frame.
		var c = SoundSystem.PlaySoundTrack(Clip(1), 1, 1, 1, 0);
		Frames(1 / 60f);
		Assert.True(b == null && c != null);
		Assert.Equal(1, Playing);
		SoundSystem.FadeSoundTrack(2);
		// Fading an empty slot only logs a message.
		Assert.Contains("Sound System - No Sound Track Found!", log.ToString());
	}

	[Fact]
	public void EffectsAreCappedAndEndWithTheirClip()
	{
		var clip = Clip(1);
		// 28 effects play, and the 29th is refused unless marked important. Soundtracks are not
		// subject to that limit.
		var played = Enumerable.Range(0, 28).Select(i => SoundSystem.PlayEffect(clip)).ToList();
		Assert.All(played, s => Assert.True(s.isPlaying && s.transform.parent.name == "Audio Map"));
		Assert.False(SoundSystem.PlayEffect(clip).isPlaying);
		Assert.True(SoundSystem.PlayEffect(clip, importantSound: true).isPlaying);
		Assert.True(SoundSystem.PlaySoundTrack(clip, 1, 1, 1, 0).isPlaying);
		Frames(1.1f);
		Assert.All(played, s => Assert.True(s == null));
		Assert.Equal(1, Playing);
		// 2 s × 3 loops / pitch 2 − 0.5 s = 2.5 s
		var looped = SoundSystem.PlayEffect(Clip(2), 0.5f, 3, 0.5f, 2);
		Assert.True(looped.loop && looped.time == 0.5f && looped.volume == 0.5f && looped.pitch == 2);
		Frames(2.4f);
		Assert.True(looped != null);
		Frames(0.2f);
		Assert.True(looped == null);
	}

	[Fact]
	public void Play3dEffectsSitAtTheirTargetAndEnd()
	{
		var enemy = new GameObject("Enemy");
		enemy.transform.position = new Vector3(5, 6, 0);
		// The last argument sets how long the sound lasts: the 2 s sound is gone after 2.1 s, the
		// 3 s one after 3.1 s. Neither is counted in effectsPlayingNum.
		var onEnemy = SoundSystem.Play3dEffect(Clip(1), enemy, 0, 2);
		// On an object the sound is parented to it. At a point it sits under an object beneath
		// Audio Map.
		Assert.Same(enemy.transform, onEnemy.transform.parent);
		Assert.Equal(new Vector3(5, 6, 0), onEnemy.transform.position);
		var atPoint = SoundSystem.Play3dEffect(Clip(1), new Vector3(1, 2, 3), 0, 3);
		Assert.Equal(new Vector3(1, 2, 3), atPoint.transform.position);
		Assert.Equal("Audio Map", atPoint.transform.parent.parent.name);
		Assert.True(onEnemy.loop && atPoint.loop && onEnemy.isPlaying);
		Assert.Equal(0, Playing);
		Frames(2.1f);
		Assert.True(onEnemy == null && atPoint != null);
		Frames(1f);
		Assert.True(atPoint == null);
	}

	[Fact]
	public void MutesAndVolumes()
	{
		var music = SoundSystem.PlaySoundTrack(Clip(1), 1, 1, 1, 0);
		var fx = SoundSystem.PlayEffect(Clip(1));
		SoundSystem.SetMasterVolume(0.5f);
		SoundSystem.SetSoundVolume(0.5f);
		SoundSystem.SetMusicVolume(0.8f);
		Frames(1 / 60f);
		// Listener volume is master × sound, 0.5 × 0.5 = 0.25. Music is 0.8 × 0.5 = 0.4.
		Assert.Equal(0.25f, AudioListener.volume);
		Assert.Equal(0.4f, music.volume, 4);
		SoundSystem.SetSoundMuted(true);
		SoundSystem.SetMasterVolume(0.8f);
		// While sound is muted the listener stays at 0 through a master change. Unmuting applies
		// the new master: 0.8 × 0.5 = 0.4.
		Assert.Equal(0f, AudioListener.volume);
		SoundSystem.SetSoundMuted(false);
		Assert.Equal(0.4f, AudioListener.volume);
		SoundSystem.SetMusicMuted(true);
		Assert.True(music.mute && !fx.mute);
		// Music mute affects soundtracks only, including ones started while it is on, and never
		// effects.
		Assert.True(SoundSystem.PlaySoundTrack(Clip(1), 2).mute);
		SoundSystem.SetMusicMuted(false);
		Assert.False(music.mute);
	}

	[Fact]
	public void TransitionSceneCoversTheLoad()
	{
		Player.Paced = false;
		Open("MenuScene");
		Player.Run("tap OptionBtn");
		Frames(0.1f);
		// The scene switches between 0.1 s and 0.3 s after the tap.
		Assert.Equal("MenuScene", Engine.Scene);
		Frames(0.2f);
		Assert.Equal("OptionScene", Engine.Scene);
		Time.timeScale = 0;
		log.GetStringBuilder().Clear();
		TransitionSystem.TransitionScene("MenuScene", 1f);
		// This request comes while the first transition is still under way and is dropped, so
		// PlayScene never appears in the log.
		TransitionSystem.TransitionScene("PlayScene", 1f);
		Frames(0.4f);
		// Even with timeScale 0 the swap happens between 0.4 s and 0.6 s. The fade-in is logged
		// before the fade-out.
		Assert.Equal("OptionScene", Engine.Scene);
		Frames(0.2f);
		Assert.Equal("MenuScene", Engine.Scene);
		string s = log.ToString();
		Assert.DoesNotContain("PlayScene", s);
		Assert.True(s.IndexOf("XTransitionToolkit: FadeInLinear") < s.IndexOf("XTransitionToolkit: FadeOutLinear"));
	}

	[Fact]
	public void FaderRunsItsDelegateBehindTheCover()
	{
		Layout.Register();
		var cover = TransitionSystem.TransitionFader(TransitionType.FadeInLinear, TransitionType.FadeOutLinear, () => Debug.Log("swap"), 1f);
		// A second fader requested while one is running returns null, and its delegate never runs.
		Assert.Null(TransitionSystem.TransitionFader(TransitionType.FadeInLinear, TransitionType.FadeOutLinear, () => Debug.Log("second"), 1f));
		var flash = TransitionSystem.TransitionInstant(TransitionType.FadeInLinear, 0.1f);
		Frames(0.45f);
		Assert.DoesNotContain("swap", log.ToString());
		Frames(0.1f);
		string s = log.ToString();
		// The delegate runs between 0.45 s and 0.55 s, after the last fade-out is logged.
		Assert.InRange(s.LastIndexOf("XTransitionToolkit: FadeOutLinear"), 0, s.IndexOf("swap"));
		// The held cover is the task killed, not the queued flash.
		Frames(0.2f);
		Assert.True(cover.DoneActual && flash.DoneActual);
		// An exception in the delegate is caught and logged as a fader error.
		Assert.NotNull(TransitionSystem.TransitionFader(TransitionType.FadeInLinear, TransitionType.FadeOutLinear, () => throw new Exception(), 0.2f));
		Frames(0.6f);
		Assert.Contains("Fader Delegate Error", log.ToString());
		Assert.DoesNotContain("second", log.ToString());
	}

	[Fact]
	public void TransitionInstantPlaysItsPreset()
	{
		Layout.Register();
		var t = TransitionSystem.TransitionInstant(TransitionType.FadeOutLinear, 0.5f);
		// The preset name, transition time and a pause-on-last-frame flag left off are set from
		// the arguments. Calling it with only a time uses FadeInLinear.
		Assert.True(t.presetName == "FadeOutLinear" && t.m_transParam.TransTime == 0.5f && !t.m_transParam.PauseOnLastFrame);
		Assert.Equal("FadeInLinear", TransitionSystem.TransitionInstant(0.2f).presetName);
		Time.timeScale = 0;
		Frames(0.55f);
		// It finishes by 0.55 s with timeScale 0, and the toolkit has no tasks left by 0.8 s.
		Assert.True(t.DoneActual);
		Frames(0.25f);
		Assert.Equal(0, XTransitionToolkit.GetInstance().TaskCount);
	}

	[Fact]
	public void LoadingScreenHoldsTheSceneForItsMinimumTime()
	{
		Open("MenuScene");
		TransitionSystem.LoadingScreenMe("OptionScene", 1f);
		var screen = Find("LoadingScreen(Clone)");
		// The screen is placed at 284, 160, −990.
		Assert.Equal(new Vector3(284, 160, -990), screen.transform.position);
		// Later loading and transition requests made while the screen holds are dropped: the scene
		// stays OptionScene.
		TransitionSystem.LoadingScreenMe("PlayScene", 0f);
		TransitionSystem.TransitionScene("PlayScene", 0.2f);
		Frames(0.9f);
		Assert.Equal("MenuScene", Engine.Scene);
		// The 1 s minimum keeps MenuScene at 0.9 s. By 1.1 s OptionScene is loaded and the screen
		// is hidden.
		Frames(0.2f);
		Assert.Equal("OptionScene", Engine.Scene);
		Assert.False(screen.activeSelf);
		Frames(0.5f);
		Assert.Equal("OptionScene", Engine.Scene);
	}

	class TouchLog : MonoBehaviour
	{
		/// <summary>
		/// Collects every touch that InputSystem reports on each frame.
		/// </summary>
		public List<_Touch> seen = new List<_Touch>();
		void Update() { seen.AddRange(InputSystem.touches); }
	}

	[Fact]
	public void TouchesReachTheGameInStageUnits()
	{
		Player.Paced = false;
		Open("MenuScene");
		Assert.Equal(0, InputSystem.touchCount);
		var seen = new GameObject("TouchLog").AddComponent<TouchLog>().seen;
		Player.Run("touch 100 50");
		Player.Run("move 150 80");
		Player.Run("release");
		// Each player line spans two frames, and the second frame reports Stationary.
		Assert.Equal(new[] { TouchPhase.Began, TouchPhase.Stationary, TouchPhase.Moved, TouchPhase.Stationary, TouchPhase.Ended }, seen.Select(t => t.phase));
		Assert.Equal(new Vector2(100, 50), seen[0].position);
		// The move from 100,50 to 150,80 gives a delta of 50,30.
		Assert.Equal(new Vector2(50, 30), seen[2].deltaPosition);
		Assert.Equal(new Vector2(100, 50), seen[2].previousPosition);
	}

	static _Touch Mouse(float x, float y, bool down)
	{
		// Sets the mouse, runs one frame and returns the last touch reported, or null when there
		// is none.
		Input.mousePosition = new Vector3(x, y, 0);
		Input.SetMouseButton(0, down);
		Engine.Frame(1 / 60f);
		return InputSystem.touches.LastOrDefault();
	}

	[Fact]
	public void EditorMouseEmulatesATouch()
	{
		// The tap timer is reset so an earlier test's tap cannot count toward this one.
		SetStatic(typeof(InputSystem), "mouseTapTime", 0f);
		new GameObject("Camera").AddComponent<tk2dCamera>();
		Application.isEditor = true;
		Input.touches = new[] { new Touch() };
		var t = Mouse(100, 50, true);
		// The mouse touch uses fingerId 100 and is listed after the real touch, giving touchCount
		// 2.
		Assert.True(t.fingerId == 100 && t.phase == TouchPhase.Began && t.tapCount == 0 && t.position == new Vector2(100, 50));
		Assert.Equal(2, InputSystem.touchCount);
		Input.touches = null;
		t = Mouse(120, 60, true);
		Assert.True(t.phase == TouchPhase.Moved && t.deltaPosition == new Vector2(20, 10));
		Assert.Equal(TouchPhase.Stationary, Mouse(120, 60, true).phase);
		Assert.Equal(TouchPhase.Ended, Mouse(120, 60, false).phase);
		Assert.Null(Mouse(120, 60, false));
		// A quick press at 125 after release at 120 counts as a second tap. One at 300, or one
		// after 1.1 s, does not.
		Assert.Equal(1, Mouse(125, 60, true).tapCount);
		Mouse(125, 60, false);
		Assert.Equal(0, Mouse(300, 60, true).tapCount);
		Mouse(300, 60, false);
		Frames(1.1f);
		Assert.Equal(0, Mouse(300, 60, true).tapCount);
		Application.isEditor = false;
		// Outside the editor the mouse makes no touch.
		Assert.Null(Mouse(300, 60, true));
	}

	[Fact]
	public void EmulatedAxesFollowInput()
	{
		Application.isEditor = true;
		var go = new GameObject("_Input System");
		go.SetActive(false);
		// The axes are set while the object is inactive, so they are in place before the component
		// first runs.
		go.AddComponent<InputSystem>().emulatedAxes = new[] { "Fire1" };
		go.SetActive(true);
		Input.SetAxis("Fire1", 0.5f);
		Engine.Frame(1 / 60f);
		Assert.Equal(0.5f, InputSystem.GetAxis("Fire1"));
		// Down is true only on the frame the axis becomes non-zero, and Up only on the frame it
		// returns to zero.
		Assert.True(InputSystem.GetButton("Fire1") && InputSystem.GetButtonDown("Fire1") && !InputSystem.GetButtonUp("Fire1"));
		Engine.Frame(1 / 60f);
		Assert.True(InputSystem.GetButton("Fire1") && !InputSystem.GetButtonDown("Fire1"));
		Input.SetAxis("Fire1", 0);
		Engine.Frame(1 / 60f);
		Assert.True(!InputSystem.GetButton("Fire1") && InputSystem.GetButtonUp("Fire1"));
		Engine.Frame(1 / 60f);
		Assert.False(InputSystem.GetButtonUp("Fire1"));
		Application.isEditor = false;
		Input.SetAxis("Fire1", 1);
		Engine.Frame(1 / 60f);
		// Outside the editor the emulated axis reads 0 whatever the input.
		Assert.Equal(0f, InputSystem.GetAxis("Fire1"));
	}

	[Fact]
	public void GlobalNamesFollowTheirObjects()
	{
		Open("MenuScene");
		Frames(0.1f);
		var gc = GlobalSystem.GetName<GameObject>("GameCenterBtn");
		// An inactive object is still registered under its name.
		Assert.True(gc.name == "GameCenterBtn" && !gc.activeSelf);
		UnityEngine.Object.Destroy(gc);
		Engine.Frame(1 / 60f);
		// Destroying the object removes its name by the next frame.
		Assert.Null(GlobalSystem.GetName<GameObject>("GameCenterBtn"));
		Assert.NotNull(GlobalSystem.GetName<NotificationBadge>("NotificationBadge"));
		Application.LoadLevel("OptionScene");
		Engine.Frame(1 / 60f);
		Assert.Null(GlobalSystem.GetName<NotificationBadge>("NotificationBadge"));
		// Loading a scene removes the badge's name without a missing-key warning.
		Assert.DoesNotContain("Unable to remove", log.ToString());
	}

	[Fact]
	public void GlobalSystemSetsOverwritesAndRemoves()
	{
		var a = new GameObject("A");
		var b = new GameObject("B");
		GlobalSystem.SetName("boss", a);
		Assert.Same(a, GlobalSystem.GetName<GameObject>("boss"));
		GlobalSystem.SetName("boss", b);
		// Setting a name twice keeps the newer object and logs a warning. Removing a missing name
		// only logs.
		Assert.Contains("Overwriting instance name: boss", log.ToString());
		Assert.Same(b, GlobalSystem.GetName<GameObject>("boss"));
		GlobalSystem.RemoveName("boss");
		Assert.Null(GlobalSystem.GetName<GameObject>("boss"));
		GlobalSystem.RemoveName("boss");
		Assert.Contains("Unable to remove (key not found)", log.ToString());
		// When not playing, a GlobalName renames its object to instanceName and sets itself as its
		// target.
		Application.isPlaying = false;
		var edited = a.AddComponent<GlobalName>();
		edited.instanceName = "Hero";
		Engine.Frame(1 / 60f);
		Assert.True(a.name == "Hero" && edited.targetObject == a);
	}
}
