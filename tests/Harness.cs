/*
 * Base class for the game tests. It resets shared engine and game statics, gives each test its own
 * save folder, and captures Console output into log so tests can assert on printed lines. It also
 * offers reflection and frame-stepping helpers. Parallel runs are turned off because tests share
 * these statics and the redirected Console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Galrovio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine, clean game statics and its own PlayerPrefs folder.
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	private readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		// A new temp folder per test means PlayerPrefs.txt starts empty, and Dispose deletes the
		// folder.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("blender-test").FullName;
		Engine.Reset();
		SetStatic(typeof(GameManager), "_sharedManager", null);
		((List<SelectorTimer>)GetStatic(typeof(ScheduleSystem), "timerList")).Clear();
		SetStatic(typeof(InputSystem), "_touches", null);
		SetStatic(typeof(SoundSystem), "effectsPlayingNum", 0);
		((Dictionary<int, AudioSource>)GetStatic(typeof(SoundSystem), "soundTrackDict")).Clear();
		// The fixed seed makes Math2 draws the same from run to run.
		Math2.random = new System.Random(1);
		Player.Paced = true;
		Console.SetOut(log);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(Application.persistentDataPath, true);
	}

	protected static object GetStatic(Type type, string name)
	{
		// Matches public or non-public static fields. A wrong name makes GetField return null, and
		// the call then throws.
		return type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
	}

	protected static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	protected static object Get(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	protected static void Frames(float seconds)
	{
		// The 0.0001 margin keeps float drift from adding an extra frame, so Frames(1) steps
		// exactly 60 frames.
		for (float t = 0; t < seconds - 0.0001f; t += 1 / 60f) Engine.Frame(1 / 60f);
	}

	// Starts the game the way the player does, then opens a scene.
	protected static void Open(string scene)
	{
		Player.Start();
		Application.LoadLevel(scene);
		Engine.Frame(1 / 60f);
	}

	protected static GameObject Find(string name)
	{
		return GameObject.Find(name);
	}

	protected static string Text(string name)
	{
		return Find(name).GetComponent<tk2dTextMesh>().text;
	}
}
