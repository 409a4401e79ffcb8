using UnityEngine;

public class scrExplosion : MonoBehaviour {

	/* Script for handling a rocket explosion. Called upon creation of an explosion, and
	 * adds the explosion force to all relevant players. Also handles the explosion particle emitter
	 * effect, destroying itself when the effect is finished.
	 * **************************************************************** */

	public void Initialize(float fStrength) {

		// Setup playing of sound
		this.audio.volume = (scrSettings.bSoundeffectsEnabled)
			? scrSettings.fSOUNDEFFECTSVOLUME : 0;

		sndExplosion = (AudioClip)Resources.Load("Audio/Sound/sndRocketExplosion");
		this.audio.clip = sndExplosion;
		this.audio.Play();

		// Starting values
		fTimeOfCreation = Time.time;

		// Get reference to scrGameController
		objGameController = ((scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController))).GameController_;

		// Get all objects in scene near explosion position
		Collider[] objNearbyObjects = Physics.OverlapSphere(transform.position, fRadius);
		// Each collider is handled on its own, so an object with several colliders in range
		// receives the force once per collider.
		foreach (Collider objCurrentNearbyObject in objNearbyObjects) {

			// Continue if gameobject has no rigidbody, we aren't able to add explosive force to gameobjects
			// without rigidbodies.
			if (objCurrentNearbyObject.rigidbody == null)
				continue;

			// Retrieve main parent of the child
			GameObject objParentOfCollider = objCurrentNearbyObject.gameObject;
			while (objParentOfCollider.transform.parent != null) {
				objParentOfCollider = objParentOfCollider.transform.parent.gameObject;
			}

			// Rocket has no power against opponents
			if (objParentOfCollider.tag == "tagOpponent")
				continue;

			// Hovercrafts get a much stronger force
			if (objParentOfCollider.tag == "tagHovercraft") {

				// At strength 1, hovercrafts get 500 * 1000 = 500000 instead of 500. The last
				// argument is the upwards modifier.
				objCurrentNearbyObject.rigidbody.AddExplosionForce(
					fBasicPower * fStrength * 1000,
					transform.position,
					fRadius,
					2);
			}
			else {
				objCurrentNearbyObject.rigidbody.AddExplosionForce(
					fBasicPower * fStrength,
					transform.position,
					fRadius,
					2);
			}
		}
	}

	/// <summary>
	/// The particle emitter is switched off once it runs empty, at least 0.1 s after creation. The
	/// object is always destroyed 3 s after creation.
	/// </summary>
	void Update() {

		// Check explosion time to destroy effect
		if (Time.time > fTimeOfCreation + .1f && this.particleEmitter.particleCount < 1) {
			this.particleEmitter.emit = false;
		}

		if (Time.time > fTimeOfCreation + fTimeExplosionLast) {
			Destroy(this.gameObject);
		}
	}

	private scrGameController objGameController;

	private AudioClip sndExplosion;
	private float fTimeOfCreation;
	private float fRadius = 20f;
	private float fBasicPower = 500f;
	private readonly float fTimeExplosionLast = 3f;
}
