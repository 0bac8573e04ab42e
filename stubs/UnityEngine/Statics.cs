// Stand-in for the Unity engine runtime: Time, Application, Screen, Input, PlayerPrefs, Debug, Resources, AudioListener and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { IPhonePlayer, Android }
	public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Time
	{
		internal static double now, real;
		static float delta, scale = 1f;

		public static float deltaTime { get { return delta; } }
		public static float timeScale { get { return scale; } set { scale = value; } }
		public static float time { get { return (float)now; } }
		/// <summary>
		/// This value grows only by the steps passed to Advance in this stub, unlike Unity, where
		/// it follows the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)real; } }

		internal static void Advance(float dt)
		{
			real += dt;
			delta = dt * scale;
			now += delta;
		}

		internal static void Reset()
		{
			now = real = 0;
			delta = 0f;
			scale = 1f;
		}
	}

	public static class Application
	{
		public static bool isPlaying { get; set; } = true;
		public static bool isEditor { get; set; }
		public static bool isWebPlayer { get; set; }
		/// <summary>
		/// This is always Android in this stub, unlike Unity, where it gives the platform the
		/// player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool isLoadingLevel { get { return Engine.loads.Count > 0 || Engine.loading; } }
		public static string persistentDataPath { get; set; } = DefaultDataPath();

		/// <summary>
		/// This stub only logs the address, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void LoadLevel(string name) { Engine.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.QueueLoad(levelName, false); }

		static string DefaultDataPath()
		{
			string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			return Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "blender-game");
		}

		internal static void Reset()
		{
			isPlaying = true;
			isEditor = isWebPlayer = false;
			targetFrameRate = -1;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are settable here and start at 568 x 320, unlike Unity, where width and height are
		/// read-only and give the display's size.
		/// </summary>
		public static int width { get; set; } = 568;
		public static int height { get; set; } = 320;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToPortrait { get; set; } = true;

		internal static void Reset()
		{
			width = 568;
			height = 320;
			orientation = ScreenOrientation.LandscapeLeft;
			autorotateToLandscapeRight = autorotateToLandscapeLeft = autorotateToPortraitUpsideDown = autorotateToPortrait = true;
		}
	}

	public static class Input
	{
		static Touch[] current = new Touch[0], next = new Touch[0];
		static Vector3 mouse, nextMouse;
		static readonly bool[] down = new bool[7], wasDown = new bool[7], nextDown = new bool[7];
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, float> nextAxes = new Dictionary<string, float>();

		/// <summary>
		/// Input can be set here and shows after the next Advance; in Unity, touches and
		/// mousePosition are read-only, and SetMouseButton and SetAxis do not exist.
		/// </summary>
		public static Touch[] touches
		{
			get { return current; }
			set { next = value == null ? new Touch[0] : (Touch[])value.Clone(); }
		}

		public static Vector3 mousePosition { get { return mouse; } set { nextMouse = value; } }

		public static void SetMouseButton(int button, bool isDown) { if (Valid(button)) nextDown[button] = isDown; }
		public static bool GetMouseButton(int button) { return Valid(button) && down[button]; }
		public static bool GetMouseButtonDown(int button) { return Valid(button) && down[button] && !wasDown[button]; }
		public static bool GetMouseButtonUp(int button) { return Valid(button) && !down[button] && wasDown[button]; }

		public static void SetAxis(string name, float value) { nextAxes[name] = value; }
		/// <summary>
		/// An axis that was never set gives 0 in this stub, unlike Unity, which throws for an axis
		/// that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

		static bool Valid(int button) { return button >= 0 && button < down.Length; }

		internal static void Advance()
		{
			current = next;
			mouse = nextMouse;
			Array.Copy(down, wasDown, down.Length);
			Array.Copy(nextDown, down, down.Length);
			axes = new Dictionary<string, float>(nextAxes);
		}

		internal static void Reset()
		{
			current = next = new Touch[0];
			mouse = nextMouse = Vector3.zero;
			Array.Clear(down);
			Array.Clear(wasDown);
			Array.Clear(nextDown);
			axes = new Dictionary<string, float>();
			nextAxes.Clear();
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> cache;

		static Dictionary<string, object> values
		{
			get
			{
				if (cache == null) Read();
				return cache;
			}
		}

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }
		public static void DeleteKey(string key) { values.Remove(key); }

		public static void Save()
		{
			var text = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string kind = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				text.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, text.ToString());
		}

		internal static void Drop() { cache = null; }

		static void Read()
		{
			cache = new Dictionary<string, object>();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] part = line.Split('\t');
				if (part.Length != 3) continue;
				string key = Unescape(part[1]), value = Unescape(part[2]);
				if (part[0] == "int") cache[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (part[0] == "float") cache[key] = float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
				else cache[key] = value;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var text = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { text.Append(s[i]); continue; }
				char c = s[++i];
				text.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return text.ToString();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			return path != null && Engine.assets.TryGetValue(path, out Object asset) && asset.alive ? asset : null;
		}
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}
}
