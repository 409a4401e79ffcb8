/*
 * Tracks a hovercraft's progress along a control mesh whose vertex indices that are multiples of 3
 * serve as ordered track points. Initialize finds the mesh by tag and its layer by name, and it
 * disables tracking if either is missing. Each physics step a downward ray finds the triangle
 * under the craft. When the triangle changes, its lowest multiple-of-3 vertex is reported to the
 * hovercraft controller only if it is the next point or lies within the allowed gap ahead. The Get
 * helpers walk the points in steps of 3 and wrap at both ends.
 */
using UnityEngine;

public class scrTractionControl : MonoBehaviour {
	
	#region Variables
	private GameObject objHovercraft;
	private scrHovercraftController objHovercraftContoller;
	private Mesh objControlMesh;
	private Vector3 vecPositionControlMesh;
	public Vector3 ControlMeshPosition
	{
		get
		{
			return vecPositionControlMesh;	
		}
	}
	
	/// <summary>
	/// Being static, this count is shared by every instance and by GetTotalNumberTrackPoints, and
	/// whichever Initialize ran last sets it.
	/// </summary>
	private static int iNumberVertices;
	public static int NumberOfVertices
	{
		get
		{
			return iNumberVertices;	
		}
	}
	private int iStartVertexNr;
	private int iLayerMask;
	
	private int iLastPassedTriangle;
	private int iLastPassedVertexNr;
	private int iLastLegalVertexNr;
	public int LastLegalVertexNr
	{
		get
		{
			return iLastLegalVertexNr;	
		}
	}
	
	private bool bActive = false;
	#endregion
	#region Methods
	#region Initialize
	public void Initialize(GameObject objHovercraft)
	{
		this.objHovercraft = objHovercraft;
		this.objHovercraftContoller = (scrHovercraftController)objHovercraft.GetComponent(typeof(scrHovercraftController));
		
		bActive = true;
		
		if(LayerMask.NameToLayer("layControlmesh") >= 0)
		{
			iLayerMask = 1 << LayerMask.NameToLayer("layControlmesh");	
		}
		else
		{
			bActive = false;	
		}
		
		if(GameObject.FindGameObjectWithTag("tagControlmesh") != null)
		{
			objControlMesh = ((MeshCollider)GameObject.FindGameObjectWithTag("tagControlmesh").collider).sharedMesh;
			iNumberVertices = objControlMesh.vertices.Length;
			vecPositionControlMesh = GameObject.FindGameObjectWithTag("tagControlmesh").transform.position;
		}
		else
		{
			bActive = false;
		}
		
		// On this level the hit triangle's indices are shifted up by 1 before the multiple-of-3
		// test. GetVertexPosition subtracts the same offset.
		if(Application.loadedLevelName == scrProgramController.strLVL_GAMETRACK2)
		{
			iStartVertexNr = 1;	
		}
		else
		{
			iStartVertexNr = 0;	
		}
		
		// Starting at 0 means a first hit on triangle 0 counts as already seen.
		iLastPassedTriangle = 0;
		iLastPassedVertexNr = 0;
		iLastLegalVertexNr = -1;
	}
	#endregion
	#region Update
	void FixedUpdate ()
	{
		RaycastHit objHitInfo; //Information about a hit (where we hit, on which object...)	
		
		if(bActive)
		{
			//Make a ray which detects where the hovercraft is
			if(Physics.Raycast(objHovercraft.transform.position, Vector3.down, out objHitInfo, scrSettings.iHOVER_TCRAYCASTLENGTH, iLayerMask))
			{	
				if(objHitInfo.triangleIndex != iLastPassedTriangle)
				{
					iLastPassedTriangle = objHitInfo.triangleIndex;
					Mesh meshHit = ((MeshCollider)objHitInfo.collider).sharedMesh;
					int[] arrVertices = {meshHit.triangles[objHitInfo.triangleIndex*3+0]+iStartVertexNr, meshHit.triangles[objHitInfo.triangleIndex*3+1]+iStartVertexNr, meshHit.triangles[objHitInfo.triangleIndex*3+2]+iStartVertexNr};
					int iIndex = -1;
					// Comparing the values divided by 3 orders them the same as the plain indices,
					// so this keeps the smallest multiple of 3. For example, corners 7, 9 and 12
					// select 9.
					for(int i=0; i<3; i++)
					{
						if((arrVertices[i]%3) == 0)
						{
							if(iIndex == -1 || ((float)arrVertices[i])/3 < ((float)arrVertices[iIndex])/3)
							{
								iIndex = i;	
							}
						}
					}
					if(iIndex > -1)
					{
						iLastPassedVertexNr = arrVertices[iIndex];
						
						// Only a result of 1 is accepted, so 0 and -1 are ignored alike. The
						// second argument is true when the index went down, as after GetNextVertex
						// wraps from the last point to 0.
						if(iLastLegalVertexNr < 0 || NewVertexAcceptence(iLastPassedVertexNr) == 1) //1=yes, 0=maybe, -1=no
						{
							objHovercraftContoller.TractionControl_NewTrackPoint(iLastPassedVertexNr, (iLastPassedVertexNr<iLastLegalVertexNr));
							iLastLegalVertexNr = iLastPassedVertexNr;
						}
					}
				}
			}
		}
	}
	#endregion
	#region Random
	private int NewVertexAcceptence(int iNewVertexNr)
	{
		if(GetNextVertex(iLastLegalVertexNr) == iNewVertexNr)
		{
			return 1;	
		}
		// This check runs before the forward-gap check. On a short track, a point that is both
		// within 5 steps back and within the gap ahead therefore counts as a step back.
		for(int i=1; i<=5; i++)
		{
			if(GetPrevVertex(iLastLegalVertexNr, i) == iNewVertexNr)
			{
				return 0;	
			}	
		}		
		for(int i=1; i<=scrSettings.iHOVER_TCALLOWEDGAP; i++)
		{
			if(GetNextVertex(iLastLegalVertexNr, i) == iNewVertexNr)
			{
				return 1;	
			}
		}		
		return -1;
	}
	
