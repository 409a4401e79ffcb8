/*
 * A trigger volume tags a surface type and reports wheel colliders entering and leaving it to
 * their scrWheelFriction component, passing TypeOfSurface on both calls.
 */
using UnityEngine;

public class scrRoadFrictionDetection : MonoBehaviour {

	// public members
	public scrWheelFriction.enuTypeOfSurface TypeOfSurface;

	void OnTriggerEnter(Collider objOtherCollider) {
		if (objOtherCollider.gameObject.tag == "tagWheelCollider") {
			Component objCurrentComponent = objOtherCollider.gameObject.GetComponent("scrWheelFriction");
			
			// The type test also rejects a null result when the wheel object has no
			// scrWheelFriction.
			if (objCurrentComponent is scrWheelFriction) {
				((scrWheelFriction)objCurrentComponent).ReportColliderOnSurface(TypeOfSurface);
			}
		}
	}
	
	void OnTriggerExit(Collider objOtherCollider) {
		if (objOtherCollider.gameObject.tag == "tagWheelCollider") {
			Component objCurrentComponent = objOtherCollider.gameObject.GetComponent("scrWheelFriction");

			if (objCurrentComponent is scrWheelFriction) {
				((scrWheelFriction)objCurrentComponent).ReportColliderOffSurface(TypeOfSurface);
			}
		}
	}
}
