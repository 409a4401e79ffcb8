/*
 * Spins a propeller part about its local z axis every frame. The rate is a fixed idle rate plus a
 * rate scaled by the hovercraft controller found on the root of the part's transform hierarchy.
 */
using UnityEngine;

public class scrPropeller : MonoBehaviour
{
	#region Variables
	private scrHovercraftController objHovercraft;
	
	private float fIdleSpeed = 5.0f; //degrees/s
	private float fPropellerSpeed = 1000.0f; //degrees/s
	#endregion
	#region Methods
	#region Start and update	
	void Start()
	{
		GameObject objFind = gameObject;
		while(objFind.transform.parent != null)
		{
			objFind = objFind.transform.parent.gameObject;	
		}
		
		objHovercraft = (scrHovercraftController)objFind.GetComponent(typeof(scrHovercraftController));	
	}
	
	void Update ()
	{
		Vector3 vecRotation = transform.localRotation.eulerAngles;
	    // A GetPropellerSpeed of 0.5 gives 0.5 × 1000 + 5 = 505 degrees per second, subtracted so
	    // the spin runs toward negative z.
	    transform.localRotation = Quaternion.Euler(vecRotation.x,vecRotation.y,
			vecRotation.z - fPropellerSpeed * objHovercraft.GetPropellerSpeed() * Time.deltaTime - fIdleSpeed * Time.deltaTime);
	}
	#endregion
	#endregion
}
