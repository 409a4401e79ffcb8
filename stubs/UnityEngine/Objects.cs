// Stand-in for Unity's engine API (UnityEngine), written for this game: the object model
// (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; } = "";
		internal bool bDestroyed;		// gone: compares == null
		internal bool bMarkedForDestroy;	// goes at the end of the frame

		public static void Destroy(Object obj) { EngineHost.MarkForDestroy(obj); }
		public static void DontDestroyOnLoad(Object obj) { EngineHost.KeepOnLoad(obj); }
		public static Object Instantiate(Object original) { return EngineHost.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 vecPosition, Quaternion quaRotation) { return EngineHost.Instantiate(original, vecPosition, quaRotation); }

		private static bool IsNull(Object obj) { return (object)obj == null || obj.bDestroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object obj) { return !IsNull(obj); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && bDestroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> lstComponents = new List<Component>();
		internal bool bInScene;
		internal bool bKeepOnLoad;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string strName)
		{
			name = strName;
			transform = new Transform();
			transform.gameObject = this;
			lstComponents.Add(transform);
			EngineHost.Register(this);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			lstComponents.Add(c);
			if (bInScene) EngineHost.Awake(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in lstComponents)
				if (type.IsInstanceOfType(c) && !c.bDestroyed) return c;
			return null;
		}
		public Component GetComponent(string strType)
		{
			foreach (Component c in lstComponents)
				if (c.GetType().Name == strType && !c.bDestroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return lstComponents.FindAll(c => type.IsInstanceOfType(c) && !c.bDestroyed).ToArray(); }
		public Component GetComponentInChildren(Type type)
		{
			Component[] arr = GetComponentsInChildren(type);
			return arr.Length > 0 ? arr[0] : null;
		}
		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> lst = new List<Component>(GetComponents(type));
			foreach (Transform child in transform.lstChildren)
				lst.AddRange(child.gameObject.GetComponentsInChildren(type));
			return lst.ToArray();
		}

		public static GameObject FindGameObjectWithTag(string strTag)
		{
			GameObject[] arr = FindGameObjectsWithTag(strTag);
			return arr.Length > 0 ? arr[0] : null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from
		/// FindGameObjectWithTag, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string strTag) { return EngineHost.SceneObjects().FindAll(o => o.tag == strTag).ToArray(); }

		/// <summary>
		/// With no receiving method nothing happens, unlike Unity's default, which logs an error.
		/// </summary>
		public void SendMessage(string strMethod) { EngineHost.SendToObject(this, strMethod, new object[0]); }
		public void SendMessage(string strMethod, object objValue) { EngineHost.SendToObject(this, strMethod, new object[] { objValue }); }

		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public AudioSource audio { get { return (AudioSource)GetComponent(typeof(AudioSource)); } }
		public GUIText guiText { get { return (GUIText)GetComponent(typeof(GUIText)); } }
		public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }
		public NetworkView networkView { get { return (NetworkView)GetComponent(typeof(NetworkView)); } }
		public ParticleEmitter particleEmitter { get { return (ParticleEmitter)GetComponent(typeof(ParticleEmitter)); } }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string strType) { return gameObject.GetComponent(strType); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }

		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public GUITexture guiTexture { get { return gameObject.guiTexture; } }
		public NetworkView networkView { get { return gameObject.networkView; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool bStarted;
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour objOwner;
		internal IEnumerator routine;
		internal float fResumeAt;
		internal int iResumeFrame;
	}

	public sealed class WaitForSeconds
	{
		internal float fSeconds;
		public WaitForSeconds(float fSeconds) { this.fSeconds = fSeconds; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public enum Space { World, Self }

	public sealed class Transform : Component
	{
		internal readonly List<Transform> lstChildren = new List<Transform>();
		private Transform objParent;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return objParent; }
			set
			{
				// Unity keeps the world position and rotation
				Vector3 vecPos = position;
				Quaternion quaRot = rotation;
				SetParentKeepLocal(value);
				// Only position and rotation are kept; localScale is left as is, unlike Unity,
				// which also adjusts it to keep the world scale.
				position = vecPos;
				rotation = quaRot;
			}
		}

		internal void SetParentKeepLocal(Transform objNewParent)
		{
			if (objParent != null) objParent.lstChildren.Remove(this);
			objParent = objNewParent;
			if (objParent != null) objParent.lstChildren.Add(this);
		}

		public Vector3 lossyScale { get { return objParent == null ? localScale : Vector3.Scale(objParent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return objParent == null ? localPosition : objParent.TransformPoint(localPosition); }
			set { localPosition = objParent == null ? value : objParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return objParent == null ? localRotation : objParent.rotation * localRotation; }
			set { localRotation = objParent == null ? value : Quaternion.Inverse(objParent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 vec) { return position + rotation * Vector3.Scale(lossyScale, vec); }
		public Vector3 InverseTransformPoint(Vector3 vec)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (vec - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void Translate(Vector3 vec) { Translate(vec, Space.Self); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(Vector3 vec, Space relativeTo) { position += relativeTo == Space.Self ? rotation * vec : vec; }

		public void Rotate(Vector3 vecEuler) { localRotation = localRotation * Quaternion.Euler(vecEuler); }

		public void LookAt(Vector3 vecTarget) { rotation = Quaternion.LookRotation(vecTarget - position); }

		/// <summary>
		/// Only direct children with exactly this name match; a name containing '/' is not taken as
		/// a path, unlike Unity.
		/// </summary>
		public Transform FindChild(string strName) { return lstChildren.Find(t => t.gameObject.name == strName); }
	}
}
