// Power-ups: pickups, the chance rules, nitro, rocket and dice.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using PowerUp = scrPowerupController.enuPowerUpType;

/// <summary>
/// Tests power-ups in single-player races on the fixture level, each started through RaceTest's
/// menus with power-ups on or off. A test picks up a chosen power-up with PickUp, which seeds the
/// random draw, fires it with LeftShift and then advances simulated time with Run, checking physics
/// and render state at set moments. Body places bare rigid bodies as targets and bystanders. The
/// chance test calls the private CalculatePickupChance by reflection and builds a four-player race
/// by hand in the network controller's player list.
/// </summary>
public class PowerupTests : RaceTest
{
	/// <summary>
	/// The Renderer of the pickup's Box child; its enabled flag is what these tests take as the
	/// pickup being visible.
	/// </summary>
	private static Renderer PickupBox { get { return (Renderer)RaceFixture.objPickup.GetComponentInChildren(typeof(Renderer)); } }

	/// <summary>
	/// A bare box collider with a rigidbody and no game script; the tag alone decides whether
	/// rocket and explosion code treat it as a hovercraft, an opponent or a plain object.
	/// </summary>
	private static GameObject Body(string strName, string strTag, Vector3 vecPosition)
	{
		GameObject obj = new GameObject(strName);
		obj.tag = strTag;
		obj.AddComponent(typeof(BoxCollider));
		obj.AddComponent(typeof(Rigidbody));
		obj.transform.position = vecPosition;
		return obj;
	}

	[Fact]
	public void PickupHiddenWhenPowerupsOff()
	{
		StartRacing(3, false);
		Assert.False(PickupBox.enabled);
		// With power-ups off the trigger must grant nothing, and the box must not reappear over
		// the four seconds that follow.
		RaceFixture.objPickup.SendMessage("OnTriggerEnter", Craft.collider);
		Run(4);
		Assert.Equal(PowerUp.Empty, CraftController.PowerUpController_.CurrentPowerUp_);
		Assert.False(PickupBox.enabled);
	}

	[Fact]
	public void PickupHidesRespawnsAndNitroPushes()
	{
		StartRacing(3, true);
		Assert.True(PickupBox.enabled);
		PickUp(PowerUp.Nitro);
		Assert.False(PickupBox.enabled);
		ParticleEmitter objNitro = (ParticleEmitter)Craft.transform.FindChild("Weapons").FindChild("Nitro").GetComponent(typeof(ParticleEmitter));
		Assert.False(objNitro.emit);
		Tap(KeyCode.LeftShift);
		Run(0.1f);
		Assert.True(objNitro.emit);
		Assert.Equal(PowerUp.Empty, CraftController.PowerUpController_.CurrentPowerUp_);
		// 30000 along the craft's forward each fixed step, for 0.7 s
		Assert.True(Vector3.Dot(Craft.rigidbody.velocity, Craft.transform.forward) > 2000);
		Run(0.9f);
		float fSpeed = Craft.rigidbody.velocity.magnitude;
		// The push is over by now; the bounds are 19890 and 22950.
		Assert.InRange(fSpeed, 0.65f * 30000 * 1.02f, 0.75f * 30000 * 1.02f);
		Run(0.5f);
		// Exact equality shows that the speed no longer changes once the push has ended.
		Assert.Equal(fSpeed, Craft.rigidbody.velocity.magnitude);
		Assert.False(objNitro.emit);
		// About three seconds after the pickup the box is shown again.
		Run(1.5f);
		Assert.True(PickupBox.enabled);
	}

