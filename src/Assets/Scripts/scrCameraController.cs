/*
 * Moves the camera after the player's hovercraft, which it takes from the game controller once
 * that exists. In third-person mode FixedUpdate pulls the camera toward a point behind and above
 * the craft with a damped spring and aims it just above the craft. In first-person mode Update
 * snaps the camera onto the craft. Update sets the spring strength each frame from the race state.
 */
using UnityEngine;

public class scrCameraController : MonoBehaviour {

	private scrGameController gameController;
    private GameObject objectToFollow;
	
	private float fDistance = 2f;
	private float fHeight = 0.7f;

    /// <summary>
    /// Spring stiffness once the race has begun; before the start Update uses 600 instead.
    /// </summary>
    private float fAccelerationForce = 500;
	private float fDamping = 10f;
	private float fMass = 5;
	
	public enum CameraModes {ThirdPerson, FirstPerson};
	/// <summary>
	/// Fixed when the object is created, from the settings; nothing in this class switches it.
	/// </summary>
	private CameraModes cameraMode = scrSettings.initialCameraMode;

    private float fCurrentAccelerationForce;
    private Vector3 vecSpeed = Vector3.zero;

	void Start() {
		gameController = ((scrProgramController) GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController))).GameController_;
	}
	
	void Update() {
		//accelerate forward at first
        if (gameController.CurrentRaceState_ == scrGameController.enuRaceState.NotStarted) {
            fCurrentAccelerationForce = 600;
        } else {
            fCurrentAccelerationForce = fAccelerationForce;
        }

        //If no object to follow set when var in gamecontroller is not null
        if (objectToFollow == null && gameController.PlayerHovercraftObject != null) {
            objectToFollow = gameController.PlayerHovercraftObject;
        }
		
		if (cameraMode == CameraModes.FirstPerson && objectToFollow != null) { 			
			transform.position = objectToFollow.transform.position;
			transform.rotation = objectToFollow.transform.rotation;
			// Raises the view 0.3 units along the craft's own up axis.
			transform.Translate(new Vector3(0,0.3f,0), Space.Self);
		}
	}

    void FixedUpdate() {

        if (cameraMode == CameraModes.ThirdPerson && objectToFollow != null) {
            float dt = Time.fixedDeltaTime;
            var localTarget = Vector3.zero;
            // Only the craft's yaw is kept, so its pitch and roll do not swing the camera.
            localTarget.y = objectToFollow.transform.rotation.eulerAngles.y;
            Vector3 wantedPosition = objectToFollow.transform.position + Quaternion.Euler(localTarget) * new Vector3(0, fHeight, -fDistance);
            var vecToIdeal = wantedPosition - transform.position;
            // Spring toward the ideal spot minus drag on the current speed. With the camera at
            // rest 1 unit off, 500 * 1 / mass 5 gives 100 units/s², which over a 0.02 s step adds
            // 2 to speed and moves the camera 0.04.
            var acceleration = fCurrentAccelerationForce * vecToIdeal - fDamping * vecSpeed;

            var vecCameraAcceleration = acceleration / fMass;
            vecSpeed += vecCameraAcceleration * dt;

            transform.position += vecSpeed * dt;
            transform.LookAt(new Vector3(objectToFollow.transform.position.x, objectToFollow.transform.position.y + 1, objectToFollow.transform.position.z));
        }


    }

}
