// The race view on the fixture level: HUD, minimap, camera, wheel friction,
// propeller and shadow, the in-race menu, idle handling and the debug overlay.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks what the race shows and how its view reacts, on the fixture level. It covers HUD text and
/// textures, minimap dots, the camera in both modes, friction and drag by surface, the propeller
/// and shadow, the Escape menu, the idle timeout and the FPS overlay. Results come from the engine
/// host's drawn items through Shows and ShowsTexture, or from transforms and components of the
/// craft. The camera test disposes of the fixture and builds it again to race in first person, and
/// it restores the mode in a finally block so that later tests keep third person.
/// </summary>
public class RaceViewTests : RaceTest
{
	[Fact]
	public void HudShowsTimeLapKcalPositionAndPowerup()
	{
		StartRacing(5, true);
		Input.Press(KeyCode.UpArrow);
		Drive(118, 4);
		Run(1.5f);
		Assert.True(Shows("Tijd\nRonde\nKcals"));
		// The time is matched only up to its whole seconds, so its hundredths may vary.
		Assert.True(Shows("00:01."));
		Assert.True(Shows("  1"));
		Assert.True(Shows("/ 5"));
		// The kcal field uses the 0000.0 format, so 2.5 kcal would show as 0002.5.
		Assert.True(Shows(GameController.BurnedCalories.ToString("0000.0")));
		Assert.True(GameController.BurnedCalories > 0);
		// The position and power-up slots are textures, checked by their names.
		Assert.True(ShowsTexture("texHUDPosition1"));
		Assert.True(ShowsTexture("texHUDPowerupEmpty"));
		PickUp(scrPowerupController.enuPowerUpType.Nitro);
		Assert.True(ShowsTexture("texHUDPowerupNitro"));
	}

	[Fact]
	public void MinimapDotsForPlayerAndOpponents()
	{
		StartRacing(3, true);
		string strColor = scrGameController.GetPlayerColor(GameController.SinglePlayerPlayerNumber_);
		// The player's dot name ends in the colour for the single-player number, and exactly one
		// such dot is drawn.
		Assert.Single(EngineHost.Drawn.Where(d => d.Texture == "texHUDMapPlayerDot" + strColor));
		GameObject objOpponent = new GameObject("Opponent");
		// Adding player 2 with a vehicle to the network list is enough to make a red opponent dot
		// appear within 1.1 s.
		ProgramController.NetworkController_.ListPlayers_.Add(new scrNetworkController.classPlayer { iNumber = 2, objVehicle = objOpponent });
		Run(1.1f);
		Assert.Single(EngineHost.Drawn.Where(d => d.Texture == "texHUDMapOppDotRed"));
		Object.Destroy(objOpponent);
		Run(0.1f);
		// Destroying that vehicle removes its dot, and the player's dot stays.
		Assert.Empty(EngineHost.Drawn.Where(d => d.Texture == "texHUDMapOppDotRed"));
		Assert.Single(EngineHost.Drawn.Where(d => d.Texture == "texHUDMapPlayerDot" + strColor));
		// a map whose parent holds no minimap controller stays where it is
		GameObject objLooseMap = new GameObject("LooseMap");
		objLooseMap.transform.parent = new GameObject("NoMinimap").transform;
		objLooseMap.AddComponent(typeof(GUITexture));
		objLooseMap.AddComponent(typeof(scrPositionMap));
		// Printed captures the output of the run, which must hold no Exception text.
		Assert.DoesNotContain("Exception", Printed(() => Run(0.1f)));
	}

	[Fact]
	public void CameraFollowsBehindOrFirstPerson()
	{
		StartRacing(3, true);
		Transform objCamera = Camera.main.transform;
		// behind the craft (heading -z) and a little up, looking at it
		Assert.True(Vector3.Distance(objCamera.position, Craft.transform.position + new Vector3(0, 0.7f, 2)) < 0.05f);
		Vector3 vecToCraft = (Craft.transform.position + new Vector3(0, 1, 0) - objCamera.position).normalized;
		// A dot above 0.999 means the camera aims within about 2.6 degrees of a point 1 above the
		// craft.
		Assert.True(Vector3.Dot(objCamera.forward, vecToCraft) > 0.999f);
		// The first race ends here, and the mode is set before the host, levels and fixture are
		// built again, so the new race starts in first person.
		Dispose();
		scrSettings.initialCameraMode = scrCameraController.CameraModes.FirstPerson;
		try
		{
			EngineHost.Reset();
			Program.AddLevels();
			RaceFixture.AddTo(scrProgramController.strLVL_GAMETRACK1);
			StartRacing(3, true);
			// In first person the camera sits 0.3 above the craft's origin and looks along its
			// forward.
			Assert.True(Vector3.Distance(Camera.main.transform.position, Craft.transform.position + new Vector3(0, 0.3f, 0)) < 0.01f);
			Assert.True(Vector3.Dot(Camera.main.transform.forward, Craft.transform.forward) > 0.999f);
		}
		finally
		{
			// Runs even when an assert fails, so the other tests still get third person.
			scrSettings.initialCameraMode = scrCameraController.CameraModes.ThirdPerson;
		}
	}

