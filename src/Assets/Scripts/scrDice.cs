/*
 * A dice carried on a hovercraft is placed at a local offset, kinematic and a trigger, until Fire
 * detaches it into the world and hands it to physics. After firing it is Active until either
 * fTimeDiceLives runs out (checked in FixedUpdate) or a hovercraft hits it after the grace period;
 * both paths set Destroying and run FlickerAndDestroy. The network overload of Initialize assigns
 * the view ID, and the hovercraft-hit path sends RPC_DestroyDice to other peers. Initialize must
 * run before Fire or any collision, since it sets objAudioSource1 and sndCollision.
 */
using UnityEngine;
using System.Collections;

public class scrDice : MonoBehaviour {

	// Start of public members

	public void Initialize(GameObject objHovercraft, Transform objParentTransform, int iNumber)
	{
		// Audio source setup
		objAudioSource1 = this.gameObject.audio;
		// Volume is zero when sound effects are off, so clips still play, only silently.
		objAudioSource1.volume = (scrSettings.bSoundeffectsEnabled)
			? scrSettings.fSOUNDEFFECTSVOLUME : 0;

		// Audio sound setup
		sndCollision = (AudioClip)Resources.Load("Audio/Sound/sndImpact1");

		// Initialized variables setup
		objRigidBodyHovercraft = objHovercraft.rigidbody;
		// Only 0 and 1 get a specific rotation and a spin; other values keep the prefab's local
		// rotation and get no torque.
		iDiceNumber = iNumber;

		// Transform setup
		this.transform.parent = objParentTransform;
		this.transform.localPosition = new Vector3(-0.573f, 0.265f, 0);

		if (iDiceNumber == 0) {
			this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 45));
		}
		else if (iDiceNumber == 1) {
			// Dice 1 mirrors dice 0 across x, so -0.573 becomes 0.573 and the pair sits on
			// opposite sides.
			this.transform.localPosition = new Vector3(this.transform.localPosition.x * -1,
													   this.transform.localPosition.y,
													   this.transform.localPosition.z);
			this.transform.localRotation = Quaternion.Euler(new Vector3(45, 90, 0));
		}

		// Static state setup
		this.rigidbody.isKinematic = true;
		// While carried it follows its parent without simulating or pushing the hovercraft.
		this.collider.isTrigger = true;

	}

	public void Initialize(NetworkViewID networkviewID, GameObject objHovercraft, Transform objParentTransform, int iNumber)
	{
		// The view ID is assigned before the shared setup, so RPCs sent through this networkView
		// use the given ID.
		this.networkView.viewID = networkviewID;
		Initialize (objHovercraft, objParentTransform, iNumber);
		// Set after Initialize; the single-player overload leaves it false, so no RPC is ever
		// sent.
		bMultiPlayer = true;
	}

	// Start of private members

	private enum enuDiceState
	{
		/// <summary>
		/// Default state until Fire; timeouts and hovercraft hits are ignored here.
		/// </summary>
		NotActive,
		Active,
		/// <summary>
		/// Marks that FlickerAndDestroy has started, so it is not started a second time.
		/// </summary>
		Destroying
	}

	private Rigidbody objRigidBodyHovercraft;
	private bool bMultiPlayer;
	
	private float fTimeDiceLives = 90.0f;
	/// <summary>
	/// Seconds after firing during which hovercraft hits do not remove the dice.
	/// </summary>
	private float fTimeDiceWontDisappear = 2;
	private int iDiceNumber;
	private enuDiceState currentState;
	/// <summary>
	/// Time.time at Fire; the base for both the lifetime and the grace period.
	/// </summary>
	private float fTimeOfFire;
	private AudioSource objAudioSource1;
	private AudioClip sndCollision;

	/// <summary>
	/// Setting Destroying first keeps the next physics step from starting another coroutine; fired
	/// at 10 s, removal starts after 100 s.
	/// </summary>
	private void FixedUpdate() {

		/* Destroy dice after too long time
		 * **************************************************************** */
		if (currentState == enuDiceState.Active && Time.time > fTimeOfFire + fTimeDiceLives) {
			currentState = enuDiceState.Destroying;
			StartCoroutine(FlickerAndDestroy());
		}
	}

	public void Fire(Vector3 vecHovercraftPosition, Quaternion quaHovercraftRotation, Vector3 vecHovercraftVelocity) {

		/* Start custom setup
		 * **************************************************************** */

		// State setup
		currentState = enuDiceState.Active;
		fTimeOfFire = Time.time;

		// Transform setup
		Vector3 vecTemp = this.transform.localPosition;
		// Local offset and rotation are read before unparenting, because clearing the parent turns
		// localPosition into a world value.
		Quaternion quaTemp = this.transform.localRotation;
		this.transform.parent = null;
		// The carried offset is rotated by the hovercraft's rotation to get the world launch
		// point, and the stored local rotation is added on top.
		this.transform.position = vecHovercraftPosition + quaHovercraftRotation * vecTemp;
		this.transform.rotation = quaHovercraftRotation;
		this.transform.Rotate(quaTemp.eulerAngles);

		this.collider.isTrigger = false;
		this.rigidbody.isKinematic = false;
		this.rigidbody.AddForce(vecHovercraftVelocity, ForceMode.VelocityChange);
		// The dice keeps the hovercraft's velocity plus 2 units/s upward.
		this.rigidbody.AddForce(new Vector3(0f, 2f, 0f), ForceMode.VelocityChange);

		// Spin comes 0.1 s after release, about the direction of travel.
		StartCoroutine(WaitAndSpin(0.1f, vecHovercraftVelocity.normalized));
	}
	
	private IEnumerator WaitAndSpin(float fSeconds, Vector3 vecSpinDirection) {
		yield return new WaitForSeconds(fSeconds);

		// Add spin
		if (iDiceNumber == 0)
			this.rigidbody.AddTorque(vecSpinDirection * -300, ForceMode.Impulse);
		else if (iDiceNumber == 1)
			this.rigidbody.AddTorque(vecSpinDirection * 300, ForceMode.Impulse);
	}

	void OnCollisionEnter(Collision objCollisionInfo) {

		// Plays only when idle, so rapid bounces do not restart the sound; the tag here is that of
		// the hit object itself, not its root.
		if (!objAudioSource1.isPlaying && objCollisionInfo.collider.gameObject.tag != "tagHovercraft") {
			objAudioSource1.clip = sndCollision;
			objAudioSource1.Play();
		}

		if (currentState == enuDiceState.Active) {
			// Climbs to the root, because the hovercraft tag sits on the root while the hit
			// collider may be a child.
			GameObject objParentOfCollider = objCollisionInfo.gameObject;
			while (objParentOfCollider.transform.parent != null) {
				objParentOfCollider = objParentOfCollider.transform.parent.gameObject;
			}

			if (Time.time > fTimeOfFire + fTimeDiceWontDisappear) {
				if (objParentOfCollider.tag == "tagHovercraft") {

					if (bMultiPlayer)
					{
						// Only the peer that sees the hit sends this; the receivers start their
						// own flicker.
						this.networkView.RPC ("RPC_DestroyDice", RPCMode.Others);
					}

					currentState = enuDiceState.Destroying;
					StartCoroutine(FlickerAndDestroy());
				}
			}
		}
	}

	private IEnumerator FlickerAndDestroy() {

		// 0.2 s wait plus six toggles 0.1 s apart, about 0.8 s in all; the even count leaves the
		// renderer as it was before Destroy.
		yield return new WaitForSeconds(0.2f);

		// Flicker, then destroy dice
		for(int i = 0; i < 6; i++) {
			this.renderer.enabled = !this.renderer.enabled;
			yield return new WaitForSeconds(.1f);
		}

		Destroy(this.gameObject);
	}

	[RPC]
	private void RPC_DestroyDice()
	{
		// Skips a dice that is already being removed locally.
		if (currentState != enuDiceState.Destroying) {
			currentState = enuDiceState.Destroying;
			StartCoroutine(FlickerAndDestroy());
		}
	}

}