	[Fact]
	public void ChanceBySingleOrMultiplayerAndPosition()
	{
		StartRacing(3, true);
		scrPowerupController objPowerups = CraftController.PowerUpController_;
		// GetMethod returns null if this private method is renamed, and Chances then throws.
		MethodInfo miChance = typeof(scrPowerupController).GetMethod("CalculatePickupChance", BindingFlags.Instance | BindingFlags.NonPublic);
		// The order Empty, Nitro, Rocket, Dices matches the expected arrays below.
		float[] Chances() { return new[] { PowerUp.Empty, PowerUp.Nitro, PowerUp.Rocket, PowerUp.Dices }.Select(p => (float)miChance.Invoke(objPowerups, new object[] { p })).ToArray(); }
		// Single player: these are the weights behind PickUp's draw over 0.7.
		Assert.Equal(new[] { 0f, 0.5f, 0.1f, 0.1f }, Chances());
		// multiplayer: the leader gets few nitros and more dice, the last the other way round
		GameController.Program_Initialize(true);
		// Player 0 is this craft; the opponents below take numbers 1 to 3.
		ProgramController.NetworkController_.ListPlayers_.Add(new scrNetworkController.classPlayer { iNumber = 0, objVehicle = Craft, objHovercraftController = CraftController });
		for (int i = 1; i <= 3; i++)
		{
			GameObject objOpponent = (GameObject)Object.Instantiate(Resources.Load("Prefabs/pfbHovercraft"), RaceFixture.Point(i), Quaternion.identity);
			((scrHovercraftController)objOpponent.GetComponent(typeof(scrHovercraftController))).Initialize(false, Network.AllocateViewID(), i);
			ProgramController.NetworkController_.ListPlayers_.Add(new scrNetworkController.classPlayer { iNumber = i, objVehicle = objOpponent, objHovercraftController = (scrHovercraftController)objOpponent.GetComponent(typeof(scrHovercraftController)) });
		}
		Run(0.3f);
		Assert.Equal(1, GameController.Position);
		Assert.Equal(new[] { 0f, 0.1f, 0.2f, 0.4f }, Chances());
		foreach (scrNetworkController.classPlayer objPlayer in ProgramController.NetworkController_.ListPlayers_.Where(p => p.iNumber > 0))
			objPlayer.objHovercraftController.TractionControl_NewTrackPoint(30, true);
		Run(0.3f);
		Assert.Equal(4, GameController.Position);
		// Rounded to three places because the computed floats may differ in their last bits from
		// 0.8 and 0.6.
		Assert.Equal(new[] { 0f, 0.8f, 0.6f, 0f }, Chances().Select(f => (float)System.Math.Round(f, 3)).ToArray());
	}

	[Fact]
	public void RocketAimsFallsAndExplodes()
	{
		StartRacing(3, true);
		Drive(2, 2);
		// Point 3 is (15, 0, 0) and a yaw of 90 degrees points the craft's forward along +x.
		Craft.transform.rotation = Quaternion.Euler(0, 90, 0);
		PickUp(PowerUp.Rocket);
		GameObject objRocket = GameObject.FindGameObjectsWithTag("tagRocket").Single();
		Assert.True(((Renderer)Craft.transform.FindChild("Weapons").FindChild("WeaponRocket").GetComponent(typeof(Renderer))).enabled);
		GameObject objWall = GameObject.FindGameObjectWithTag("tagInvisibleWall");
		Assert.True(Physics.GetIgnoreCollision(objRocket.transform.FindChild("objModel").gameObject.collider, objWall.collider));
		// The crate stands 10 to the side and the tagged opponent 5 behind; only the crate may be
		// moved by the blast.
		GameObject objCrate = Body("Crate", "Untagged", Craft.transform.position + new Vector3(0, 0, 10));
		GameObject objOpponent = Body("Opponent", "tagOpponent", Craft.transform.position + new Vector3(0, 0, -5));
		Craft.rigidbody.velocity = Vector3.zero;
		Tap(KeyCode.LeftShift);
		// Firing detaches the rocket from the craft at once.
		Assert.Null(objRocket.transform.parent);
		// At 3.8 s the rocket still flies along +x without gravity; by 4.2 s gravity is on and its
		// emitter is off, so it falls.
		Run(3.8f);
		Assert.True(objRocket.rigidbody.velocity.x > 0);
		Assert.False(objRocket.rigidbody.useGravity);
		Run(0.4f);
		Assert.True(objRocket.rigidbody.useGravity);
		Assert.False(objRocket.particleEmitter.emit);
		// Zeroed so that the speed checked afterwards comes from the explosion alone.
		Craft.rigidbody.velocity = Vector3.zero;
		Run(1);
		Assert.True(objRocket == null);
		// the craft gets a thousand times the force, the opponent none
		Assert.True(Craft.rigidbody.velocity.magnitude > 1000);
		Assert.InRange(objCrate.rigidbody.velocity.magnitude, 0.5f, 20);
		Assert.Equal(Vector3.zero, objOpponent.rigidbody.velocity);
	}