	public Vector3 GetVertexPosition(int iVertexNr) //from 1 to x
	{
		// Vertex 0 and the last vertex fall outside this range and give Vector3.zero. Only the
		// mesh object's position is added, not its rotation or scale.
		if(iVertexNr > 0 && iVertexNr < iNumberVertices-1)
		{
			return objControlMesh.vertices[iVertexNr-iStartVertexNr] + vecPositionControlMesh;
		}
		return Vector3.zero;
	}
	
	//Return the number of the legal previous vertex that lies iNumberOfSteps before the given vertex
	public int GetPrevVertex(int iStartVertex, int iNumberOfSteps)
	{
		int iOldVertex = iStartVertex;
		for(int i=0; i<iNumberOfSteps; i++)
		{
			iOldVertex -= 3;
			// Wraps to the highest multiple of 3 not above the last index. With 10 vertices, one
			// step back from 0 gives 9.
			if(iOldVertex < 0)
			{
				iOldVertex = iNumberVertices - 1;
				while(iOldVertex % 3 != 0)
				{
					iOldVertex--;	
				}
			}
		}
		return iOldVertex;
	}
	//Return the number of the legal previous vertex
	public int GetPrevVertex(int iStartVertex)
	{
		return (GetPrevVertex(iStartVertex, 1));	
	}
	
	//Return the number of the legal next vertex that lies iNumberOfSteps after the given vertex
	public int GetNextVertex(int iStartVertex, int iNumberOfSteps)
	{
		int iOldVertex = iStartVertex;
		for(int i=0; i<iNumberOfSteps; i++)
		{
			iOldVertex += 3;
			// Wraps to 0 without carrying the overshoot. With 10 vertices, 9 + 3 = 12 becomes 0.
			if(iOldVertex > iNumberVertices-1)
			{
				iOldVertex = 0;
			}
		}
		return iOldVertex;
	}
	//Return the number of the legal next vertex
	public int GetNextVertex(int iStartVertex)
	{
		return (GetNextVertex(iStartVertex,1));	
	}
	#endregion
	#region Static
	public static int GetTotalNumberTrackPoints(int iTrackpoints, int iLaps)
	{
		// For example, 2 laps on a 30-vertex mesh plus 6 points gives 66.
		return ((iLaps*iNumberVertices) + iTrackpoints);	
	}
	#endregion
	#endregion
}
