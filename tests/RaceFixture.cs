// Test data: a small race level and the prefabs the race loads (engine scenes and assets are not written).
// Track: a rectangle 200 x 100 of track points 5 apart, start just before the finish line.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds a small race level and the prefabs the race loads in code and registers them with
/// EngineHost under the game's level and resource names. AddTo only registers; BuildLevel runs when
/// the level loads and is what fills objPickup, objRoad and objCurvestone, so tests may read those
/// only after the race level has loaded. Point turns a track index into a centre-line position and
/// is shared by the control mesh, the pickup's placement and the tests' Drive.
/// </summary>
public static class RaceFixture
{
	/// <summary>
	/// 120 points 5 apart make 600, the perimeter of the 200 by 100 rectangle.
	/// </summary>
	public const int iPOINTS = 120;
	// The level's objects that tests touch (triggers arrive by SendMessage)
	public static GameObject objPickup, objRoad, objCurvestone;

	// Track point k on the centre line (travelling +x first, counter-clockwise)
	public static Vector3 Point(int k)
	{
		// The double modulo wraps any index: k = -1 gives 119, so d = 595 and the point is (0, 0,
		// 5); k = 121 gives d = 5.
		float d = ((k % iPOINTS) + iPOINTS) % iPOINTS * 5f;
		if (d < 200) return new Vector3(d, 0, 0);
		// For example k = 50 gives d = 250, which lies on this edge at (200, 0, 50).
		if (d < 300) return new Vector3(200, 0, d - 200);
		if (d < 500) return new Vector3(500 - d, 0, 100);
		return new Vector3(0, 0, 600 - d);
	}

	public static void AddTo(string strLevel)
	{
		EngineHost.AddLevel(strLevel, BuildLevel);
		EngineHost.AddAsset("Prefabs/pfbHovercraft", Hovercraft());
		// The rocket's collider sits on the objModel child, which is what the rocket test checks
		// against the wall.
		GameObject objRocket = Child(null, "Rocket", typeof(Rigidbody), typeof(AudioSource), typeof(ParticleEmitter), typeof(NetworkView), typeof(scrRocket));
		objRocket.tag = "tagRocket";
		Child(objRocket, "objModel", typeof(BoxCollider));
		EngineHost.AddAsset("Prefabs/pfbRocket", objRocket);
		GameObject objDice = Child(null, "Dice", typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(Renderer), typeof(NetworkView), typeof(scrDice));
		objDice.tag = "tagDice";
		EngineHost.AddAsset("Prefabs/pfbDice", objDice);
		EngineHost.AddAsset("Prefabs/pfbExplosion", Child(null, "Explosion", typeof(AudioSource), typeof(ParticleEmitter), typeof(scrExplosion)));
	}

	/// <summary>
	/// Components are added in the order given, and a type listed twice adds two components, as the
	/// hovercraft's two AudioSources do.
	/// </summary>
	private static GameObject Child(GameObject objParent, string strName, params Type[] arrTypes)
	{
		GameObject obj = new GameObject(strName);
		if (objParent != null) obj.transform.parent = objParent.transform;
		foreach (Type t in arrTypes) obj.AddComponent(t);
		return obj;
	}

	private static GameObject Hovercraft()
	{
		GameObject obj = Child(null, "Hovercraft", typeof(Rigidbody), typeof(BoxCollider), typeof(Renderer), typeof(AudioSource), typeof(AudioSource), typeof(NetworkView), typeof(scrHovercraftController));
		obj.tag = "tagHovercraft";
		// The network view sends the controller's state unreliably, the path by which an
		// opponent's position reaches the other side.
		obj.networkView.observed = obj.GetComponent(typeof(scrHovercraftController));
		obj.networkView.stateSynchronization = NetworkStateSynchronization.Unreliable;
		// The child names are the ones tests look up with FindChild.
		GameObject objWeapons = Child(obj, "Weapons", typeof(scrHovercraftWeapon));
		Child(objWeapons, "Nitro", typeof(ParticleEmitter));
		Child(objWeapons, "WeaponRocket", typeof(Renderer));
		Child(objWeapons, "WeaponDices", typeof(Renderer));
		Child(obj, "modHovercraftwindow", typeof(Renderer));
		Child(obj, "Propeller", typeof(scrPropeller));
		Child(obj, "Shadow", typeof(scrHovercraftShadowFollow));
		return obj;
	}