	[Fact]
	public void WheelFrictionOnRoadCurvestoneAndOff()
	{
		StartRacing(3, true);
		Collider[] arrHolders = Craft.GetComponentsInChildren(typeof(BoxCollider)).Cast<Collider>().Where(c => c.tag == "tagWheelCollider").ToArray();
		// The tagged holder boxes sit under the wheel objects, so the parent's collider is the
		// wheel whose friction is read.
		WheelCollider objWheel = (WheelCollider)arrHolders[0].transform.parent.gameObject.collider;
		// no surface reported: every wheel off the road
		Assert.Equal(0.9f * 0.8f, objWheel.forwardFriction.stiffness, 4);
		Assert.Equal(0.4f, Craft.rigidbody.drag, 4);
		// A road trigger enter on one holder lifts that wheel to 0.9 and the drag to 0.3.
		RaceFixture.objRoad.SendMessage("OnTriggerEnter", arrHolders[0]);
		Run(0.1f);
		Assert.Equal(0.9f, objWheel.forwardFriction.stiffness, 4);
		Assert.Equal(0.3f, Craft.rigidbody.drag, 4);
		// Entering the curvestone before leaving the road keeps the wheel on a surface, so its
		// stiffness stays 0.9.
		RaceFixture.objCurvestone.SendMessage("OnTriggerEnter", arrHolders[0]);
		RaceFixture.objRoad.SendMessage("OnTriggerExit", arrHolders[0]);
		Run(0.1f);
		Assert.Equal(0.9f, objWheel.forwardFriction.stiffness, 4);
		RaceFixture.objCurvestone.SendMessage("OnTriggerExit", arrHolders[0]);
		Run(0.1f);
		// Leaving the last surface drops the wheel back to 0.72 and the drag back to 0.4.
		Assert.Equal(0.9f * 0.8f, objWheel.forwardFriction.stiffness, 4);
		Assert.Equal(0.4f, Craft.rigidbody.drag, 4);
	}

	[Fact]
	public void PropellerSpinsWithSpeedAndShadowFollows()
	{
		StartRacing(3, true);
		Transform objPropeller = Craft.transform.FindChild("Propeller");
		float fBefore = objPropeller.localRotation.eulerAngles.z;
		// One fixed step of fSTEP turns the propeller by its rate times fSTEP, in the negative z
		// direction, and adding 360 keeps the expected angle in eulerAngles' range.
		EngineHost.Frame(fSTEP);
		// idle: 5 degrees a second
		Assert.Equal((fBefore - 5 * fSTEP + 360) % 360, objPropeller.localRotation.eulerAngles.z, 2);
		Input.Press(KeyCode.UpArrow);
		Run(1);
		fBefore = objPropeller.localRotation.eulerAngles.z;
		EngineHost.Frame(fSTEP);
		// After a second of throttle the rate is 1005 degrees a second, and adding 720 keeps the
		// sum non-negative while one step turns less than 720 degrees.
		Assert.Equal((fBefore - 1005 * fSTEP + 720) % 360, objPropeller.localRotation.eulerAngles.z, 2);
		Craft.transform.position = new Vector3(3, 2, 4);
		EngineHost.Frame(fSTEP);
		Transform objShadow = Craft.transform.FindChild("Shadow");
		// The shadow sits 1.1 above the craft, so at y 2 it is at 3.1.
		Assert.Equal(new Vector3(3, 3.1f, 4), objShadow.position);
		// Euler(90, 0, 0) turns forward into straight down, so the shadow faces the ground.
		Assert.True(Quaternion.Euler(90, 0, 0) * Vector3.forward == objShadow.forward);
	}

	[Fact]
	public void InRaceMenuContinueAndToMenu()
	{
		StartRacing(3, true);
		Tap(KeyCode.Escape);
		Assert.True(Shows("NAAR MENU") && Shows("DOORGAAN"));
		Click("DOORGAAN");
		Assert.False(Shows("DOORGAAN"));
		Assert.Equal(scrGameController.enuRaceState.Racing, GameController.CurrentRaceState_);
		Tap(KeyCode.Escape);
		// Two taps open the menu and close it again, so Escape toggles it.
		Tap(KeyCode.Escape);
		Assert.False(Shows("DOORGAAN"));
		Tap(KeyCode.Escape);
		Click("NAAR MENU");
		Run(0.1f);
		Assert.Equal(scrProgramController.enuProgramState.MainMenu, ProgramController.ProgramState_);
		Assert.True(Shows("Nieuw spel"));
	}

	[Fact]
	public void IdleCountdownAbortsRaceAndMenusReturn()
	{
		StartRacing(3, true);
		Run(39.5f);
		// The idle prompt appears between 39.5 and 40.5 s without input.
		Assert.False(Shows("Speel je nog?"));
		Run(1);
		Assert.True(Shows("Speel je nog?"));
		Assert.True(Shows("spel wordt afgebroken in\n10\nseconden"));
		Run(9);
		// Nine more seconds still leave the game running, and 0.6 s later it has been aborted to
		// the main menu.
		Assert.Equal(scrProgramController.enuProgramState.Game, ProgramController.ProgramState_);
		Run(0.6f);
		Assert.Equal(scrProgramController.enuProgramState.MainMenu, ProgramController.ProgramState_);
		Click("Nieuw spel");
		// The single-player menu times out too: it is still open after 119 s and back at the main
		// menu by 120.1 s.
		Run(119);
		Assert.Equal(scrProgramController.enuProgramState.SingePlayerMenu, ProgramController.ProgramState_);
		Run(1.1f);
		Assert.Equal(scrProgramController.enuProgramState.MainMenu, ProgramController.ProgramState_);
	}

	[Fact]
	public void DebugOverlayShowsFramesPerSecond()
	{
		StartRace(3, true);
		Run(1.1f);
		// Both 50 and 51 are accepted, so the count may be one off.
		Assert.True(Shows("FPS: 50") || Shows("FPS: 51"));
	}
}
