// Races on the fixture level (start clock, driving, laps and finish, score table), each started from
// the single-player menu.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs races on the fixture level through the RaceTest helpers. Each test starts a race, moves
/// simulated time on with Run, RunUntil and Drive, and then checks the game controller, the craft's
/// wheel colliders and what the engine host drew. RaceTests follows the start clock through its
/// digits and sounds into racing. DrivingTests checks wheel forces, autobrake and the reset off the
/// track, then drives whole laps to the score table and its buttons. The clock test starts with
/// StartRace and still sees NotStarted at first, while the driving tests start with StartRacing.
/// </summary>
public class RaceTests : RaceTest
{
	/// <summary>
	/// The start clock is taken to be the first drawn GUIText, and First throws if nothing of that
	/// kind was drawn.
	/// </summary>
	private static string ClockText() { return EngineHost.Drawn.First(d => d.Kind == "GUIText").Text; }
	/// <summary>
	/// The clip name of the first AudioSource under the tagVisuals object tells which countdown
	/// sound is set.
	/// </summary>
	private static AudioSource ClockAudio() { return (AudioSource)GameObject.FindGameObjectWithTag("tagVisuals").GetComponentInChildren(typeof(AudioSource)); }

	[Fact]
	public void StartClockCountsDownThenRacingWithLapClock()
	{
		StartRace(3, true);
		Assert.Equal(scrGameController.enuRaceState.NotStarted, GameController.CurrentRaceState_);
		Assert.NotNull(Craft);
		// The first digit gets a 5.2 s bound, wider than the 1.1 s allowed between later digits,
		// and the first sound is already set when 3 appears.
		RunUntil(() => ClockText() == "3", 5.2f);
		Assert.Equal("sndCountdown1", ClockAudio().clip.name);
		RunUntil(() => ClockText() == "2", 1.1f);
		RunUntil(() => ClockText() == "1", 1.1f);
		// The race is still NotStarted on 1, and it turns to Racing only when GO! shows, together
		// with the second sound.
		Assert.Equal(scrGameController.enuRaceState.NotStarted, GameController.CurrentRaceState_);
		RunUntil(() => ClockText() == "GO!", 1.1f);
		Assert.Equal("sndCountdown2", ClockAudio().clip.name);
		Assert.Equal(scrGameController.enuRaceState.Racing, GameController.CurrentRaceState_);
		Run(1);
		// One second after GO! the lap clock must read within 0.1 s of one second, so it started
		// at GO!.
		Assert.InRange(GameController.LaptimeClock_.LapTime, 0.9f, 1.1f);
		RunUntil(() => ClockText() == "", 1.1f);
	}
}

/// <summary>
/// Checks the craft's controls through the values set on its wheel colliders, and the laps, finish
/// and score table by driving the fixture track.
/// </summary>
public class DrivingTests : RaceTest
{
	/// <summary>
	/// Wheels with a local z above zero count as front and all others as rear, so a wheel at
	/// exactly z 0 falls with the rear.
	/// </summary>
	private static WheelCollider[] Wheels(bool bFront)
	{
		return Craft.GetComponentsInChildren(typeof(WheelCollider)).Cast<WheelCollider>().Where(w => (w.transform.localPosition.z > 0) == bFront).ToArray();
	}

