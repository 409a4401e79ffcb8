// Stand-in for Unity's engine API (UnityEngine), written for this game: the frame loop that the
// start (the player) and the tests drive: messages, coroutines, Destroy, Instantiate and levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static List<GameObject> lstObjects = new List<GameObject>();
		private static List<Coroutine> lstCoroutines = new List<Coroutine>();
		private static List<Object> lstToDestroy = new List<Object>();
		private static Dictionary<string, Action> dicLevels = new Dictionary<string, Action>();
		private static List<string> lstLevelOrder = new List<string>();
		private static Dictionary<(Type, string), MethodInfo> dicMethods = new Dictionary<(Type, string), MethodInfo>();
		private static string strPendingLevel;
		private static bool bQuitRequested;
		private static float fFixedTime;

		// What the last frame drew
		public static List<DrawItem> Drawn { get; private set; } = new List<DrawItem>();
		public static bool HasQuit { get; private set; }
		public static int FrameCount { get; private set; }
		internal static bool BuildingLevel { get; private set; }

		// Level registry: what each level's scene holds, created by the builder
		public static void AddLevel(string strName, Action builder)
		{
			if (!dicLevels.ContainsKey(strName)) lstLevelOrder.Add(strName);
			dicLevels[strName] = builder;
		}

		// Registers an engine asset (a prefab) under its Resources path; it leaves the scene
		public static void AddAsset(string strPath, Object obj)
		{
			if (obj is GameObject) SetInScene(((GameObject)obj).transform, false);
			Resources.dicCache[strPath] = obj;
		}

		// Empties the engine for a new run (tests)
		public static void Reset()
		{
			lstObjects.Clear(); lstCoroutines.Clear(); lstToDestroy.Clear(); dicLevels.Clear(); lstLevelOrder.Clear();
			Resources.dicCache.Clear();
			strPendingLevel = null; bQuitRequested = false; HasQuit = false; fFixedTime = 0; FrameCount = 0;
			Drawn = new List<DrawItem>();
			Time.time = 0; Time.deltaTime = 0;
			Input.Reset();
			Application.loadedLevelName = ""; Application.loadedLevel = -1;
			GUI.objMatrixScale = new Vector2(1, 1);
			Network.Reset();
		}

		// Loads the first level at once
		public static void Run(string strFirstLevel)
		{
			strPendingLevel = strFirstLevel;
			LoadPendingLevel(false);
		}

		public static void Frame(float fDeltaTime)
		{
			if (HasQuit) return;
			Network.Pump();
			FrameCount++;
			Time.time += fDeltaTime;
			while (fFixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				fFixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallStarts();
				Broadcast("FixedUpdate");
			}
			Time.deltaTime = fDeltaTime;
			CallStarts();
			Broadcast("Update");
			ResumeCoroutines();
			Broadcast("LateUpdate");
			DrawGUI();
			Input.EndFrame();
			EndOfFrame();
		}

		// Quits like Application.Quit at the end of a frame
		public static void Quit()
		{
			bQuitRequested = true;
			EndOfFrame();
		}

		internal static void Register(GameObject obj) { lstObjects.Add(obj); obj.bInScene = true; }

		internal static List<GameObject> SceneObjects() { return lstObjects.FindAll(o => o.bInScene && !o.bDestroyed); }

		private static List<MonoBehaviour> Behaviours(bool bStartedOnly)
		{
			List<MonoBehaviour> lst = new List<MonoBehaviour>();
			foreach (GameObject obj in SceneObjects())
				foreach (Component c in obj.lstComponents)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.bMarkedForDestroy && !mb.bDestroyed && mb.enabled && (mb.bStarted || !bStartedOnly)) lst.Add(mb);
				}
			return lst;
		}

		internal static void CallStarts()
		{
			foreach (MonoBehaviour mb in Behaviours(false))
			{
				if (mb.bStarted || mb.bMarkedForDestroy) continue;
				mb.bStarted = true;
				Send(mb, "Start", new object[0]);
			}
		}

		private static void Broadcast(string strMethod)
		{
			foreach (MonoBehaviour mb in Behaviours(true))
				if (!mb.bMarkedForDestroy) Send(mb, strMethod, new object[0]);
		}

		// Sends a message to every script in the scene (network messages, OnLevelWasLoaded, OnApplicationQuit)
		public static void BroadcastMessage(string strMethod, params object[] arrArgs)
		{
			foreach (MonoBehaviour mb in Behaviours(false))
				if (!mb.bMarkedForDestroy) Send(mb, strMethod, arrArgs);
		}

		internal static void SendToObject(GameObject obj, string strMethod, object[] arrArgs)
		{
			foreach (Component c in obj.lstComponents.ToArray())
				if (c is MonoBehaviour && !c.bMarkedForDestroy && !c.bDestroyed) Send((MonoBehaviour)c, strMethod, arrArgs);
		}

		internal static MethodInfo FindMethod(Type type, string strMethod, int iArgs)
		{
			if (dicMethods.TryGetValue((type, strMethod + "/" + iArgs), out MethodInfo mi)) return mi;
			for (Type t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == strMethod && (iArgs < 0 || m.GetParameters().Length <= iArgs)) { mi = m; break; }
			dicMethods[(type, strMethod + "/" + iArgs)] = mi;
			return mi;
		}

		// Calls a message by name; an exception is printed like Unity's console and the frame goes on
		internal static void Send(MonoBehaviour mb, string strMethod, object[] arrArgs)
		{
			MethodInfo mi = FindMethod(mb.GetType(), strMethod, arrArgs.Length);
			if (mi == null) return;
			object[] arrUse = new object[mi.GetParameters().Length];
			Array.Copy(arrArgs, arrUse, arrUse.Length);
			Invoke(mi, mb, arrUse);
		}

		internal static object Invoke(MethodInfo mi, object target, object[] arrArgs)
		{
			try
			{
				return mi.Invoke(target, arrArgs);
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException;
				Console.WriteLine(inner.GetType().FullName + ": " + inner.Message + "\n" + inner.StackTrace);
				return null;
			}
		}

		internal static void Awake(Component c)
		{
			if (c is MonoBehaviour) Send((MonoBehaviour)c, "Awake", new object[0]);
		}

		// Coroutines --------------------------------------------------------------------------------
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			Coroutine co = new Coroutine { objOwner = mb, routine = routine };
			if (Step(co)) lstCoroutines.Add(co);
			return co;
		}

		private static bool Step(Coroutine co)
		{
			bool bMore;
			try
			{
				bMore = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
				return false;
			}
			if (!bMore) return false;
			// Only WaitForSeconds delays here; any other yielded value, a Coroutine included,
			// resumes the next frame, unlike Unity, which waits for a yielded coroutine to finish.
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			co.fResumeAt = Time.time + (wait != null ? wait.fSeconds : 0);
			co.iResumeFrame = FrameCount + 1;
			return true;
		}

		private static void ResumeCoroutines()
		{
			foreach (Coroutine co in lstCoroutines.ToArray())
			{
				if (co.objOwner.bMarkedForDestroy || co.objOwner.bDestroyed || !co.objOwner.gameObject.bInScene) { lstCoroutines.Remove(co); continue; }
				if (Time.time + 1e-5f < co.fResumeAt || FrameCount < co.iResumeFrame) continue;
				if (!Step(co)) lstCoroutines.Remove(co);
			}
		}

		// GUI ---------------------------------------------------------------------------------------
		private static void DrawGUI()
		{
			Drawn = new List<DrawItem>();
			foreach (GameObject obj in SceneObjects())
				foreach (Component c in obj.lstComponents)
				{
					GUITexture gt = c as GUITexture;
					if (gt != null && gt.enabled && gt.texture != null) Drawn.Add(new DrawItem("GUITexture", gt.pixelInset, null, gt.texture.name, gt.color.a));
					GUIText tx = c as GUIText;
					if (tx != null && tx.enabled) Drawn.Add(new DrawItem("GUIText", new Rect(), tx.text, null, 1));
				}
			foreach (MonoBehaviour mb in Behaviours(true))
			{
				if (mb.bMarkedForDestroy) continue;
				GUI.objMatrixScale = new Vector2(1, 1);
				Send(mb, "OnGUI", new object[0]);
			}
		}

		// Destroy, levels, quit ---------------------------------------------------------------------
		internal static void MarkForDestroy(Object obj)
		{
			if ((object)obj == null || obj.bDestroyed) return;
			// Destroying a Transform is silently ignored here, unlike Unity, which logs an error.
			if (obj is Transform) return;
			obj.bMarkedForDestroy = true;
			if (obj is GameObject)
				foreach (Component c in ((GameObject)obj).lstComponents) c.bMarkedForDestroy = true;
			lstToDestroy.Add(obj);
		}

		internal static void KeepOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null) go.transform.RootObject().bKeepOnLoad = true;
		}

		private static GameObject RootObject(this Transform t)
		{
			while (t.parent != null) t = t.parent;
			return t.gameObject;
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.bDestroyed) return;
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				foreach (Transform child in go.transform.lstChildren.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.lstComponents.ToArray()) DestroyNow(c);
				go.transform.SetParentKeepLocal(null);
				go.bDestroyed = true;
				lstObjects.Remove(go);
			}
			else
			{
				Component c = (Component)obj;
				c.bMarkedForDestroy = true;
				if (c is MonoBehaviour && c.gameObject.bInScene) Send((MonoBehaviour)c, "OnDestroy", new object[0]);
				c.bDestroyed = true;
				if (!(c is Transform)) c.gameObject.lstComponents.Remove(c);
			}
		}

		private static void EndOfFrame()
		{
			while (lstToDestroy.Count > 0)
			{
				Object[] arr = lstToDestroy.ToArray();
				lstToDestroy.Clear();
				foreach (Object obj in arr) DestroyNow(obj);
			}
			if (strPendingLevel != null) LoadPendingLevel(true);
			if (bQuitRequested && !HasQuit)
			{
				BroadcastMessage("OnApplicationQuit");
				HasQuit = true;
			}
		}

		internal static void LoadLevel(string strName) { strPendingLevel = strName; }
		internal static void RequestQuit() { bQuitRequested = true; }

		private static void LoadPendingLevel(bool bSendLoaded)
		{
			string strName = strPendingLevel;
			strPendingLevel = null;
			if (!dicLevels.ContainsKey(strName))
			{
				Console.WriteLine("Level '" + strName + "' (-1) couldn't be loaded because it has not been added to the build settings.\n" +
					"To add a level to the build settings use the menu File->Build Settings...");
				return;
			}
			foreach (GameObject obj in SceneObjects())
				if (obj.transform.parent == null && !obj.bKeepOnLoad) DestroyNow(obj);
			Application.loadedLevelName = strName;
			Application.loadedLevel = lstLevelOrder.IndexOf(strName);
			Network.LevelLoading(Application.loadedLevel);
			BuildingLevel = true;
			try
			{
				dicLevels[strName]();
			}
			finally
			{
				BuildingLevel = false;
			}
			if (bSendLoaded) BroadcastMessage("OnLevelWasLoaded", Application.loadedLevel);
		}

		// Instantiate: a copy of the whole object tree, references inside the tree pointing at the copies
		internal static Object Instantiate(Object original, Vector3? vecPosition, Quaternion? quaRotation)
		{
			GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> dicMap = new Dictionary<object, object>();
			GameObject copy = CloneTree(src, dicMap);
			foreach (object o in dicMap.Values)
				if (o is Component && !(o is Transform)) RemapFields(o, dicMap);
			if (vecPosition.HasValue) copy.transform.position = vecPosition.Value;
			if (quaRotation.HasValue) copy.transform.rotation = quaRotation.Value;
			SetInScene(copy.transform, true);
			foreach (object o in dicMap.Values)
				if (o is MonoBehaviour) Awake((Component)o);
			return original is Component ? (Object)dicMap[original] : copy;
		}

		private static readonly MethodInfo miClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		private static GameObject CloneTree(GameObject src, Dictionary<object, object> dicMap)
		{
			GameObject copy = new GameObject(src.name);
			copy.tag = src.tag;
			copy.layer = src.layer;
			copy.transform.localPosition = src.transform.localPosition;
			copy.transform.localRotation = src.transform.localRotation;
			copy.transform.localScale = src.transform.localScale;
			dicMap[src] = copy;
			dicMap[src.transform] = copy.transform;
			foreach (Component c in src.lstComponents)
			{
				if (c is Transform) continue;
				// MemberwiseClone copies every field, private ones too, and leaves lists and
				// arrays shared with the original; Unity copies only serialized fields and gives
				// the copy its own lists.
				Component cc = (Component)miClone.Invoke(c, null);
				cc.gameObject = copy;
				if (cc is MonoBehaviour) ((MonoBehaviour)cc).bStarted = false;
				if (cc is Renderer) ((Renderer)cc).OwnMaterial();
				copy.lstComponents.Add(cc);
				dicMap[c] = cc;
			}
			foreach (Transform child in src.transform.lstChildren)
				CloneTree(child.gameObject, dicMap).transform.SetParentKeepLocal(copy.transform);
			return copy;
		}

		private static void RemapFields(object o, Dictionary<object, object> dicMap)
		{
			for (Type t = o.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(o);
					// Only fields that directly hold an Object of the copied tree are redirected;
					// references inside lists or arrays still point at the original tree, unlike
					// Unity, which remaps them too.
					if (v is Object && dicMap.ContainsKey(v)) f.SetValue(o, dicMap[v]);
				}
		}

		private static void SetInScene(Transform t, bool bIn)
		{
			t.gameObject.bInScene = bIn;
			if (!bIn) lstObjects.Remove(t.gameObject);
			else if (!lstObjects.Contains(t.gameObject)) lstObjects.Add(t.gameObject);
			foreach (Transform child in t.lstChildren) SetInScene(child, bIn);
		}
	}

	// One thing drawn in a frame
	public sealed class DrawItem
	{
		public string Kind;
		public Rect Rect;
		public string Text;
		public string Texture;
		public float Alpha;
		public DrawItem(string strKind, Rect rect, string strText, string strTexture, float fAlpha)
		{
			Kind = strKind; Rect = rect; Text = strText; Texture = strTexture; Alpha = fAlpha;
		}
		public override string ToString()
		{
			return Kind + " " + Rect + (Text != null ? " \"" + Text.Replace("\n", "\\n") + "\"" : "") + (Texture != null ? " " + Texture : "") + (Kind == "GUITexture" ? " alpha " + Alpha.ToString("0.00") : "");
		}
	}
}
