// Stand-in for Unity's engine API (UnityEngine), written for this game: Time, Input, Screen,
// Application, QualitySettings, Debug and Resources (missing art comes as blank placeholders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 with no setter, unlike Unity, where this value can be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0
	}

	// Keys and clicks come from the host: Press/Release between frames, Click for one frame
	public static class Input
	{
		private static HashSet<KeyCode> setHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> setDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> setReleaseAfterFrame = new HashSet<KeyCode>();
		internal static Vector2? vecClick;

		public static void Press(KeyCode key) { if (setHeld.Add(key)) setDown.Add(key); }
		public static void Release(KeyCode key) { setHeld.Remove(key); }
		// Held for one frame only
		public static void Tap(KeyCode key) { Press(key); setReleaseAfterFrame.Add(key); }
		public static void Click(float x, float y) { vecClick = new Vector2(x, y); Tap(KeyCode.Mouse0); }

		internal static void EndFrame()
		{
			setDown.Clear();
			foreach (KeyCode key in setReleaseAfterFrame) setHeld.Remove(key);
			setReleaseAfterFrame.Clear();
			vecClick = null;
		}
		internal static void Reset() { setHeld.Clear(); setDown.Clear(); setReleaseAfterFrame.Clear(); vecClick = null; }

		public static bool GetKey(KeyCode key) { return setHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return setDown.Contains(key); }
		public static bool GetMouseButtonDown(int iButton) { return iButton == 0 && setDown.Contains(KeyCode.Mouse0); }
		public static bool anyKey { get { return setHeld.Count > 0; } }
		public static bool anyKeyDown { get { return setDown.Count > 0; } }

		public static float GetAxis(string strAxis)
		{
			// Only "Horizontal" answers, from the arrow keys and A/D with no smoothing, so the
			// value jumps between -1, 0 and 1, while Unity reads the axes named in its input
			// settings and smooths keyboard input.
			if (strAxis != "Horizontal") return 0;
			float f = 0;
			if (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D)) f += 1;
			if (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A)) f -= 1;
			return f;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1680 by 1050, not the real screen's size as in Unity.
		/// </summary>
		public static int width { get { return 1680; } }
		public static int height { get { return 1050; } }
		public static bool showCursor { get; set; } = true;
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool runInBackground { get; set; }
		// Loads at the end of the frame
		public static void LoadLevel(string strName) { EngineHost.LoadLevel(strName); }
		public static void Quit() { EngineHost.RequestQuit(); }
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { get; set; } = QualityLevel.Fantastic;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> dicCache = new Dictionary<string, Object>();

		// Missing art: a blank placeholder named after the path's last part, the same on every load
		public static Object Load(string strPath)
		{
			if (dicCache.TryGetValue(strPath, out Object obj)) return obj;
			if (strPath.StartsWith("Prefabs/")) return null;
			string strName = strPath.Substring(strPath.LastIndexOf('/') + 1);
			if (strPath.StartsWith("Audio/")) obj = new AudioClip { name = strName };
			else if (strPath.StartsWith("Fonts/")) obj = new Font { name = strName };
			else obj = new Texture2D { name = strName };
			dicCache[strPath] = obj;
			return obj;
		}
	}
}