	[Fact]
	public void SpeedBrakeReverseSteeringAutobrakeResetAndKcal()
	{
		StartRacing(3, true);
		Input.Press(KeyCode.UpArrow);
		Run(1);
		// Throttle drives only the rear wheels: above 100 torque behind and exactly zero in front.
		Assert.All(Wheels(false), w => Assert.True(w.motorTorque > 100));
		Assert.All(Wheels(true), w => Assert.Equal(0f, w.motorTorque));
		Run(1);
		Assert.True(GameController.BurnedCalories > 0.1f);
		Input.Release(KeyCode.UpArrow);
		Input.Press(KeyCode.RightArrow);
		Run(0.1f);
		// The right arrow gives the front wheels a 30 degree steer angle within 0.1 s.
		Assert.All(Wheels(true), w => Assert.Equal(30f, w.steerAngle));
		Input.Release(KeyCode.RightArrow);
		// brake while going forward, reverse when slow
		Craft.rigidbody.velocity = Craft.transform.forward * 10;
		Input.Press(KeyCode.DownArrow);
		Run(0.2f);
		// At a speed of 10 forward the brake splits 70 front and 30 rear, compared to one decimal
		// place.
		Assert.All(Wheels(true), w => Assert.Equal(70f, w.brakeTorque, 1));
		Assert.All(Wheels(false), w => Assert.Equal(30f, w.brakeTorque, 1));
		Craft.rigidbody.velocity = Vector3.zero;
		Run(0.1f);
		// With the velocity zeroed, the same key reverses and gives -80 motor torque on the rear
		// wheels.
		Assert.All(Wheels(false), w => Assert.Equal(-80f, w.motorTorque, 1));
		Input.Release(KeyCode.DownArrow);
		Run(0.2f);
		// autobrake: none on the straight at 45, before the corner it brakes
		Craft.transform.rotation = Quaternion.Euler(0, 90, 0);
		Drive(1, 2);
		Craft.rigidbody.velocity = new Vector3(45, 0, 0);
		Run(0.1f);
		Assert.All(Wheels(true), w => Assert.Equal(0f, w.brakeTorque));
		Drive(5, 16);
		Run(0.1f);
		// 100 * (45 - 15) * 0.09 * 0.7 = 189 at the forced speed of 45.
		Assert.All(Wheels(true), w => Assert.Equal(100 * (45 - 15) * 0.09f * 0.7f, w.brakeTorque, 1));
		// off the track: reset to the last track point after 2.5 s, kinematic for 0.7 s
		Craft.rigidbody.velocity = Vector3.zero;
		Input.Press(KeyCode.UpArrow);
		Craft.transform.position = new Vector3(100, 1, 50);
		// After 2.4 s with throttle held the craft is still where it was put, so the reset comes
		// between 2.4 and 2.6 s.
		Run(2.4f);
		Assert.Equal(new Vector3(100, 1, 50), Craft.transform.position);
		Run(0.2f);
		Assert.True(Craft.rigidbody.isKinematic);
		Assert.Equal(4.5f, Craft.transform.position.y, 2);
		// The reset spot lies within 7 of track point 20 raised by 4.5, the same height asserted
		// just above.
		Assert.True(Vector3.Distance(Craft.transform.position, RaceFixture.Point(20) + new Vector3(0, 4.5f, 0)) < 7);
		Run(0.8f);
		// 0.8 s more takes the craft past its 0.7 s kinematic span.
		Assert.False(Craft.rigidbody.isKinematic);
	}

	[Fact]
	public void LapsCountedAndFinishShowsScoreTable()
	{
		StartRacing(2, true);
		Assert.NotNull(GameObject.FindGameObjectWithTag("tagHUD"));
		Drive(118, 4);
		Assert.Equal(1, CraftController.CurrentLap_);
		Drive(2, 120);
		Assert.Equal(2, CraftController.CurrentLap_);
		Assert.Equal(scrGameController.enuRaceState.Racing, GameController.CurrentRaceState_);
		Drive(2, 120);
		// The second crossing ends a two-lap race at once, going straight to AllFinished.
		Assert.Equal(scrGameController.enuRaceState.AllFinished, GameController.CurrentRaceState_);
		float fTime = GameController.LaptimeClock_.LapTime;
		Run(1);
		// The lap clock freezes at the finish, so it reads the same a second later.
		Assert.Equal(fTime, GameController.LaptimeClock_.LapTime);
		Assert.True(Shows("UITSLAG"));
		// A score row is the player name, six spaces, and the frozen time as ConvertTimeToString
		// writes it.
		Assert.True(Shows(ProgramController.PlayerName_ + "      " + scrLapTimeClock.ConvertTimeToString(fTime)));
		Assert.Null(GameObject.FindGameObjectWithTag("tagHUD"));
	}

	[Fact]
	public void ScoreTablePlayAgainAndToMenu()
	{
		StartRacing(1, true);
		Drive(118, 124);
		Click("SPEEL OPNIEUW");
		Run(0.1f);
		// SPEEL OPNIEUW leads back to the single-player menu and does not restart the race at
		// once.
		Assert.Equal(scrProgramController.enuProgramState.SingePlayerMenu, ProgramController.ProgramState_);
		Assert.True(Shows("Speel alleen"));
		ChooseAndStart(1, true);
		// The new start runs the countdown again, so racing gets a 9 s bound.
		RunUntil(() => GameController.CurrentRaceState_ == scrGameController.enuRaceState.Racing, 9);
		Drive(118, 124);
		Click("NAAR MENU");
		Run(0.1f);
		Assert.Equal(scrProgramController.enuProgramState.MainMenu, ProgramController.ProgramState_);
		// Going to the menu leaves the program controller without a game controller.
		Assert.Null(ProgramController.GameController_);
		Assert.True(Shows("Nieuw spel"));
	}
}
