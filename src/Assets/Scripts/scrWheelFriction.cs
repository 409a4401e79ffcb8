/*
 * Lowers a wheel's friction and raises the hovercraft's drag while the wheel is off both Road and
 * Curvestone surfaces, and restores them when it is back on either. Initialize must run first. It
 * finds the wheel's own BoxCollider, the WheelCollider on its parent and the Rigidbody on the
 * root, and it activates only if all three exist. Other scripts call the Report methods to set the
 * surface flags, and LateUpdate applies a change once per transition.
 */
using UnityEngine;

public class scrWheelFriction : MonoBehaviour
{
	#region Variables
	public float fForwardFrictionFactor = 0.8f;
	public float fSidewaysFrictionFactor = 0.8f;
	public float fAddToDrag = 0.1f;	
	public enum enuTypeOfSurface {Road, Curvestone};
	
	private BoxCollider objMyBoxCollider;
	private WheelCollider objParentWheelCollider;
	private Rigidbody objRigidbodyHovercraft;
	private bool bActive = false;
	
	private float fInitialForwardFriction;
	private float fInitialSidewaysFriction;
	private float fInitialDrag;
	
	private bool bWheelOnRoad = false;
	private bool bWheelOnCurve = false;
	/// <summary>
	/// Guards LateUpdate so friction is cut and drag added once per off-surface spell, not every
	/// frame. Both surface flags start false, so the first LateUpdate after activation reduces
	/// friction until a report arrives.
	/// </summary>
	private bool bFullFrictionApplied = true; //Full friction by default
	#endregion
	#region Methods
	#region Initialize
	// Use this for initialization
	public void Initialize (float fRigidBodyDrag)
	{
		//Find boxcollider and parent wheelcollider of gameObject
		if(gameObject.collider != null)
		{
			if(gameObject.collider is BoxCollider)
			{
				objMyBoxCollider = (BoxCollider)gameObject.collider;	
			}
			else
			{
				scrHelper.DebugLog("scrWheelFriction: No boxcollider found");	
			}
		}
		else
		{
			scrHelper.DebugLog("scrWheelFriction: No boxcollider found");	
		}
		
		// Needs transform.parent to exist; on a root-level object this line throws.
		if(transform.parent.gameObject.collider != null)
		{
			if(transform.parent.gameObject.collider is WheelCollider)
			{
				objParentWheelCollider = (WheelCollider)transform.parent.gameObject.collider;	
			}
			else
			{
				scrHelper.DebugLog("scrWheelFriction: No wheelcollider found at parent");	
			}
		}
		else
		{
			scrHelper.DebugLog("scrWheelFriction: No wheelcollider found at parent");	
		}
		
		//Find rigidbody of the main hovercraft gameobject
		Transform tMain = transform;
		while(tMain.parent != null)
		{
			tMain = tMain.parent;
		}
		objRigidbodyHovercraft = tMain.rigidbody;
		if(objRigidbodyHovercraft == null)
		{
			scrHelper.DebugLog("scrWheelFriction: Couldn't find rigidbody of Hovercraft");
		}
		
		//Continue if we found all of them OK
		if(objMyBoxCollider != null && objParentWheelCollider != null && objRigidbodyHovercraft != null)
		{
			bActive = true;
			
			//Set the size of the box collider to the exact place that the wheel could be
			objMyBoxCollider.size = new Vector3(0.0f,objParentWheelCollider.radius*2 + objParentWheelCollider.suspensionDistance,
				objParentWheelCollider.radius*2 + objParentWheelCollider.suspensionDistance);
			// The box spans the wheel's travel. Radius 0.4 and suspension 0.2 give size (0, 1.0,
			// 1.0), and the box is moved down by 0.1.
			objMyBoxCollider.transform.localPosition = new Vector3(0.0f, -(objParentWheelCollider.suspensionDistance/2), 0.0f);
				
			//Save initial values
			fInitialForwardFriction = objParentWheelCollider.forwardFriction.stiffness;
			fInitialSidewaysFriction = objParentWheelCollider.sidewaysFriction.stiffness;
			// Drag comes from the caller rather than from the rigidbody, and restoring compares
			// against this value.
			fInitialDrag = fRigidBodyDrag;
		}
		else
		{
			scrHelper.DebugLog("scrWheelFriction is missing certain references.");	
		}
	}
	#endregion
	#region Update	
	// Update is called once per frame
	void Update () {
		transform.Translate(Vector3.zero);
	}
	#endregion
	#region Report Functions (called from other script)	
	public void ReportColliderOnSurface(enuTypeOfSurface TypeOfSurface)
	{
		// Any surface other than Curvestone counts as road.
		if(TypeOfSurface == enuTypeOfSurface.Curvestone)
		{
			bWheelOnCurve = true;
		}
		else
		{
			bWheelOnRoad = true;	
		}
	}
	
	public void ReportColliderOffSurface(enuTypeOfSurface TypeOfSurface)
	{
		if(TypeOfSurface == enuTypeOfSurface.Curvestone)
		{
			bWheelOnCurve = false;
		}
		else
		{
			bWheelOnRoad = false;	
		}
	}
	#endregion
	#region LateUpdate	
	void LateUpdate()
	{
		if(bActive)
		{	
			if(!bWheelOnRoad && !bWheelOnCurve && bFullFrictionApplied) //Wheel off the surface
			{
				// WheelFrictionCurve is a struct, so it is copied, changed and assigned back
				// before the collider sees the new stiffness. For example, stiffness 1.0 with
				// factor 0.8 becomes 0.8.
				WheelFrictionCurve frictionCurve = objParentWheelCollider.forwardFriction;
				frictionCurve.stiffness = fInitialForwardFriction * fForwardFrictionFactor;
				objParentWheelCollider.forwardFriction = frictionCurve;
				frictionCurve = objParentWheelCollider.sidewaysFriction;
				frictionCurve.stiffness = fInitialSidewaysFriction * fSidewaysFrictionFactor;
				objParentWheelCollider.sidewaysFriction = frictionCurve;
				// Each wheel on the shared rigidbody adds its own fAddToDrag. Four wheels off the
				// surface raise drag by 0.4 at the default.
				objRigidbodyHovercraft.drag = objRigidbodyHovercraft.drag + fAddToDrag;
				bFullFrictionApplied = false;
			}
			else if(bWheelOnRoad || bWheelOnCurve) //Wheel on road or aplanadeur
			{
				if(!bFullFrictionApplied) //Full wheelfriction wasn't applied until now
				{
					WheelFrictionCurve frictionCurve = objParentWheelCollider.forwardFriction;
					frictionCurve.stiffness = fInitialForwardFriction;
					objParentWheelCollider.forwardFriction = frictionCurve;
					frictionCurve = objParentWheelCollider.sidewaysFriction;
					frictionCurve.stiffness = fInitialSidewaysFriction;
					objParentWheelCollider.sidewaysFriction = frictionCurve;
					// Reverses the earlier addition: drag of 0.6 over an initial 0.5 returns to
					// 0.5.
					if(objRigidbodyHovercraft.drag > fInitialDrag)
					{
						objRigidbodyHovercraft.drag = objRigidbodyHovercraft.drag - fAddToDrag;
					}
					bFullFrictionApplied = true;
				}
			}
		}
	}
	#endregion
	#endregion
}
