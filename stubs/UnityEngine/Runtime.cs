// Stand-in for Unity's runtime services (Unity is not available here): Time, Input, Screen,
// Application, Debug and PlayerPrefs. Input is fed by StandIn.Engine; PlayerPrefs are kept in a file
// in the data folder; Debug writes to stderr.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
	}

	public enum KeyCode
	{
		None, Backspace, Return, Escape, Space, LeftArrow, RightArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		/// <summary>
		/// Both read the same set here, unlike Unity, where GetKeyDown is true only in the frame
		/// the key went down and GetKey while it is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static bool GetKey(KeyCode key) { return Engine.keysDown.Contains(key); }
		/// <summary>
		/// Only button 0 is modeled; other buttons always give false.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.mouseUp; }
		public static bool GetMouseButton(int button) { return button == 0 && Engine.MouseHeld; }
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		public static int touchCount { get { return Engine.touches.Length; } }
		public static Touch GetTouch(int index) { return Engine.touches[index]; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = Path.GetFullPath("gamedata");
		/// <summary>
		/// Same folder as persistentDataPath, unlike Unity.
		/// </summary>
		public static string dataPath { get; internal set; } = Path.GetFullPath("gamedata");
		public static int targetFrameRate { get; set; } = -1;
		/// The splash logo is on screen for the first 2 s of game time.
		public static bool isShowingSplashScreen { get { return Time.time < 2f; } }
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Debug.Log("Application.OpenURL " + url);
		}

		/// The renderer is not rebuilt: the capture is a blank image of the screen's size times superSize.
		public static void CaptureScreenshot(string filename, int superSize = 1)
		{
			Texture2D tex = new Texture2D(Screen.width * Math.Max(1, superSize), Screen.height * Math.Max(1, superSize));
			File.WriteAllBytes(filename, tex.EncodeToPNG());
			Debug.Log("Application.CaptureScreenshot " + filename);
		}
	}

	public static class Debug
	{
		static void Write(string level, object message)
		{
			string line = level + Convert.ToString(message, CultureInfo.InvariantCulture);
			Engine.Log.Add(line);
			Console.Error.WriteLine(line);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		/// <summary>
		/// Only logs; Unity's Break pauses the editor.
		/// </summary>
		public static void Break() { Write("", "Debug.Break"); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		internal static void Load()
		{
			values.Clear();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
						values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
				}
		}

		/// <summary>
		/// Writes the whole file on every set, whereas Unity saves on Save or quit.
		/// </summary>
		static void Set(string key, string value)
		{
			values[key] = value;
			File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + kv.Value.Replace("\n", "\\n")));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
	}
}
