// Drives the stand-in engine in-process with a fixed frame step, from the levels the start adds.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine with Dutch texts, sound and music on, and the levels added.
/// Console output is captured so Dispose can fail the test on any printed exception.
/// </summary>
public abstract class GameTest : IDisposable
{
	public const float fSTEP = 0.02f;
	private readonly TextWriter objConsole = Console.Out;
	private readonly StringWriter objPrinted = new StringWriter();

	protected GameTest()
	{
		Console.SetOut(objPrinted);
		EngineHost.Reset();
		scrSettings.currentLanguage = scrLanDutch.GetInstance();
		scrSettings.bMusicEnabled = true;
		scrSettings.bSoundeffectsEnabled = true;
		Program.AddLevels();
	}

	// Quits like the player does (OnApplicationQuit closes broadcasting and networking)
	public virtual void Dispose()
	{
		// Quit runs before Reset so the quit handlers close this test's networking. The console is
		// restored before the assert, so a failing test does not leave it captured.
		EngineHost.Quit();
		EngineHost.Reset();
		Console.SetOut(objConsole);
		// no script threw
		Assert.DoesNotContain("Exception: ", objPrinted.ToString());
	}

	protected static void Run(float fSeconds)
	{
		// The 1e-4 margin absorbs the error of summing 0.02. Run(1) gives 50 frames, not 51.
		for (float f = 0; f < fSeconds - 1e-4f; f += fSTEP)
			EngineHost.Frame(fSTEP);
	}

	protected static void RunUntil(Func<bool> condition, float fMaxSeconds)
	{
		// The condition is checked before each frame, so one already true runs no frame. The limit
		// counts simulated time, not wall time.
		for (float f = 0; !condition(); f += fSTEP)
		{
			Assert.True(f < fMaxSeconds, "condition not met in " + fMaxSeconds + " s");
			EngineHost.Frame(fSTEP);
		}
	}

	// Frames in real time, for races with another copy of the game
	protected static void RunRealTime(Func<bool> condition, float fMaxSeconds)
	{
		// Frame i is held back until i × 0.02 s of wall time has passed. When behind, the sleep is
		// 0 and frames run back to back to catch up.
		System.Diagnostics.Stopwatch objClock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 1; !condition(); i++)
		{
			Assert.True(i * fSTEP < fMaxSeconds, "condition not met in " + fMaxSeconds + " s");
			EngineHost.Frame(fSTEP);
			System.Threading.Thread.Sleep(Math.Max(0, (int)(i * fSTEP * 1000 - objClock.ElapsedMilliseconds)));
		}
	}

	protected static scrProgramController ProgramController
	{
		get { return (scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController)); }
	}

	// From the start to the main menu, the VG splash skipped by a key
	protected static void StartToMainMenu()
	{
		// The DF splash leads to VG by itself. The 2.2 s on VG reach the pause in which a key
		// skips the rest.
		EngineHost.Run(scrProgramController.strLVL_SPLASHSCREEN_DF);
		RunUntil(() => Application.loadedLevelName == scrProgramController.strLVL_SPLASHSCREEN_VG, 6);
		Run(2.2f);
		Tap(KeyCode.Space);
		RunUntil(() => Shows("Nieuw spel"), 3);
	}

	protected static bool Shows(string strText) { return EngineHost.Drawn.Any(d => d.Text == strText); }
	protected static bool ShowsTexture(string strTexture) { return EngineHost.Drawn.Any(d => d.Texture == strTexture); }
	/// <summary>
	/// The arrow buttons of the menus are drawn with empty text.
	/// </summary>
	protected static DrawItem[] Buttons(string strText) { return EngineHost.Drawn.Where(d => d.Kind == "Button" && d.Text == strText).ToArray(); }

	protected static void Tap(KeyCode key)
	{
		Input.Tap(key);
		EngineHost.Frame(fSTEP);
	}

	// Clicks the middle of a drawn button (the n-th with that text) and runs the frame that handles it
	protected static void Click(string strText, int iIndex = 0)
	{
		DrawItem[] arr = Buttons(strText);
		Assert.True(arr.Length > iIndex, "no button \"" + strText + "\"");
		ClickAt(arr[iIndex].Rect);
	}

	protected static void ClickAt(Rect r)
	{
		// Two frames run after the click, so callers can assert on the result straight away.
		Input.Click(r.x + r.width / 2, r.y + r.height / 2);
		EngineHost.Frame(fSTEP);
		EngineHost.Frame(fSTEP);
	}

	// What the game printed while the action ran
	protected static string Printed(Action action)
	{
		// Whatever was capturing before is restored afterwards. Output of the action therefore
		// never reaches the Dispose check for exceptions.
		TextWriter objOld = Console.Out;
		StringWriter objOut = new StringWriter();
		Console.SetOut(objOut);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(objOld);
		}
		return objOut.ToString();
	}
}

// Runs the built start as the player does, fed typed commands; optionally inside a network namespace
public static class PlayerProcess
{
	// The test helper PeerHost: the game with the race fixture
	public static string PeerHost { get { return typeof(Program).Assembly.Location.Replace("/tests/bin/", "/tests/PeerHost/bin/").Replace("Game.dll", "PeerHost.dll"); } }

	public static System.Diagnostics.Process Start(string strPrefix, string strCommands, string strAnnounce = null, string strGame = null)
	{
		// By default this is the game itself; the network race test passes the PeerHost build
		// instead.
		strGame = strGame ?? typeof(Program).Assembly.Location;
		// The prefix runs in front of dotnet inside bash -c, for example "ip netns exec hov1". The
		// path is unquoted, so it must hold no spaces or double quotes.
		System.Diagnostics.ProcessStartInfo objInfo = new System.Diagnostics.ProcessStartInfo("bash", "-c \"" + strPrefix + " dotnet " + strGame + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
		};
		if (strAnnounce != null)
			objInfo.Environment[Program.strLANANNOUNCEVARIABLE] = strAnnounce;
		System.Diagnostics.Process objProcess = System.Diagnostics.Process.Start(objInfo);
		// All commands are written and stdin is closed at once. The game reads them at its own
		// pace and then sees end of input.
		objProcess.StandardInput.Write(strCommands);
		objProcess.StandardInput.Close();
		return objProcess;
	}

	public static string Output(System.Diagnostics.Process objProcess, int iTimeoutSeconds)
	{
		// The read starts before the wait, so a full output pipe cannot keep the game from
		// exiting.
		System.Threading.Tasks.Task<string> taskOut = objProcess.StandardOutput.ReadToEndAsync();
		Assert.True(objProcess.WaitForExit(iTimeoutSeconds * 1000), "the game did not quit");
		// A nonzero exit code fails the test as well as a timeout.
		Assert.Equal(0, objProcess.ExitCode);
		return taskOut.Result;
	}
}
