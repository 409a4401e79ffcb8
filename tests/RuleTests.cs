// Rules the races rest on: track point stepping and acceptance, closest point on a line,
// lap time formatting and the power-up numbers sent over the network.
using UnityEngine;
using Xunit;
using PowerUp = scrPowerupController.enuPowerUpType;

/// <summary>
/// Checks rules that the race code depends on, using one started race and some static helpers.
/// TractionRuleTests drives the craft on the fixture track to see which track points the traction
/// control accepts and how vertex indices wrap at both ends. RuleTests needs no race and checks
/// clamping of the closest point on a line, the lap time text and the power-up numbers in both
/// directions.
/// </summary>
public class TractionRuleTests : RaceTest
{
	[Fact]
	public void VertexSteppingWrapsAndOnlyNearForwardPointsAreAccepted()
	{
		StartRacing(3, true);
		scrTractionControl objTraction = (scrTractionControl)Craft.GetComponent(typeof(scrTractionControl));
		Assert.Equal(RaceFixture.iPOINTS * 3, scrTractionControl.NumberOfVertices);
		// With 360 vertices and a step of 3, the next after 357 is 0 and the previous before 0 is
		// 357.
		Assert.Equal(0, objTraction.GetNextVertex(357));
		Assert.Equal(3, objTraction.GetNextVertex(354, 3));
		Assert.Equal(357, objTraction.GetPrevVertex(0));
		Assert.Equal(354, objTraction.GetPrevVertex(3, 3));
		Drive(2, 3);
		Assert.Equal(12, CraftController.CurrentTrackPoint_);
		// backwards: not taken; 20 points ahead: taken; further: not taken
		Drive(1, 1);
		Assert.Equal(12, CraftController.CurrentTrackPoint_);
		Drive(24, 1);
		// 72 is 60 vertices, or 20 points of 3, past 12, and that is still close enough to be
		// taken.
		Assert.Equal(72, CraftController.CurrentTrackPoint_);
		Drive(46, 1);
		// A point further ahead is not taken, and no lap is counted.
		Assert.Equal(72, CraftController.CurrentTrackPoint_);
		Assert.Equal(1, CraftController.CurrentLap_);
		// Each lap counts 360 points plus the point, so point 5 on lap 2 gives 725.
		Assert.Equal(2 * 360 + 5, scrTractionControl.GetTotalNumberTrackPoints(5, 2));
	}
}

public class RuleTests
{
	[Fact]
	public void ClosestPointOnLineClampsToBothEnds()
	{
		Vector3 a = new Vector3(0, 0, 0), b = new Vector3(10, 0, 0);
		Assert.Equal(a, scrHelper.GetClosestPointOnLine(a, b, new Vector3(-5, 3, 0)));
		Assert.Equal(b, scrHelper.GetClosestPointOnLine(a, b, new Vector3(15, 0, 3)));
		// A point between the ends projects onto the line and drops its y and z offsets, so
		// (4,7,-2) gives (4,0,0).
		Assert.Equal(new Vector3(4, 0, 0), scrHelper.GetClosestPointOnLine(a, b, new Vector3(4, 7, -2)));
	}

	[Fact]
	public void LapTimeFormatting()
	{
		Assert.Equal("01:15.50", scrLapTimeClock.ConvertTimeToString(75.5f));
		Assert.Equal("00:09.25", scrLapTimeClock.ConvertTimeToString(9.25f));
		// Minutes do not wrap into hours, so 720 s gives 12:00.00, with hundredths after the dot.
		Assert.Equal("12:00.00", scrLapTimeClock.ConvertTimeToString(720f));
	}

	[Fact]
	public void PowerupNumbersBothWays()
	{
		PowerUp[] arrOrder = { PowerUp.Empty, PowerUp.Nitro, PowerUp.Dices, PowerUp.Rocket };
		for (int i = 0; i < arrOrder.Length; i++)
		{
			Assert.Equal(i, scrPowerupController.FromPowerupToInt(arrOrder[i]));
			Assert.Equal(arrOrder[i], scrPowerupController.FromIntToPowerup(i));
		}
		// Numbers outside 0 to 3 map to Empty.
		Assert.Equal(PowerUp.Empty, scrPowerupController.FromIntToPowerup(4));
		Assert.Equal(PowerUp.Empty, scrPowerupController.FromIntToPowerup(-1));
	}
}
