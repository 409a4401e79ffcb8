// Stand-in for Unity's engine API (UnityEngine), written for this game: rigidbodies whose velocities
// change by forces (bodies are not moved), colliders, raycasts against mesh triangles, overlap
// spheres, wheels, camera, terrain, particles and renderers. Collisions are not simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 centerOfMass { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		private Vector3 Change(Vector3 vec, ForceMode mode, float fMass)
		{
			switch (mode)
			{
				case ForceMode.Force: return vec / fMass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return vec * Time.fixedDeltaTime;
				case ForceMode.Impulse: return vec / fMass;
				default: return vec;
			}
		}

		public void AddForce(Vector3 vec) { AddForce(vec, ForceMode.Force); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		/// <summary>
		/// Velocity changes at once on each call, while Unity gathers forces and applies them in
		/// the next physics step.
		/// </summary>
		public void AddForce(Vector3 vec, ForceMode mode) { if (!isKinematic) velocity += Change(vec, mode, mass); }
		/// <summary>
		/// Divides by mass, while Unity scales torque by the body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 vec, ForceMode mode) { if (!isKinematic) angularVelocity += Change(vec, mode, mass); }

		// Force away from the explosion (its centre lowered by the upwards modifier), falling off linearly to the radius
		public void AddExplosionForce(float fForce, Vector3 vecPosition, float fRadius, float fUpwardsModifier)
		{
			Vector3 vecCentre = transform.position + centerOfMass;
			float fDistance = Vector3.Distance(vecCentre, vecPosition);
			if (fRadius > 0 && fDistance > fRadius) return;
			Vector3 vecDirection = (vecCentre - (vecPosition - new Vector3(0, fUpwardsModifier, 0))).normalized;
			float fFalloff = fRadius > 0 ? 1 - fDistance / fRadius : 1;
			AddForce(vecDirection * fForce * fFalloff, ForceMode.Force);
		}
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public struct JointSpring
	{
		public float spring, damper, targetPosition;
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public class WheelCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public JointSpring suspensionSpring { get; set; }
		public float mass { get; set; } = 1;
		public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { stiffness = 1 };
		public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1 };
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 impactForceSum;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public int triangleIndex;
		public Collider collider;
	}

	public static class LayerMask
	{
		private static readonly string[] arrLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "layControlmesh" };
		public static int NameToLayer(string strName) { return strName.Length == 0 ? -1 : Array.IndexOf(arrLayers, strName); }
	}

	public static class Physics
	{
		private static HashSet<(Collider, Collider)> setIgnored = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider a, Collider b) { setIgnored.Add((a, b)); setIgnored.Add((b, a)); }
		public static bool GetIgnoreCollision(Collider a, Collider b) { return setIgnored.Contains((a, b)); }

		private static List<T> All<T>() where T : Component
		{
			List<T> lst = new List<T>();
			foreach (GameObject obj in EngineHost.SceneObjects())
				foreach (Component c in obj.GetComponents(typeof(T))) lst.Add((T)c);
			return lst;
		}

		public static Collider[] OverlapSphere(Vector3 vecPosition, float fRadius)
		{
			// Only each collider's transform position is tested against the radius, while Unity
			// tests the collider's shape, so a large collider whose centre lies outside the sphere
			// is missed.
			return All<Collider>().FindAll(c => Vector3.Distance(c.transform.position, vecPosition) <= fRadius).ToArray();
		}

		// Nearest hit on the triangles of the mesh colliders in the layer mask
		public static bool Raycast(Vector3 vecOrigin, Vector3 vecDirection, out RaycastHit hit, float fDistance, int iLayerMask)
		{
			hit = new RaycastHit();
			bool bHit = false;
			Vector3 d = vecDirection.normalized;
			// Only mesh colliders can be hit here, while Unity also hits box and other collider
			// types.
			foreach (MeshCollider mc in All<MeshCollider>())
			{
				if (mc.sharedMesh == null || (iLayerMask & (1 << mc.gameObject.layer)) == 0) continue;
				Vector3[] v = mc.sharedMesh.vertices;
				int[] t = mc.sharedMesh.triangles;
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					float f = RayTriangle(vecOrigin, d, mc.transform.TransformPoint(v[t[i]]), mc.transform.TransformPoint(v[t[i + 1]]), mc.transform.TransformPoint(v[t[i + 2]]));
					if (f >= 0 && f <= fDistance && (!bHit || f < hit.distance))
					{
						bHit = true;
						hit = new RaycastHit { distance = f, point = vecOrigin + d * f, triangleIndex = i / 3, collider = mc };
					}
				}
			}
			return bHit;
		}

		// Distance along the ray to the triangle, or -1 (Moller-Trumbore)
		private static float RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
			float fDet = Vector3.Dot(e1, p);
			if (Math.Abs(fDet) < 1e-8f) return -1;
			Vector3 s = o - a;
			float u = Vector3.Dot(s, p) / fDet;
			if (u < 0 || u > 1) return -1;
			Vector3 q = Vector3.Cross(s, e1);
			float w = Vector3.Dot(d, q) / fDet;
			if (w < 0 || u + w > 1) return -1;
			return Vector3.Dot(e2, q) / fDet;
		}
	}

	public class Camera : Behaviour
	{
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }
		public static Camera main
		{
			get
			{
				foreach (GameObject obj in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (obj.GetComponent(typeof(Camera)) != null) return (Camera)obj.GetComponent(typeof(Camera));
				return null;
			}
		}
	}

	public class TerrainData
	{
		public Vector3 size;
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData = new TerrainData();
		public static Terrain activeTerrain
		{
			get
			{
				foreach (GameObject obj in EngineHost.SceneObjects())
					if (obj.GetComponent(typeof(Terrain)) != null) return (Terrain)obj.GetComponent(typeof(Terrain));
				return null;
			}
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		/// <summary>
		/// Gives 1 or 0 from the emit flag alone, unlike Unity, which counts the live particles.
		/// </summary>
		public int particleCount { get { return emit ? 1 : 0; } }
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		private Material objMaterial = new Material();
		public bool enabled { get; set; } = true;
		// Each renderer its own material, as Unity's renderer.material
		public Material material { get { return objMaterial; } set { objMaterial = value; } }
		internal void OwnMaterial() { objMaterial = new Material { mainTexture = objMaterial.mainTexture }; }
	}
}