	[Fact]
	public void RocketChoosesTargetAhead()
	{
		StartRacing(3, true);
		Drive(2, 2);
		Craft.transform.rotation = Quaternion.Euler(0, 90, 0);
		// Ahead lies 60 along the craft's heading and 8 aside, Aside is nearer but 40 off to the
		// side; both become candidates through the player list.
		GameObject objAhead = Body("Ahead", "tagHovercraft", Craft.transform.position + new Vector3(60, 0, 8));
		GameObject objAside = Body("Aside", "tagHovercraft", Craft.transform.position + new Vector3(20, 0, 40));
		ProgramController.NetworkController_.ListPlayers_.Add(new scrNetworkController.classPlayer { iNumber = 1, objVehicle = objAside });
		ProgramController.NetworkController_.ListPlayers_.Add(new scrNetworkController.classPlayer { iNumber = 2, objVehicle = objAhead });
		PickUp(PowerUp.Rocket);
		GameObject objRocket = GameObject.FindGameObjectsWithTag("tagRocket").Single();
		Tap(KeyCode.LeftShift);
		Run(1.5f);
		Vector3 vecToAhead = (objAhead.transform.position - objRocket.transform.position).normalized;
		// A dot product above 0.99 means the rocket points within about 8 degrees of Ahead.
		Assert.True(Vector3.Dot(objRocket.transform.forward, vecToAhead) > 0.99f);
	}

	[Fact]
	public void DiceThrownSpinAndVanishOnHitOrTimeout()
	{
		StartRacing(3, true);
		PickUp(PowerUp.Dices);
		scrDice[] arrDice = GameObject.FindGameObjectsWithTag("tagDice").Select(o => (scrDice)o.GetComponent(typeof(scrDice))).ToArray();
		Assert.Equal(2, arrDice.Length);
		// Before the throw both dice are kinematic and carried as children.
		Assert.All(arrDice, d => Assert.True(d.rigidbody.isKinematic && d.transform.parent != null));
		Craft.rigidbody.velocity = Craft.transform.forward * 10;
		Tap(KeyCode.LeftShift);
		Assert.All(arrDice, d => Assert.True(d.transform.parent == null && !d.rigidbody.isKinematic));
		// Each die leaves with the craft's velocity plus 2 upwards.
		Assert.All(arrDice, d => Assert.Equal(Craft.transform.forward * 10 + new Vector3(0, 2, 0), d.rigidbody.velocity));
		Run(0.2f);
		// The two dice spin in opposite directions about the craft's forward axis.
		Assert.Equal(Craft.transform.forward * -300, arrDice[0].rigidbody.angularVelocity);
		Assert.Equal(Craft.transform.forward * 300, arrDice[1].rigidbody.angularVelocity);
		// a hovercraft hit in the first two seconds does nothing, later the dice flickers and goes
		Collision objHit = new Collision { collider = Craft.collider };
		arrDice[0].gameObject.SendMessage("OnCollisionEnter", objHit);
		Run(1);
		Assert.True(arrDice[0] != null);
		Run(1);
		arrDice[0].gameObject.SendMessage("OnCollisionEnter", objHit);
		Run(1);
		Assert.True(arrDice[0] == null);
		Assert.True(arrDice[1] != null);
		Input.Press(KeyCode.UpArrow);
		// Counted from the throw, the second die still exists at 90.2 s and is gone by 91.2 s.
		Run(87);
		Assert.True(arrDice[1] != null);
		Run(1);
		Assert.True(arrDice[1] == null);
	}
}
