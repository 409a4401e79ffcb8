using UnityEngine; using System.Collections;
public class scrHovercraftShadowFollow : MonoBehaviour {
  Transform hovercraftTransform;
  float fHeight = 1.1f;
  
  // Initialization
  void Start() {
    // Find parent holder (hovercraft)
    hovercraftTransform = transform.parent.transform;
    // If not found return error
    if(hovercraftTransform == null)
      scrHelper.DebugLog("ScrHovercraftShadowFollow could not find HovercraftObject");
  }
  
  // Apply movement of shadow (after hovercraft controller!)
  void LateUpdate () {
    transform.position = hovercraftTransform.position;
    // Fixed world rotation, so the shadow never tilts or turns with the hovercraft.
    transform.rotation = Quaternion.Euler(new Vector3(90f, 0, 0));
    // World space keeps the fHeight offset straight up whatever the rotation.
    transform.Translate(new Vector3(0, fHeight, 0), Space.World);
  }
}
