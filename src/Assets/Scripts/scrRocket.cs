/*
 * A rocket carried on a hovercraft: Initialize parents it at a fixed offset, kinematic and without
 * gravity, with its model as a trigger that ignores invisible walls. Fire detaches it, applies
 * launch impulses, and, when more than one player is listed, picks a homing target in a lane
 * ahead. FixedUpdate then moves it from Boosting to Falling after fROCKET_TIMEBOOSTLAST. During
 * the boost it steers toward the target or pushes flat forward. Once falling, the owning player's
 * rocket explodes one second later, and any rocket is removed after three. Explode reports the
 * blast to GameController_ and, in multiplayer, sends RPC_RemoveRocket so that copies on other
 * peers disappear.
 */
using UnityEngine;

public class scrRocket : MonoBehaviour {

	// Start of public members

	public void Initialize(GameObject objHovercraft, bool bBelongsToPlayer, Transform objParentTransform)
	{
		// Initialized variables setup
		programController = (scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController));

		this.objHovercraft = objHovercraft;
		// Only rockets with this set explode, on a timer or on contact; others disappear after
		// falling or when the RPC arrives.
		this.bBelongsToPlayer = bBelongsToPlayer;

		// Audio source setup
		this.audio.volume = (scrSettings.bSoundeffectsEnabled)
			? scrSettings.fSOUNDEFFECTSVOLUME : 0;

		// Audio sound setup
		sndRocketLaunch = (AudioClip)Resources.Load("Audio/Sound/sndRocketLaunch");

		// There is no target until Fire finds one.
		objTarget = null;
		
		// Transform setup
		this.transform.parent = objParentTransform;
		this.transform.localPosition = new Vector3(-0.462f, 0.215f, -0.38f);
		this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

		// Static state setup
		objChildModel = this.transform.FindChild("objModel").gameObject;
		// While carried the rocket moves only with its parent; the trigger model and the idle
		// emitter keep it from colliding or showing exhaust.
		this.rigidbody.isKinematic = true;
		this.rigidbody.useGravity = false;
		objChildModel.collider.isTrigger = true;
		this.particleEmitter.emit = false;

