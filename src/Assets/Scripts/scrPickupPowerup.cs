/*
 * A powerup pickup hides all its child renderers when a hovercraft touches it, tells the local
 * player's hovercraft controller, and shows itself again dTIMETORESPAWN seconds later. In
 * multiplayer it sends RPC_PickedUpPowerup, so other peers hide their copy and start their own
 * respawn timer.
 */
using UnityEngine;

public class scrPickupPowerup : MonoBehaviour {

	private scrGameController gameController;

	private AudioClip sndPowerupPickup;

	private bool bActive;
	private double dTIMETORESPAWN = 3.0;
	private double dTimeOfPickup;

	void Start () {
		// Audio source setup
		this.audio.volume = (scrSettings.bSoundeffectsEnabled)
			? scrSettings.fSOUNDEFFECTSVOLUME : 0;

		// Setup of gameController
		gameController = ((scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController))).GameController_;

		// Audio sound setup
		sndPowerupPickup = (AudioClip)Resources.Load("Audio/Sound/sndPowerupPickup");

		// If preferred powerups are off, dTimeOfPickup stays 0 and the >0 check in Update keeps it
		// hidden for good.
		bActive = scrSettings.bPreferredPowerUps;
		SetRenderers(bActive);
		dTimeOfPickup = 0.0;
	}

	void Update() {
		// Picked up at 12.0 s, it reappears on the first frame after 15.0 s.
		if (!bActive && dTimeOfPickup > 0.0 && Time.time > dTimeOfPickup + dTIMETORESPAWN) {
			bActive = true;
			SetRenderers(true);
		}
	}
	
	void OnTriggerEnter(Collider objOtherCollider) {
		if (bActive) {
			// A hovercraft is recognised on the collider's own object or its direct parent only.
			if (objOtherCollider.gameObject.tag == "tagHovercraft" || (objOtherCollider.transform.parent != null && objOtherCollider.transform.parent.gameObject.tag == "tagHovercraft")) {

				// Start playing pickup sound
				audio.clip = sndPowerupPickup;
				audio.Play();
				
				bActive = false;
				SetRenderers(false);
				dTimeOfPickup = Time.time;

				gameController.PlayerHovercraftController.PickupPowerup_PickedUp();

				// Report pickup over network in multiplayer
				if (gameController.RunningMultiplayer)
				{
					this.networkView.RPC ("RPC_PickedUpPowerup", RPCMode.Others);
				}
			}
		}
	}

	private void SetRenderers(bool bValueToSet) {
		Renderer ren;
		foreach (Component component in transform.GetComponentsInChildren(typeof(Renderer))) {
			ren = (Renderer)component;
			ren.enabled = bValueToSet;
		}
	}

	[RPC]
	private void RPC_PickedUpPowerup()
	{
		bActive = false;
		SetRenderers(false);
		dTimeOfPickup = Time.time;
	}
}
