// Stands in for the Unity player (not in these sources): sets up the screen and the layout, runs frames at 60 a second and turns typed lines into taps, touches and app events.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Player
{
	public const float FrameTime = 1 / 60f;
	// Frames keep pace with the wall clock (the game times throws with DateTime.Now); a test may turn it off.
	public static bool Paced = true;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double nextFrame;
	static bool fingerDown;
	static Vector2 fingerPos, fingerDelta;
	static float fingerTime;

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
			try
			{
				if (!Run(line)) return;
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e);
			}
		}
		Run("quit");
	}

	// Screen, layout, InitScene; two frames: the scene loads at the end of the first, InitController starts in the second.
	public static void Start()
	{
		Screen.width = 568;
		Screen.height = 320;
		fingerDown = false;
		AndroidDialog.current = null;
		Layout.Register();
		Application.LoadLevel("InitScene");
		Step();
		Step();
	}

	// One typed line; false for quit.
	public static bool Run(string line)
	{
		var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
		float x, y;
		switch (words[0].ToLowerInvariant())
		{
			case "wait":
				float seconds;
				if (arg == null || !float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { Console.WriteLine("usage: wait SECONDS"); break; }
				for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Step();
				break;
			case "tap":
				Tap(arg);
				break;
			case "touch":
				if (!Point(words, out x, out y)) break;
				if (fingerDown) { Console.WriteLine("the finger is already down (release first)"); break; }
				Finger(TouchPhase.Began, new Vector2(x, y));
				break;
			case "move":
				if (!Point(words, out x, out y)) break;
				if (!fingerDown) { Console.WriteLine("no finger is down (touch first)"); break; }
				Finger(TouchPhase.Moved, new Vector2(x, y));
				break;
			case "release":
				if (!fingerDown) { Console.WriteLine("no finger is down"); break; }
				Finger(TouchPhase.Ended, fingerPos);
				break;
			case "answer":
				Answer(arg);
				break;
			case "show":
				Console.Write(Show());
				break;
			case "pause":
				Engine.Broadcast("OnApplicationPause", true);
				break;
			case "resume":
				Engine.Broadcast("OnApplicationPause", false);
				break;
			case "quit":
				Engine.Broadcast("OnApplicationQuit");
				return false;
			default:
				Console.WriteLine("commands: wait S, tap NAME, touch X Y, move X Y, release, answer yes|no, show, pause, resume, quit");
				break;
		}
		return true;
	}

	// One frame of 1/60 s game time; with Paced, no sooner than 1/60 s of real time after the last one.
	// The finger's state for the frame: a change given by Finger, else Stationary while held, else none.
	static void Step(TouchPhase? change = null)
	{
		if (Paced)
		{
			double now = clock.Elapsed.TotalSeconds;
			if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
			nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds) + FrameTime;
		}
		if (change != null) SetTouch(change.Value, fingerPos, fingerDelta);
		else if (fingerDown) SetTouch(TouchPhase.Stationary, fingerPos, Vector2.zero);
		Engine.Frame(FrameTime);
		Input.touches = new Touch[0];
	}

	static bool Point(string[] words, out float x, out float y)
	{
		x = y = 0;
		if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return true;
		Console.WriteLine("usage: " + words[0] + " X Y (stage units, origin lower left, 568 x 320)");
		return false;
	}

	// The change shows in one frame, then one more frame runs: Galrovio.InputSystem polls in its own Update, which
	// can come after the scripts that read it (it is created by the first of them), so they see a change a frame late.
	static void Finger(TouchPhase phase, Vector2 pos)
	{
		fingerDelta = phase == TouchPhase.Began ? Vector2.zero : pos - fingerPos;
		fingerPos = pos;
		fingerDown = phase != TouchPhase.Ended;
		Step(phase);
		fingerTime = Time.realtimeSinceStartup;
		Step();
	}

	static void SetTouch(TouchPhase phase, Vector2 pos, Vector2 delta)
	{
		var t = new Touch();
		t.fingerId = 0;
		t.position = pos;
		t.deltaPosition = delta;
		t.deltaTime = phase == TouchPhase.Began ? 0 : Time.realtimeSinceStartup - fingerTime;
		t.tapCount = 1;
		t.phase = phase;
		Input.touches = new[] { t };
	}

	static void Tap(string name)
	{
		if (name == null) { Console.WriteLine("usage: tap NAME"); return; }
		var go = Engine.Objects.LastOrDefault(o => o && o.activeInHierarchy && o.name == name && o.GetComponent<tk2dUIItem>() != null);
		if (go == null) { Console.WriteLine("no button named " + name + " on screen"); return; }
		if (!go.GetComponent<tk2dUIItem>().Click()) { Console.WriteLine(name + " is disabled"); return; }
		Step();
	}

	static void Answer(string arg)
	{
		var dialog = AndroidDialog.current;
		if (dialog == null) { Console.WriteLine("no dialog is open"); return; }
		if (arg == "yes") dialog.Answer(true);
		else if (arg == "no") dialog.Answer(false);
		else { Console.WriteLine("usage: answer yes|no"); return; }
		Step();
	}

	// The screen: each active object that shows something (text, sprite) or is a button, in creation order.
	public static string Show()
	{
		var sb = new StringBuilder();
		sb.Append("scene " + Engine.Scene + "\n");
		foreach (var go in Engine.Objects)
		{
			if (!go || !go.activeInHierarchy) continue;
			var item = go.GetComponent<tk2dUIItem>();
			var text = go.GetComponent<tk2dTextMesh>();
			var sprite = go.GetComponent<tk2dBaseSprite>();
			if (item == null && sprite == null && (text == null || IsLabel(go))) continue;
			var p = go.transform.position;
			sb.Append(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:0.#}, {2:0.#})", go.name, p.x, p.y));
			if (text != null) sb.Append(" \"" + text.committedText.Replace("\n", "\\n") + "\"" + Alpha(text.color.a));
			if (sprite != null) sb.Append(" sprite " + sprite.spriteName + Alpha(sprite.color.a));
			if (item != null)
			{
				var label = go.GetComponentInChildren<tk2dTextMesh>();
				sb.Append(" [button" + (label != null && label != text ? " \"" + label.committedText + "\"" + Alpha(label.color.a) : "") + "]");
				var box = go.GetComponent<BoxCollider>();
				if (box != null && !box.enabled) sb.Append(" [disabled]");
			}
			sb.Append("\n");
		}
		var dialog = AndroidDialog.current;
		if (dialog != null) sb.Append(("  dialog \"" + dialog.title + "\": \"" + dialog.message + "\" [yes: " + dialog.yes + "] [no: " + dialog.no + "]").Replace("\r", " ").Replace("\n", " ") + "\n");
		return sb.ToString();
	}

	static string Alpha(float a) { return string.Format(CultureInfo.InvariantCulture, " opacity {0:0.##}", Mathf.Clamp(a, 0f, 1f)); }

	// a button's label is shown on the button's line
	static bool IsLabel(GameObject go)
	{
		var parent = go.transform.parent;
		return parent != null && parent.GetComponent<tk2dUIItem>() != null && parent.GetComponentInChildren<tk2dTextMesh>() == go.GetComponent<tk2dTextMesh>();
	}
}