		// Ignoring collision with invisible walls
		GameObject[] arrInvisibleWalls;
		// Each wall that has a collider is ignored by the model's collider, so the rocket flies
		// through it.
		arrInvisibleWalls = GameObject.FindGameObjectsWithTag ("tagInvisibleWall");
		foreach (GameObject objCurrentWall in arrInvisibleWalls) {
			if(objCurrentWall.collider != null)
				Physics.IgnoreCollision(objChildModel.collider, objCurrentWall.collider);
		}
	}

	public void Initialize(NetworkViewID networkviewID, GameObject objHovercraft, bool bBelongsToPlayer, Transform objParentTransform)
	{
		this.networkView.viewID = networkviewID;
		Initialize (objHovercraft, bBelongsToPlayer, objParentTransform);
		// Set after Initialize; the single-player overload leaves it false, so Explode sends no
		// RPC.
		bMultiPlayer = true;
	}

	private void FixedUpdate() {

		/* Movement after firing
		 * **************************************************************** */
		if (currentState == enuRocketState.Boosting && fTimeOfFire > 0 && Time.time > fTimeOfFire + scrSettings.fROCKET_TIMEBOOSTLAST) {
			// Start falling after boost expired
			currentState = enuRocketState.Falling;
			// When the boost ends, gravity takes over and the exhaust stops.
			this.rigidbody.useGravity = true;
			this.particleEmitter.emit = false;
		}

		// If the boost lasts 2 s and the rocket is fired at 10 s, it falls from 12 s, explodes at
		// 13 s if owned, and is otherwise removed at 15 s.
		if (currentState == enuRocketState.Falling && Time.time > fTimeOfFire + scrSettings.fROCKET_TIMEBOOSTLAST + 1
						&& bBelongsToPlayer) {
			Explode ();
		}

		// Remove rocket after 3 second of falling, if it didn't explode until then
		if (currentState == enuRocketState.Falling && Time.time > fTimeOfFire + scrSettings.fROCKET_TIMEBOOSTLAST + 3) {
			RemoveRocket();
		}

		// Moving
		if (currentState == enuRocketState.Boosting) {
			// Homing missile to target, if target found
			if (objTarget != null) {
				// Velocity is zeroed and then set to forward times the boost power, so speed stays
				// constant. The nose turns 10% of the remaining angle toward the target on each
				// step.
				this.rigidbody.velocity = Vector3.zero;

				this.transform.rotation = Quaternion.Lerp(
					this.transform.rotation,
					Quaternion.LookRotation(objTarget.transform.position - this.transform.position),
					0.1f);

				this.rigidbody.AddForce(new Vector3(this.transform.forward.x * scrSettings.fROCKET_BOOSTPOWER,
													this.transform.forward.y * scrSettings.fROCKET_BOOSTPOWER,
													this.transform.forward.z * scrSettings.fROCKET_BOOSTPOWER),
										ForceMode.VelocityChange);
			}

			// Go straight of no target available
			else {
				// Without a target, a continuous force is added in the horizontal plane only, so
				// speed builds along the heading.
				this.rigidbody.AddForce(this.transform.forward.x * scrSettings.fROCKET_BOOSTPOWER, 0, this.transform.forward.z * scrSettings.fROCKET_BOOSTPOWER,
									ForceMode.Force);
			}

			this.particleEmitter.emit = true;
		}

		// Adjusting rocket orientation when falling
		if (currentState != enuRocketState.NotFired && this.rigidbody.velocity != Vector3.zero) {
			// The child model faces its velocity, so it noses down while falling; a zero vector is
			// skipped because it gives no direction.
			objChildModel.transform.rotation = Quaternion.LookRotation(this.rigidbody.velocity);
		}
	}

	public void Fire(Vector3 vecHovercraftPosition, Quaternion quaHovercraftRotation, Vector3 vecHovercraftVelocity) {

		// Audio start
		this.audio.clip = sndRocketLaunch;
		this.audio.Play();

		/* Start custom setup
		 * **************************************************************** */

		// State setup
		currentState = enuRocketState.Boosting;
		fTimeOfFire = Time.time;

		// Transform setup
		Vector3 vecTemp = this.transform.localPosition;
		// Read before unparenting, because clearing the parent turns localPosition into a world
		// value.
		Quaternion quaTemp = this.transform.localRotation;
		this.transform.parent = null;
		this.transform.position = vecHovercraftPosition + quaHovercraftRotation * vecTemp;
		this.transform.rotation = quaHovercraftRotation;
		this.transform.Rotate(quaTemp.eulerAngles);

		// Physics stuff
		objChildModel.collider.isTrigger = false;
		this.rigidbody.isKinematic = false;
		// Two flat impulses: one along the hovercraft's direction of travel, using normalized
		// velocity so its speed does not matter, and one along the rocket's own forward.
		this.rigidbody.AddForce(new Vector3(vecHovercraftVelocity.normalized.x * scrSettings.fROCKET_BOOSTPOWER,
											0, vecHovercraftVelocity.normalized.z * scrSettings.fROCKET_BOOSTPOWER),
								ForceMode.Impulse);
		this.rigidbody.AddForce(new Vector3(this.transform.forward.x * scrSettings.fROCKET_BOOSTPOWER,
											0, this.transform.forward.z * scrSettings.fROCKET_BOOSTPOWER),
								ForceMode.Impulse);

		/* Finding nearest target
		 * **************************************************************** */
		if (programController.NetworkController_.ListPlayers_.Count > 1) {

			// Line from a little in front of the hovercraft to far in front of it.
			Vector3 vStart = vecHovercraftPosition + (quaHovercraftRotation
								* new Vector3 (0, 0, scrSettings.fROCKET_LOCKONLINESTARTDISTANCE));
			// Both ends are flattened to the hovercraft's height, so the lock-on lane is
			// horizontal.
			vStart.y = vecHovercraftPosition.y;
			Vector3 vEnd = vecHovercraftPosition + (quaHovercraftRotation
								 * new Vector3 (0, 0, scrSettings.fROCKET_LOCKONLINESTARTDISTANCE + scrSettings.fROCKET_LOCKONLINELENGTH));
			vEnd.y = vecHovercraftPosition.y;
			// The objTarget == null test lets the first valid candidate win despite this 0 start.
			float fCurrentTargetValue = 0;
			foreach (scrNetworkController.classPlayer objCurrentPlayerInfo in programController.NetworkController_.ListPlayers_) {

				// Own hovercraft is no target
				if (objCurrentPlayerInfo.objVehicle == null || objCurrentPlayerInfo.objVehicle == objHovercraft)
					continue;

				// Calculate target value
				Vector3 vCurrentClosestPoint = scrHelper.GetClosestPointOnLine (vStart, vEnd,
											objCurrentPlayerInfo.objVehicle.transform.position);

				// Current target is out of bounds
				if (vCurrentClosestPoint == vStart || vCurrentClosestPoint == vEnd)
					continue;

				// Distance from the lane counts three times as much as distance along it; 4 off
				// the lane and 10 along gives 22.
				float fCurrentDistanceValue = GetDistanceValue(
					Vector3.Distance(objCurrentPlayerInfo.objVehicle.transform.position, vCurrentClosestPoint),
					Vector3.Distance(vStart, vCurrentClosestPoint)
				);

				// Out of valid range
				if (fCurrentDistanceValue > scrSettings.fROCKET_LOCKONMAXDISTANCE)
					continue;

				// Lowest score wins.
				if (objTarget == null || fCurrentDistanceValue < fCurrentTargetValue) {
					objTarget = objCurrentPlayerInfo.objVehicle;

					fCurrentTargetValue = fCurrentDistanceValue;
				}
			}
		}
	}

	void OnCollisionEnter(Collision objCollisionInfo) {

		// Only the owner's rocket explodes on contact, and invisible walls and any hovercraft, its
		// shooter included, are ignored.
		if (currentState != enuRocketState.NotFired && bBelongsToPlayer) {
			GameObject objParentOfCollider = objCollisionInfo.gameObject;
			// Tags are checked on the root, since the hit collider may be a child.
			while (objParentOfCollider.transform.parent != null) {
				objParentOfCollider = objParentOfCollider.transform.parent.gameObject;
			}

			if (objParentOfCollider.tag != "tagInvisibleWall" && objParentOfCollider.tag != "tagHovercraft") {
				Explode ();
			}
		}
	}
	
	// Start of private members

	private enum enuRocketState
	{
		/// <summary>
		/// Default before Fire; FixedUpdate neither moves nor reorients the rocket in this state.
		/// </summary>
		NotFired,
		Boosting, 
		Falling,
	}

	private GameObject objChildModel;
	private GameObject objHovercraft;
	private GameObject objTarget;
	private enuRocketState currentState;
	private scrProgramController programController;
	private AudioClip sndRocketLaunch;

	private bool bMultiPlayer;
	private bool bBelongsToPlayer;
	private float fTimeOfFire;

	/// <summary>
	/// Reports the blast with strength 1 at the current position, removes the rocket locally, then
	/// tells other peers to remove their copy.
	/// </summary>
	private void Explode() {

		// Apply explosive force to the surrounding hovercrafts
		programController.GameController_.ReportExplosion (this.transform.position, 1);

		// Destroy rocket
		RemoveRocket ();

		// Report explosion over network in multiplayer
		if (bMultiPlayer) {
			this.networkView.RPC ("RPC_RemoveRocket", RPCMode.Others);
		}
	}

	private void RemoveRocket() {
		// Sound is stopped before the object is destroyed.
		audio.Stop ();
		Destroy(this.gameObject);
	}

	private float GetDistanceValue(float fDistanceToLine, float fDistanceToStartPoint) {
		return fDistanceToLine * 3 + fDistanceToStartPoint;
	}


	/// <summary>
	/// Receivers only remove the rocket and do not call ReportExplosion.
	/// </summary>
	[RPC]
	private void RPC_RemoveRocket()
	{
		RemoveRocket ();
	}

}
