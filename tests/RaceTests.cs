// Jobs 9-20 and 26 of DESIGN.md on the fixture level, each race started from the single-player menu.
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : RaceTest
{
	private static string ClockText() { return EngineHost.Drawn.First(d => d.Kind == "GUIText").Text; }
	private static AudioSource ClockAudio() { return (AudioSource)GameObject.FindGameObjectWithTag("tagVisuals").GetComponentInChildren(typeof(AudioSource)); }

	[Fact]
	public void StartClockCountsDownThenRacingWithLapClock()
	{
		StartRace(3, true);
		Assert.Equal(scrGameController.enuRaceState.NotStarted, GameController.CurrentRaceState_);
		Assert.NotNull(Craft);
		RunUntil(() => ClockText() == "3", 5.2f);
		Assert.Equal("sndCountdown1", ClockAudio().clip.name);
		RunUntil(() => ClockText() == "2", 1.1f);
		RunUntil(() => ClockText() == "1", 1.1f);
		Assert.Equal(scrGameController.enuRaceState.NotStarted, GameController.CurrentRaceState_);
		RunUntil(() => ClockText() == "GO!", 1.1f);
		Assert.Equal("sndCountdown2", ClockAudio().clip.name);
		Assert.Equal(scrGameController.enuRaceState.Racing, GameController.CurrentRaceState_);
		Run(1);
		Assert.InRange(GameController.LaptimeClock_.LapTime, 0.9f, 1.1f);
		RunUntil(() => ClockText() == "", 1.1f);
	}
}
