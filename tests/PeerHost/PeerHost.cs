// Test helper: a second copy of the game (the start's levels plus the race fixture) run in real time
// and driven by commands on standard input: wait S, until TEXT (drawn text or texture), click X Y,
// key K, drive K N (the player's craft along the fixture's track points), screen, quit.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class PeerHost
{
	private static readonly Stopwatch objClock = Stopwatch.StartNew();

	private static void Frame()
	{
		// Frame n is held until n × 0.02 s after the clock started. When behind, no sleep is
		// taken, so the copy catches up with wall time.
		EngineHost.Frame(0.02f);
		double dNext = EngineHost.FrameCount * 0.02;
		int iSleep = (int)((dNext - objClock.Elapsed.TotalSeconds) * 1000);
		if (iSleep > 0)
			Thread.Sleep(iSleep);
	}

	private static void Frames(Func<bool> done, float fSeconds)
	{
		// Stops early when done. "until" gives up after 90 s and goes on to the next command
		// anyway.
		for (float f = 0; f < fSeconds && !done(); f += 0.02f)
			Frame();
	}

	public static int Main()
	{
		Program.AddLevels();
		RaceFixture.AddTo(scrProgramController.strLVL_GAMETRACK1);
		EngineHost.Run(scrProgramController.strLVL_SPLASHSCREEN_DF);
		string strLine;
		while (!EngineHost.HasQuit && (strLine = Console.ReadLine()) != null)
		{
			// Only the first space splits, so "until" keeps a text with spaces whole, such as
			// "Speel samen".
			string[] arrWords = strLine.Split(' ', 2);
			string[] arrArgs = arrWords.Length > 1 ? arrWords[1].Split(' ') : new string[0];
			switch (arrWords[0])
			{
				case "wait":
					Frames(() => false, float.Parse(arrArgs[0], CultureInfo.InvariantCulture));
					break;
				case "until":
					Frames(() => EngineHost.Drawn.Any(d => d.Text == arrWords[1] || d.Texture == arrWords[1]), 90);
					break;
				case "click":
					Input.Click(float.Parse(arrArgs[0]), float.Parse(arrArgs[1]));
					Frame();
					Frame();
					break;
				case "key":
					Input.Tap(Enum.Parse<KeyCode>(arrArgs[0]));
					Frame();
					break;
				case "drive":
					GameObject objCraft = ((scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController))).GameController_.PlayerHovercraftObject;
					for (int i = 0; i < int.Parse(arrArgs[1]); i++)
					{
						// One track point per frame, one unit up: "drive 118 100" places the craft
						// on points 118 to 217.
						objCraft.transform.position = RaceFixture.Point(int.Parse(arrArgs[0]) + i) + new Vector3(0, 1, 0);
						Frame();
					}
					break;
				case "screen":
					foreach (DrawItem objItem in EngineHost.Drawn)
						Console.WriteLine(objItem);
					break;
				case "quit":
					EngineHost.Quit();
					break;
			}
			// Every command ends with a "done" line carrying the game time, and the tests split
			// the output on these lines.
			Console.WriteLine("done " + strLine + " at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		}
		// This also ends the game when input runs out without a quit command.
		EngineHost.Quit();
		return 0;
	}
}
