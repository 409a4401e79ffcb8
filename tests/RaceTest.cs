// A race on the fixture level, started through the game's own menus
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class RaceTest : GameTest
{
	protected RaceTest()
	{
		RaceFixture.AddTo(scrProgramController.strLVL_GAMETRACK1);
	}

	protected static scrGameController GameController { get { return ProgramController.GameController_; } }
	protected static GameObject Craft { get { return GameController.PlayerHovercraftObject; } }
	protected static scrHovercraftController CraftController { get { return GameController.PlayerHovercraftController; } }

	protected static void StartRace(int iLaps, bool bPowerups)
	{
		StartToMainMenu();
		Click("Nieuw spel");
		ChooseAndStart(iLaps, bPowerups);
	}

	// In the single-player menu: Race Track, the laps and power-ups, then Start
	protected static void ChooseAndStart(int iLaps, bool bPowerups)
	{
		// The right column of unlabelled buttons at x 1252: [0] track, [1] laps, [2] power-ups.
		DrawItem[] arrRight = Buttons("").Where(d => d.Rect.x == 1252).ToArray();
		if (!Shows("Race Track"))
			ClickAt(arrRight[0].Rect);
		// The menu starts at 3 laps, and each click moves one lap: up on the right arrow, down on
		// the same row at x 895. Three laps needs no click.
		for (int i = 3; i != iLaps; i += iLaps > 3 ? 1 : -1)
			ClickAt(iLaps > 3 ? arrRight[1].Rect : arrRight[1].Rect with { x = 895 });
		if (!bPowerups)
			ClickAt(arrRight[2].Rect);
		Click("START");
		// This fails if the track has not loaded within 1.2 s.
		RunUntil(() => Application.loadedLevelName == scrProgramController.strLVL_GAMETRACK1, 1.2f);
		Run(0.1f);
	}

	protected static void StartRacing(int iLaps, bool bPowerups)
	{
		StartRace(iLaps, bPowerups);
		RunUntil(() => GameController.CurrentRaceState_ == scrGameController.enuRaceState.Racing, 9);
	}

	// A pickup with the random draw landing on the wanted power-up (single player: Nitro .5, Dices .1, Rocket .1 of .7)
	protected static void PickUp(scrPowerupController.enuPowerUpType wanted)
	{
		// The bands on the 0..0.7 draw are Nitro [0, 0.5), Dices [0.5, 0.6) and Rocket [0.6, 0.7).
		float fLow = wanted == scrPowerupController.enuPowerUpType.Nitro ? 0 : wanted == scrPowerupController.enuPowerUpType.Dices ? 0.5f : 0.6f;
		float fHigh = fLow + (wanted == scrPowerupController.enuPowerUpType.Nitro ? 0.5f : 0.1f);
		// This takes the first seed below 1000 whose first System.Random draw lands in the band;
		// First throws if none does.
		int iSeed = Enumerable.Range(0, 1000).First(i => { double d = new System.Random(i).NextDouble() * 0.7; return d >= fLow && d < fHigh; });
		UnityEngine.Random.InitState(iSeed);
		RaceFixture.objPickup.SendMessage("OnTriggerEnter", Craft.collider);
		Run(0.1f);
		Assert.Equal(wanted, CraftController.PowerUpController_.CurrentPowerUp_);
	}

	// Moves the craft along the track points, one a fixed step, from point k for n points
	protected static void Drive(int k, int n)
	{
		for (int i = 0; i < n; i++)
		{
			// The craft moves one track point per frame, 1 above the centre line.
			Craft.transform.position = RaceFixture.Point(k + i) + new Vector3(0, 1, 0);
			EngineHost.Frame(fSTEP);
		}
	}
}
