// The start: adds the levels the game loads by name (their root objects that create the game's own
// classes) and runs the player from scnSplashScreenDF on the stand-in engine, reading typed commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Registers the levels, loads the first, then paces frames near 60 per second, taking at most one
/// typed command per pass between frames.
/// </summary>
public static class Program
{
	// Environment variable that changes the LAN announce address (scrSettings.strLANAnnounceAddress)
	public const string strLANANNOUNCEVARIABLE = "HOVER_LAN_ANNOUNCE";

	/// <summary>
	/// Registration order sets Application.loadedLevel: splash DF is 0, splash VG 1, startup 2 and
	/// main menu 3.
	/// </summary>
	public static void AddLevels()
	{
		EngineHost.AddLevel(scrProgramController.strLVL_SPLASHSCREEN_DF, () =>
		{
			GameObject objSplash = new GameObject("SplashScreenDF");
			objSplash.AddComponent(typeof(GUITexture));
			objSplash.AddComponent(typeof(scrSplashScreenDF));
		});
		EngineHost.AddLevel(scrProgramController.strLVL_SPLASHSCREEN_VG, () =>
		{
			GameObject objSplash = new GameObject("SplashScreenVG");
			objSplash.AddComponent(typeof(GUITexture));
			objSplash.AddComponent(typeof(scrSplashScreenVG));
		});
		EngineHost.AddLevel(scrProgramController.strLVL_STARTUP, () =>
		{
			GameObject objProgram = new GameObject("ProgramController");
			// The tag and audio sources come before the script because AddComponent runs Awake at
			// once for an object already in the scene, so the script's Awake finds them in place.
			objProgram.tag = "tagProgramController";
			objProgram.AddComponent(typeof(AudioSource));
			objProgram.AddComponent(typeof(AudioSource));
			objProgram.AddComponent(typeof(scrProgramController));
		});
		// Loading this level only clears the root objects that are not kept on load; nothing new
		// is built.
		EngineHost.AddLevel(scrProgramController.strLVL_MAINMENU, () => { });
	}

	public static int Main(string[] arrArgs)
	{
		string strAnnounce = Environment.GetEnvironmentVariable(strLANANNOUNCEVARIABLE);
		if (!string.IsNullOrEmpty(strAnnounce))
			scrSettings.strLANAnnounceAddress = strAnnounce;

		AddLevels();
		// The first level is built at once, before any frame runs, and no OnLevelWasLoaded is sent
		// for it.
		EngineHost.Run(scrProgramController.strLVL_SPLASHSCREEN_DF);

		//Typed commands, one a line, read beside the frames
		BlockingCollection<string> queCommands = new BlockingCollection<string>();
		// ReadLine blocks, so lines are read on a background thread; at end of input
		// CompleteAdding lets the loop quit after the last queued command.
		new Thread(() =>
		{
			string strLine;
			while ((strLine = Console.ReadLine()) != null)
				queCommands.Add(strLine);
			queCommands.CompleteAdding();
		}) { IsBackground = true }.Start();

		Stopwatch objClock = Stopwatch.StartNew();
		// No command is taken before dWaitUntil; wait and hold move it forward while frames keep
		// running.
		double dLastFrame = 0, dWaitUntil = 0;
		KeyCode keyHeld = KeyCode.None;
		while (!EngineHost.HasQuit)
		{
			double dNow = objClock.Elapsed.TotalSeconds;
			if (dNow >= dWaitUntil)
			{
				if (keyHeld != KeyCode.None)
				{
					Input.Release(keyHeld);
					keyHeld = KeyCode.None;
				}
				string strCommand;
				if (queCommands.TryTake(out strCommand))
				{
					string[] arrWords = strCommand.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					keyHeld = RunCommand(arrWords, ref dWaitUntil, dNow);
				}
				else if (queCommands.IsCompleted)
				{
					// Reached only once input has ended and every queued command has run, since
					// IsCompleted needs both.
					EngineHost.Quit();
				}
			}
			if (EngineHost.HasQuit)
				break;
			// Sleeps until 1/60 s after the last frame: last frame at 1.000 s and now 1.010 s
			// gives 6 ms (6.67 truncated); a late frame gives a negative value, clamped to 0.
			Thread.Sleep(Math.Max(0, (int)((dLastFrame + 1.0 / 60.0 - objClock.Elapsed.TotalSeconds) * 1000)));
			dNow = objClock.Elapsed.TotalSeconds;
			// Game time advances at most 0.1 s per frame, so a 2 s stall counts as one 0.1 s step.
			EngineHost.Frame((float)Math.Min(dNow - dLastFrame, 0.1));
			dLastFrame = dNow;
		}
		return 0;
	}

	//Carries out one command; returns the key that is held down, if any
	private static KeyCode RunCommand(string[] arrWords, ref double dWaitUntil, double dNow)
	{
		if (arrWords.Length == 0)
			return KeyCode.None;
		KeyCode key;
		float fSeconds;
		switch (arrWords[0])
		{
			case "wait":
				// The invariant culture parses '0.5' the same in every locale; a bad or missing
				// number falls through to the unknown-command message.
				if (arrWords.Length == 2 && float.TryParse(arrWords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fSeconds))
				{
					dWaitUntil = dNow + fSeconds;
					return KeyCode.None;
				}
				break;
			case "key":
				if (arrWords.Length == 2 && Enum.TryParse(arrWords[1], true, out key))
				{
					Input.Tap(key);
					return KeyCode.None;
				}
				break;
			case "hold":
				// The key is returned so Main releases it once dWaitUntil passes: 'hold W 2' keeps
				// W down for about 2 s.
				if (arrWords.Length == 3 && Enum.TryParse(arrWords[1], true, out key) && float.TryParse(arrWords[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fSeconds))
				{
					Input.Press(key);
					dWaitUntil = dNow + fSeconds;
					return key;
				}
				break;
			case "click":
				float fX, fY;
				if (arrWords.Length == 3 && float.TryParse(arrWords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fX) && float.TryParse(arrWords[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fY))
				{
					Input.Click(fX, fY);
					return KeyCode.None;
				}
				break;
			case "screen":
				Console.WriteLine("-- screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, level " + Application.loadedLevelName + " --");
				foreach (DrawItem objItem in EngineHost.Drawn)
					Console.WriteLine(objItem);
				Console.WriteLine("-- end of screen --");
				return KeyCode.None;
			case "quit":
				EngineHost.Quit();
				return KeyCode.None;
		}
		Console.WriteLine("Unknown command: " + string.Join(" ", arrWords) + " (wait S, key K, hold K S, click X Y, screen, quit)");
		return KeyCode.None;
	}
}