	private static void BuildLevel()
	{
		GameObject objStart = new GameObject("StartPosition");
		objStart.tag = "tagStartPosition";
		objStart.transform.position = new Vector3(0, 1, 10);
		objStart.transform.rotation = Quaternion.Euler(0, 180, 0);

		GameObject objVisuals = Child(null, "Visuals", typeof(scrVisualsController));
		objVisuals.tag = "tagVisuals";
		Child(objVisuals, "StartClock", typeof(GUIText), typeof(AudioSource), typeof(scrStartClock));

		Child(null, "HUD", typeof(scrHUDController)).tag = "tagHUD";
		GameObject objMinimap = Child(null, "Minimap", typeof(scrMinimapController));
		objMinimap.tag = "tagMinimap";
		GameObject objMap = Child(objMinimap, "Map", typeof(GUITexture), typeof(scrPositionMap));
		objMap.guiTexture.texture = (Texture)Resources.Load("HUDTextures/texHUDMap");
		GameObject objTerrain = Child(null, "Terrain", typeof(Terrain));
		((Terrain)objTerrain.GetComponent(typeof(Terrain))).terrainData.size = new Vector3(400, 50, 300);
		objTerrain.transform.position = new Vector3(-100, 0, -100);
		Child(null, "Main Camera", typeof(Camera), typeof(scrCameraController)).tag = "MainCamera";
		Child(null, "DebugInfo", typeof(scrDebugInfo));

		// Control mesh: per track point the inner edge (3k) and outer edge (3k+1, 3k+2)
		Mesh objMesh = new Mesh { vertices = new Vector3[iPOINTS * 3], triangles = new int[iPOINTS * 6] };
		for (int k = 0; k < iPOINTS; k++)
		{
			// The direction runs from the previous to the next point; at corner point 40 that is
			// from (195, 0, 0) to (200, 0, 5), a diagonal.
			Vector3 vecDir = (Point(k + 1) - Point(k - 1)).normalized;
			// (-z, 0, x) turns the direction left; along +x it gives +z, into the rectangle's
			// inside, 6 from the centre line.
			Vector3 vecSide = new Vector3(-vecDir.z, 0, vecDir.x) * 6;
			objMesh.vertices[3 * k] = Point(k) + vecSide;
			objMesh.vertices[3 * k + 1] = Point(k) - vecSide;
			objMesh.vertices[3 * k + 2] = Point(k) - vecSide;
			// n wraps to 0, so the last quad closes the loop onto the first; each quad is two
			// triangles, and 3k+2 is never used in one.
			int n = (k + 1) % iPOINTS;
			int[] arrTriangles = { 3 * k, 3 * k + 1, 3 * n, 3 * k + 1, 3 * n + 1, 3 * n };
			Array.Copy(arrTriangles, 0, objMesh.triangles, 6 * k, 6);
		}
		GameObject objControl = Child(null, "Controlmesh", typeof(MeshCollider));
		objControl.tag = "tagControlmesh";
		objControl.layer = LayerMask.NameToLayer("layControlmesh");
		((MeshCollider)objControl.collider).sharedMesh = objMesh;

		objPickup = Child(null, "Pickup", typeof(AudioSource), typeof(NetworkView), typeof(scrPickupPowerup));
		// Point 10 is (50, 0, 0); the pickup floats 1 above it.
		objPickup.transform.position = Point(10) + new Vector3(0, 1, 0);
		Child(objPickup, "Box", typeof(Renderer));
		objCurvestone = Child(null, "Curvestone", typeof(BoxCollider), typeof(scrRoadFrictionDetection));
		((scrRoadFrictionDetection)objCurvestone.GetComponent(typeof(scrRoadFrictionDetection))).TypeOfSurface = scrWheelFriction.enuTypeOfSurface.Curvestone;
		objRoad = Child(null, "Road", typeof(BoxCollider), typeof(scrRoadFrictionDetection));
		// The tag is what the rocket looks for when it ignores collisions with the invisible wall.
		Child(null, "Wall", typeof(BoxCollider)).tag = "tagInvisibleWall";
	}
}

